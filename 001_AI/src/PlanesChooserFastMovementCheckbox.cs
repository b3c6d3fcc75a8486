/*
 * Sets the shared WorldUnitData.fastMovement from the checkbox on each OnActivate: 2 when checked,
 * 1 when not.
 */
using UnityEngine;

public class PlanesChooserFastMovementCheckbox : MonoBehaviour
{
    void OnActivate()
    {
        if (this.GetComponent<UICheckbox>().isChecked)
        {
            WorldUnitData.fastMovement = 2;
        }
        else
        {
            WorldUnitData.fastMovement = 1;
        }
    }
}
