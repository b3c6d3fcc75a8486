/// <summary>
/// One player slot in the lords chooser. Its enabled, disabled and PBEM-free views are switched by
/// state, and lordParams holds the chosen colour, race, template, control and PBEM owner. SetEnable
/// changes state on clicks and buttons; when enabling, it picks a colour no other enabled slot
/// uses, a random start race and the first free template. SetFromParams instead rebuilds the view
/// from params already filled in. The free and disabled states both call Clear, which replaces
/// lordParams with a fresh object.
/// </summary>
public class LordsChooserSlot : UnityEngine.MonoBehaviour
{
    public NewSorcererLordParams lordParams = new NewSorcererLordParams();
    /// <summary>
    /// Holds a non-preset template while the popup shows its name, so that selecting the name again
    /// can restore it.
    /// </summary>
    public SorcererLordTemplate customTemplate;
    public UnityEngine.GameObject enabledContent;
    public UnityEngine.GameObject disabledContent;
    public UnityEngine.GameObject pbemContent;
    public LordsChooserTemplateSelection templateSelection;
    public UISprite lordIcon;
    public UISprite raceIcon;
    public LordsChooserColorPicker picker;
    public LordsChooserSlotState state;
    public bool SlotEnabled
    {
        get
        {
            return this.state == LordsChooserSlotState.ENABLED;
        }
    }

    /// <summary>
    /// A click enables the slot, except in PBEM avatar-adding mode, where only free slots and slots
    /// owned by the logged-in player respond.
    /// </summary>
    private void OnClick()
    {
        if ((HotSeatPanel.pbem && HotSeatPanel.pbemAddAvatarOnly && (this.state == LordsChooserSlotState.PBEM_FREE || this.lordParams.pbemId == UnityPBEMClient.Me.loggedPlayer.id)) || (HotSeatPanel.pbem && !HotSeatPanel.pbemAddAvatarOnly) || (!HotSeatPanel.pbem))
        {
            this.SetEnable(true);
        }
    }

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            // In PBEM a click toggles the slot: ENABLED becomes PBEM_FREE and any other state
            // becomes ENABLED. Outside PBEM an already enabled slot returns at once and keeps its
            // params.
            if (HotSeatPanel.pbem)
            {
                if (this.state == LordsChooserSlotState.ENABLED)
                {
                    this.state = LordsChooserSlotState.PBEM_FREE;
                }
                else
                {
                    this.state = LordsChooserSlotState.ENABLED;
                }
            }
            else
            {
                if (this.state == LordsChooserSlotState.ENABLED)
                {
                    return;
                }
                this.state = LordsChooserSlotState.ENABLED;
            }
        }
        else
        {
            this.state = LordsChooserSlotState.DISABLED;
        }
        // The free and disabled views both wipe the params and the template popup; only the
        // enabled view continues below.
        if (state == LordsChooserSlotState.PBEM_FREE)
        {
            this.pbemContent.SetActive(true);
            this.enabledContent.SetActive(false);
            this.disabledContent.SetActive(false);
            this.Clear();
            return;
        }
        if (this.state == LordsChooserSlotState.DISABLED)
        {
            this.pbemContent.SetActive(false);
            this.enabledContent.SetActive(false);
            this.disabledContent.SetActive(true);
            this.Clear();
            return;
        }
        this.enabledContent.SetActive(true);
        this.disabledContent.SetActive(false);
        this.pbemContent.SetActive(false);
        System.Collections.Generic.List<UnityEngine.Color32> list = this.picker.Colors;
        if (enable)
        {
            // Colours of the other enabled slots are removed and one of the rest is drawn; if none
            // are left, the current colour stays. Example: ten picker colours and three other
            // enabled slots using distinct picker colours leave seven choices.
            foreach (LordsChooserSlot slot in MainGUI.me.lordsChooserPanel.slots)
            {
                if (slot.SlotEnabled && slot != this)
                {
                    list.Remove(slot.lordParams.color);
                }
            }
            if (list.Count > 0)
            {
                this.lordParams.color = list[UnityEngine.Random.Range(0, list.Count)];
            }
        }
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
        // drawn. The race is drawn again on every enable.
        this.lordParams.race = DLCManager.availableStartRaces[UnityEngine.Random.Range(0, DLCManager.availableStartRaces.Count)];
        // PBEM slots get the logged-in player's id and name; local slots get the user name from
        // StatsAndAchievements.
        if (HotSeatPanel.pbem)
        {
            this.lordParams.pbemId = UnityPBEMClient.Me.loggedPlayer.id;
            this.lordParams.pbemName = UnityPBEMClient.Me.loggedPlayer.name;
        } else
        {
            this.lordParams.pbemName = StatsAndAchievements.GetUserName();
        }
        IconsManager.SetIcon(this.lordParams.race, this.raceIcon);
        // Passing true makes the popup select the first template that no enabled slot uses.
        this.templateSelection.SetSelections(true);
    }
    public void SetFromParams()
    {
        // freeSlot takes priority over the template; otherwise a null template means DISABLED and
        // any template means ENABLED. Colour and race stay as the params give them, and the popup
        // only gets its item list.
        this.state = (this.lordParams.freeSlot ? LordsChooserSlotState.PBEM_FREE : (this.lordParams.template == null) ? LordsChooserSlotState.DISABLED : LordsChooserSlotState.ENABLED);
        if (state == LordsChooserSlotState.PBEM_FREE)
        {
            this.pbemContent.SetActive(true);
            this.enabledContent.SetActive(false);
            this.disabledContent.SetActive(false);
            // Clear replaces lordParams here as well, so params assigned just before for a free or
            // disabled slot are not kept.
            this.Clear();
            return;
        }
        if (this.state == LordsChooserSlotState.DISABLED)
        {
            this.pbemContent.SetActive(false);
            this.enabledContent.SetActive(false);
            this.disabledContent.SetActive(true);
            this.Clear();
            return;
        }
        this.enabledContent.SetActive(true);
        this.disabledContent.SetActive(false);
        this.pbemContent.SetActive(false);
        IconsManager.SetIcon(this.lordParams.race, this.raceIcon);
        this.templateSelection.SetSelections(false);
    }
    /// <summary>
    /// templateSelection.Clear also refreshes the popup lists of the other enabled slots, so the
    /// template this slot held can be chosen again.
    /// </summary>
    public void Clear()
    {
        this.customTemplate = null;
        this.lordParams = new NewSorcererLordParams();
        this.templateSelection.Clear();
    }
}
