/*
 * Manages the list of lord slots and answers counting questions about them with LINQ queries over
 * slot state and params. On a fresh show every slot is disabled. After that, in PBEM avatar-adding
 * mode the slots are loaded from the game's player list; otherwise slot 0 is enabled as a human
 * with no template. Hiding without switching panels wipes every slot, and ResetSelectionsItems
 * lets one template popup refresh the others.
 */
using System.Linq;

public class LordsChooserPanel : MainGUIGenericPanel
{
    public System.Collections.Generic.List<LordsChooserSlot> slots;
    /// <summary>
    /// Counts enabled slots that are marked as player-controlled.
    /// </summary>
    public int PlayerSelected
    {
        get
        {
            return (
                from s in this.slots
                where s.SlotEnabled && s.lordParams.controledByPlayer
                select s).Count<LordsChooserSlot>();
        }
    }
    public int SlotsFree
    {
        get
        {
            return (
                from s in this.slots
                where s.state == LordsChooserSlotState.PBEM_FREE
                select s).Count<LordsChooserSlot>();
        }
    }
    /// <summary>
    /// Counts enabled slots plus PBEM free slots, unlike SlotsActive, which counts enabled slots
    /// alone.
    /// </summary>
    public int SlotsOpen
    {
        get
        {
            return (
                from s in this.slots
                where s.SlotEnabled || s.state == LordsChooserSlotState.PBEM_FREE
                select s).Count<LordsChooserSlot>();
        }
    }
    public int SlotsActive
    {
        get
        {
            var r = (from s in this.slots
                where s.SlotEnabled
                select s).Count<LordsChooserSlot>();
            return r;
        }
    }
    /// <summary>
    /// True when no two enabled slots share a colour. Three enabled slots with two identical
    /// colours give 3 against 2 distinct, so false; no enabled slots give 0 against 0, so true.
    /// </summary>
    public bool ColorsDistinct
    {
        get
        {
            var jk = (from s in this.slots
                      where s.SlotEnabled
                      select s.lordParams.color).ToList<UnityEngine.Color>();
            int i = jk.Count;
            return i == jk.Distinct<UnityEngine.Color>().ToList<UnityEngine.Color>().Count;
        }
    }
    /// <summary>
    /// Counts enabled human slots owned by the logged-in PBEM player's id.
    /// </summary>
    public int PlayerSelectedWithId()
    {
        return this.PlayerSelectedWithId((ulong)UnityPBEMClient.Me.loggedPlayer.id);
    }
    public int PlayerSelectedWithId(ulong id)
    {
        return (
            from s in this.slots
            where s.SlotEnabled && s.lordParams.controledByPlayer && s.lordParams.pbemId == id
            select s).Count<LordsChooserSlot>();
    }

    protected override void ShowFirstTime()
    {
        // Runs only on a fresh show. It recentres each collider and disables each slot, which
        // clears that slot's params.
        foreach (LordsChooserSlot slot in this.slots)
        {
            ((UnityEngine.BoxCollider)slot.GetComponent<UnityEngine.BoxCollider>()).center = new UnityEngine.Vector3(0f, 0f, 0f);
            slot.SetEnable(false);
        }
    }
    /// <summary>
    /// In PBEM avatar-adding mode, slot j takes players[j], so the player list must not be longer
    /// than slots. Occupied slots have their collider centre moved to z -200 before SetFromParams
    /// builds their view.
    /// </summary>
    protected override void ShowFirstTimeAfterSetActive()
    {
        if (HotSeatPanel.pbem && HotSeatPanel.pbemAddAvatarOnly)
        {
            int j = 0;
            foreach (NewSorcererLordParams param in MainGlobal.gameParams.players)
            {
                this.slots[j].lordParams = param;
                if (!this.slots[j].lordParams.freeSlot)
                {
                    ((UnityEngine.BoxCollider)this.slots[j].GetComponent<UnityEngine.BoxCollider>()).center = new UnityEngine.Vector3(0f, 0f, -200f);
                }
                this.slots[j].SetFromParams();
                j++;
            }
            return;
        }
        // Outside that mode, the first slot starts as a human with no template and is then
        // enabled, which picks its colour, race and first free template.
        this.slots[0].lordParams.controledByPlayer = true;
        this.slots[0].lordParams.template = null;
        this.slots[0].SetEnable(true);
    }
    public override void Hide(bool switchPanel)
    {
        // Hide(false) disables and clears every slot. Hide(true) keeps the slots, so returning to
        // the panel shows the same setup.
        if (!switchPanel)
        {
            foreach (LordsChooserSlot slot in this.slots)
            {
                slot.state = LordsChooserSlotState.DISABLED;
                slot.Clear();
            }
        }
        base.Hide(switchPanel);
    }
    public void ResetSelectionsItems(LordsChooserTemplateSelection exceptThis = null)
    {
        foreach (LordsChooserSlot slot in this.slots)
        {
            // Rebuilds the popup items on each enabled slot except exceptThis, without changing
            // their selection.
            if (slot.SlotEnabled && slot.templateSelection != exceptThis)
            {
                slot.templateSelection.SetSelections(false);
            }
        }
    }
}
