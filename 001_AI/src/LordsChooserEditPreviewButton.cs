/// <summary>
/// Update recomputes edit every frame; it is true only for an enabled slot whose template exists
/// and is not a preset. The label is localized again only when the value changes, and lastEdit
/// starts as true so that a false first value still sets the text. EditSlot hands the slot's
/// params, colour and tiers to the creator, using twelve zero tiers when there is no template.
/// Arrays are references, so tier edits then write into the template's own array.
/// </summary>
public class LordsChooserEditPreviewButton : UnityEngine.MonoBehaviour
{
    public LordsChooserSlot slot;
    public bool edit;
    public UILabel label;
    private bool lastEdit = true;
    private void Update()
    {
        if (this.slot.SlotEnabled && this.slot.lordParams.template != null)
        {
            this.edit = !this.slot.lordParams.template.preset;
        } else
        {
            this.edit = false;
        }
        if (lastEdit != edit)
        {
            this.label.text = Localization.Localize(this.edit ? "mmHs_Edit" : "mmHs_Preview");
        }
        lastEdit = edit;
    }
    private void OnClick()
    {
        EditSlot(this.slot);
    }

    public static void EditSlot(LordsChooserSlot slot)
    {
        MainGUI.me.lordCreator.lordParams = slot.lordParams;
        if (slot.lordParams.template == null)
        {
            MainGUI.me.lordCreator.tiers = new int[12];
        } else
        {
            MainGUI.me.lordCreator.tiers = slot.lordParams.template.tiers;
        }
        MainGUI.me.lordCreator.PickedColor = slot.lordParams.color;
        MainGUI.me.hotSeatPanel.Hide(true);
        MainGUI.me.lordEditPanel.Show();
    }
}
