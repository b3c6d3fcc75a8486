/*
 * Each frame, including in edit mode, turns pixel paddings and a -1..1 offset into the
 * relativeOffset of the attached UIAnchor. Paddings are scaled by screen height over the
 * manualHeight of the first UIRoot.
 */
using UnityEngine;

//add UIAnchor to scripts, for use relativeOffset
[ExecuteInEditMode]
[RequireComponent(typeof(UIAnchor))]
public class UIAnchorModifier : MonoBehaviour {
    
    public int leftPadding;
    public int rightPadding;
    public int upPadding;
    public int downPadding;
    public Vector2 offset; //side offset
    
    public float manualHeight;
    
    void Start () 
    {
        manualHeight = UIRoot.list[0].manualHeight;
    }
    
    void Update () 
    {
        float ratio = Screen.height / manualHeight;

        float rightBoundaryRatio = (Screen.width - rightPadding*ratio) / Screen.width;
        float leftBoundaryRatio = (leftPadding*ratio) / Screen.width;
        float upBoundaryRatio = (upPadding*ratio) / Screen.height;
        float downBoundaryRatio = (Screen.height - downPadding*ratio) / Screen.height;
        
        offset.x = Mathf.Clamp(offset.x, -1, 1);
        offset.y = Mathf.Clamp(offset.y, -1, 1);
        
        Vector2 relative = new Vector2();
        
        // At 1920x1080 with manualHeight 1080, paddings of 20 give boundaries of 0.0104 and
        // 0.9896, and an offset of 0.5 lerps to 0.5. The sign picks the side, and Mathf.Sign(0) is
        // 1, so an offset of 0 gives the left or up boundary.
        relative.x = Mathf.Lerp(leftBoundaryRatio, rightBoundaryRatio, Mathf.Abs(offset.x)) * Mathf.Sign(offset.x);
        relative.y = Mathf.Lerp(upBoundaryRatio, downBoundaryRatio, Mathf.Abs(offset.y)) * Mathf.Sign(offset.y);
        
        GetComponent<UIAnchor>().relativeOffset = relative;
    }
}
