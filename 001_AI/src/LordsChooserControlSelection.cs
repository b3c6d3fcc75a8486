/// <summary>
/// Keeps a popup list in step with the slot's controledByPlayer flag. On enable, the list shows
/// mmHs_Human or mmHs_AI according to the flag, unless the params are null. Selecting mmHs_Human
/// sets the flag to true, and any other selection sets it to false.
/// </summary>
public class LordsChooserControlSelection : UnityEngine.MonoBehaviour
{
    public LordsChooserSlot slot;
    private void OnEnable()
    {
        if (this.slot.lordParams != null)
        {
            if (this.slot.lordParams.controledByPlayer)
            {
                base.GetComponent<UIPopupList>().selection = "mmHs_Human";
                return;
            }
            base.GetComponent<UIPopupList>().selection = "mmHs_AI";
        }
    }

    public void OnSelectionChange(string selection)
    {
        if (selection == "mmHs_Human")
        {
            this.slot.lordParams.controledByPlayer = true;
            return;
        }
        this.slot.lordParams.controledByPlayer = false;
    }
}
