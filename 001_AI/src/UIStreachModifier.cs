/*
 * Each frame, including in edit mode, sets the UIStretch width to leave a right padding scaled
 * from a 1080-pixel reference height. It then places the arrow and name label relative to this
 * object's x scale.
 */
using UnityEngine;

// set stretch width with some pixel padding
[RequireComponent(typeof(UIStretch))]
[ExecuteInEditMode]
public class UIStreachModifier : MonoBehaviour 
{
    public int rightPadding;
    public GameObject rightArrow;
    public GameObject nameLabel;
    public int arrowPadding;
    public int labelPadding;
    
    void Update () 
    {
        float ratio = (float)Screen.height / 1080;
        GetComponent<UIStretch>().relativeSize.x = (float)(Screen.width - rightPadding*ratio) / Screen.width;
        rightArrow.transform.localPosition = new Vector3(transform.localScale.x - arrowPadding, rightArrow.transform.localPosition.y, -3);
        nameLabel.transform.localPosition = new Vector3(transform.localScale.x/2 - labelPadding, nameLabel.transform.localPosition.y, -2);
    }
}
