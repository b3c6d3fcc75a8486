/// <summary>
/// Closes its slot. In PBEM avatar-adding mode the slot becomes a free PBEM slot with its views
/// switched and its params cleared; otherwise the slot is disabled.
/// </summary>
public class LordsChooserCloseSlotButton : UnityEngine.MonoBehaviour
{
    public LordsChooserSlot slot;
    private void OnClick()
    {
        if (HotSeatPanel.pbem && HotSeatPanel.pbemAddAvatarOnly)
        {
            this.slot.state = LordsChooserSlotState.PBEM_FREE;
            this.slot.pbemContent.SetActive(true);
            this.slot.enabledContent.SetActive(false);
            this.slot.disabledContent.SetActive(false);
            this.slot.Clear();
            return;
        }
        this.slot.SetEnable(false);
    }
}
