/*
 * Drives the strategic-view camera. FixedUpdate turns keyboard keys, screen-edge hovering,
 * middle-mouse dragging or a pending smooth move into a direction. It ramps one shared speed up or
 * down, using separate acceleration and slowing values for each input mode, then moves
 * cameraPosition. The position wraps horizontally across the plane width and stops at the vertical
 * limits, and the cell under the screen centre is refreshed. Update turns the scroll wheel into a
 * target zoom that FixedUpdate eases toward, and switches between ISO and top-down views.
 * CenterAtSmooth starts a smooth move, and SetCurrentCenterCell ends it near the target.
 */
using UnityEngine;
using System.Linq;
using Gamelogic.Grids;

public class SVMapControl : MonoBehaviour
{
    public Camera SVCamera;
    public Vector3 cameraPosition = Vector3.zero;
    public Vector3 cameraRotISO;
    public Vector3 cameraRotTD;
    private float cameraFarClip;
    
    public float scrollSpeed = 1.0f;
    public float scrollAcc;
    public float scrollSlowing;
    
    public float smoothScrollSpeed = 1.0f;
    public float smoothScrollAcc;
    public float smoothScrollSlowing;
    public CellLogic currentCenterCell;

    /// <summary>
    /// Speed shared by every movement mode; when it falls to zero, the direction and slowing flags
    /// are reset.
    /// </summary>
    private float speed;
    /// <summary>
    /// Keys add to this each step, so it is normalized before use, except in drag mode, where it
    /// holds the raw drag offset.
    /// </summary>
    private Vector3 dir = Vector3.zero;
    /// <summary>
    /// Zoom target set by the scroll wheel and clamped to 3..11; zoom is eased toward it in
    /// FixedUpdate.
    /// </summary>
    private float desiredZoom;
    private CellLogic smoothMoveTarget;

    private Vector3 smoothMoveDir;
    private Vector3 dragMoveStartPosition;
    /// <summary>
    /// True while heading toward smoothMoveTarget; it blocks key, edge and drag input until
    /// SetCurrentCenterCell clears it.
    /// </summary>
    private bool smoothMove;
    /// <summary>
    /// Set when a smooth move arrives, so the coast-down uses smoothScrollSlowing instead of
    /// scrollSlowing.
    /// </summary>
    private bool smoothSlowing;

    private bool dragMove;
    private bool dragMoveSlowing;

    public bool allowMapMove = true;
    public bool forceEdgeMapMove;
    public bool allowZoom = true;
    public float dragScrollSpeed;
    public float dragScrollAcc;
    public float dragScrollSlowing;

    public float zoom = 2.0f;
    public float zoomMin;
    public float zoomMax;
    public float zoomSpeed=5.0f;
    
    public float lastzoom=2.0f;
	public float desiredFarClip;
 
    /// <summary>
    /// The mode is stored by the world map control: reads come from WorldMapControl and writes go
    /// through WorldGlobal.mapControl.ChangeViewMode.
    /// </summary>
    public static WorldViewMode ViewMode
    {
        get { return WorldMapControl.viewMode; }
        set { WorldGlobal.mapControl.ChangeViewMode(value); }
    }
    public static bool FOWEnabled
    {
        get { return WorldMapControl.fogOfWarEnabled; }
    }
	/// <summary>
	/// Starts with far clip 1, the value ToggleStrategic(false) uses, and zoom 3, the lowest clamp
	/// value. The height is 1.5, the same y CenterAt uses.
	/// </summary>
	void Start () {
		desiredFarClip = 1.0f;
		SVCamera.farClipPlane = 1.0f;
        zoom = 3.0f;
	    desiredZoom = 3.0f;
		cameraPosition.y = 1.5f;
	}
	
	void FixedUpdate () {
        if (!WorldGlobal.isInitialized) return;

        if(StrategicViewGlobal.IsStrategicView)
	    {
            bool gotInput = false;

	        // Key and edge input are read only when no smooth move or drag is running, so the
	        // input sources never mix.
	        if (!smoothMove && !dragMove)
	        {
                // Edge scrolling fires within 0.5% of a screen edge (for example x above 0.995 ×
                // width) and is off in the editor unless forceEdgeMapMove is set. In ISO mode each
                // direction adds a diagonal: right adds (1,0,-1), so right plus left cancel to
                // zero.
                if ((WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_RIGHT)) || ((!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.x / Screen.width > 0.995f))
                {
                    if (allowMapMove)
                    {
                        gotInput = true;

                        if (ViewMode == WorldViewMode.ISO)
                            dir += Vector3.right + Vector3.back;
                        else
                            dir += Vector3.right;
                    }
                }
                if ((WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_LEFT)) || ((!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.x / Screen.width < 0.005f))
                {
                    if (allowMapMove)
                    {
                        gotInput = true;

                        if (ViewMode == WorldViewMode.ISO)
                            dir += Vector3.left + Vector3.forward;
                        else
                            dir += Vector3.left;
                    }
                }
                if ((WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_UP)) || ((!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.y / Screen.height > 0.995f))
                {
                    if (allowMapMove)
                    {
                        gotInput = true;

                        if (ViewMode == WorldViewMode.ISO)
                            dir += Vector3.forward + Vector3.right;
                        else
                            dir += Vector3.forward;
                    }
                }
                if ((WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_DOWN)) || ((!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.y / Screen.height < 0.005f))
                {
                    if (allowMapMove)
                    {
                        gotInput = true;

                        if (ViewMode == WorldViewMode.ISO)
                            dir += Vector3.back + Vector3.left;
                        else
                            dir += Vector3.back;
                    }
                }
	        }

            if (smoothMove)
            {
                gotInput = true;
                // The direction comes from CellDirection in CenterAtSmooth and stays fixed for the
                // whole move.
                dir = smoothMoveDir;
            }
            else
            {
                if (Input.GetMouseButtonDown(2))
                {
                    dragMove = true;
                    // Mouse coordinates are scaled by half the screen width and screen y maps to
                    // world z, so dragging half the screen width gives an offset of length 1.
                    dragMoveStartPosition = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y) / (Screen.width / 2f);
                }
                if (Input.GetMouseButtonUp(2))
                {
                    dragMove = false;
                    dragMoveSlowing = false;
                }
                if (dragMove)
                {
                    if (Input.GetMouseButton(2))
                    {
                        gotInput = true;

                        // The offset is measured from the drag start and is not normalized, so a
                        // longer drag scrolls faster. For example, 480 px right on a 1920 px
                        // screen gives 480/960 = 0.5. In ISO mode it is turned 45 degrees around
                        // y.
                        dir = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y) / (Screen.width / 2f) - dragMoveStartPosition;
                        if (ViewMode == WorldViewMode.ISO)
                            dir = Quaternion.Euler(0, 45, 0) * dir; //Rotate 45 degrees since dragging by default in iso mode is somewhat mind twisting to use.
                    }
                }
            }

            if (!gotInput)
            {
                // Without input the camera coasts in its last direction, losing 0.05 × slowing per
                // step. The slowing value comes from smoothSlowing first, then dragMoveSlowing,
                // otherwise scrollSlowing.
                if (speed > 0)
                    speed -= 0.05f * (smoothSlowing ? smoothScrollSlowing : (dragMoveSlowing ? dragScrollSlowing : scrollSlowing));
                else
                {
                    speed = 0;
                    dir = Vector3.zero;
                    smoothSlowing = false;
                    dragMoveSlowing = false;
                }
            }
            else
            {
                if(!dragMove)
                    dir.Normalize();

                // Speed grows by 0.05 × acceleration per step until it reaches the mode's maximum,
                // then is held there; with scrollAcc 2 it gains 0.1 per step.
                if (speed < (smoothMove ? smoothScrollSpeed : (dragMove ? dragScrollSpeed : scrollSpeed)))
                    speed += 0.05f * (smoothMove ? smoothScrollAcc : (dragMove ? dragScrollAcc : scrollAcc));
                else
                    speed = smoothMove ? smoothScrollSpeed : (dragMove ? dragScrollSpeed : scrollSpeed);

            }
            
            if (speed > 0)
            {
                cameraPosition += dir * speed * Time.deltaTime;

                // Horizontal wrap keeps x inside the buffered area: with width 80 and buffer 20, x
                // 100.3 becomes 20.3 and x 19.8 becomes 99.8. The buffer columns repeat the
                // opposite edge, so the jump is not visible.
                if (cameraPosition.x > WorldMapControl.controledPlane.width + StrategicViewGlobal.BonusBuffer)
                    cameraPosition += Vector3.left * WorldMapControl.controledPlane.width;
                if (cameraPosition.x < StrategicViewGlobal.BonusBuffer)
                    cameraPosition += Vector3.right * WorldMapControl.controledPlane.width;
                // Outside the z range 1.5 to 0.5 + height, this step's z movement is undone, so
                // the camera halts at the top and bottom edges.
                if (cameraPosition.z < 1.5f || cameraPosition.z > 0.5f + WorldMapControl.controledPlane.height)
                {
                    cameraPosition.z -= (dir * speed * Time.deltaTime).z;
                }

                // The centre cell is only recalculated while moving, and this is also where a
                // smooth move is ended.
                SetCurrentCenterCell();
            }
	    }

	    // Time.time is given as the Lerp factor; once it reaches 1, Lerp clamps and returns
	    // desiredFarClip directly.
	    if (SVCamera.farClipPlane != desiredFarClip)
	    {
	        if (desiredFarClip != 2)
	            SVCamera.farClipPlane = Mathf.Lerp(2, desiredFarClip, Time.time);
	        else
	            SVCamera.farClipPlane = Mathf.Lerp(1, desiredFarClip, Time.time);
	    }
	    if (zoom != desiredZoom)
	    {
	        zoom = Mathf.Lerp(zoom, desiredZoom, Time.time);
	        SVCamera.orthographicSize = zoom;
	    }
        // The position is written every fixed step, even when the strategic view is off.
        SVCamera.transform.localPosition = cameraPosition;
	}

    void Update()
    {
        if (!WorldGlobal.isInitialized) return;
        // Zoom and view switching are ignored while a city is shown.
        if (CityGlobal.showedCity != null) return;
        
        if (StrategicViewGlobal.IsStrategicView)
	    {
	        if (Input.GetAxis("Mouse ScrollWheel")*zoomSpeed!=0 )
	        {
	            // Scrolling toward the user gives a negative axis and raises desiredZoom, which
	            // becomes the camera's orthographicSize. For example, an axis of 0.1 with
	            // zoomSpeed 5 lowers it by 0.5.
	            desiredZoom -= Input.GetAxis("Mouse ScrollWheel")*zoomSpeed;
                desiredZoom = Mathf.Clamp(desiredZoom, 3.0f, 11.0f);
				lastzoom = zoom;
	        }
	    }
	    
		
		
		if (WorldGlobal.keyboardInput.allowInput && WorldGlobal.keyboardInput.GetKeyDown(WorldKeyboardInputType.CHANGE_VIEW))
	    {
	        if (ViewMode == WorldViewMode.ISO)
	            ChangeViewMode(WorldViewMode.TOPDOWN);
	        else
	            ChangeViewMode(WorldViewMode.ISO);
	    }
             
    }
	
    /// <summary>
    /// Called by the IsStrategicView setter and by RefreshChangePlane; the state decides camera
    /// visibility and the far-clip target.
    /// </summary>
    public void ToggleStrategic(bool state)
    {
        SVCamera.enabled = state;

        if (state)
        {
            desiredFarClip = 2.0f;
            
            // XOR flips the GUI4 bit. Disabling always sets it with OR, so enabling after a
            // disable removes GUI4 from the GUI camera.
            WorldGUI.guiCamera.cullingMask ^= 1 << LayerMask.NameToLayer("GUI4");
            // Recentres on the world map's current centre tile so both views show the same place.
            CenterAt(WorldGlobal.mapControl.currentCenterTile);
        }
        else
        {
            desiredFarClip = 1.0f;
            WorldGUI.guiCamera.cullingMask |= 1 << LayerMask.NameToLayer("GUI4");
        }
    }

    /// <summary>
    /// Casts a ray from the viewport centre and converts the hit point to a grid point: 20 is taken
    /// from |x|, then both axes are floored. For example, a hit at (45.7, _, 12.3) gives cell (25,
    /// 12).
    /// </summary>
    void SetCurrentCenterCell()
    {
        RaycastHit hit;
        if (Physics.Raycast(SVCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, float.MaxValue, ~LayerMask.NameToLayer("StrategicView")))
        {
            float x = (Mathf.Abs(hit.point.x) - 20f);
            float y = Mathf.Abs(hit.point.z);
            currentCenterCell = StrategicViewGlobal.me.Grid.GetCell(new RectPoint(Mathf.FloorToInt(x), Mathf.FloorToInt(y))) as CellLogic;

            if (currentCenterCell != null && currentCenterCell.referencedTile != null)
            {
                // A smooth move counts as arrived once the target tile is among the centre tile's
                // Neighbours20AndI. The camera then coasts to a stop instead of stopping at once.
                if (smoothMove && currentCenterCell.referencedTile.Neighbours20AndI.Contains(smoothMoveTarget.referencedTile))
                {
                    smoothMove = false;
                    smoothSlowing = true;
                }
            }
        }
    }

    /// <summary>
    /// Jumps immediately. x adds the buffer offset plus half a tile, and z adds the extra bottom
    /// row plus half a tile: tile (10, 5) with buffer 20 gives (30.5, 1.5, 6.5).
    /// </summary>
    public void CenterAt(WorldTileData tile)
    {
        if(!WorldGlobal.isInitialized) return;

        cameraPosition = new Vector3(StrategicViewGlobal.BonusBuffer + tile.x + 0.5f, 1.5f, tile.y + 1.5f);
        currentCenterCell = StrategicViewGlobal.FindCell(tile);
    }

    /// <summary>
    /// Falls back to the instant jump when the strategic view is off or no centre cell is known,
    /// because CellDirection needs a start cell.
    /// </summary>
    public void CenterAtSmooth(WorldTileData tile)
    {
        if (!StrategicViewGlobal.IsStrategicView)
        {
            CenterAt(tile);
            return;
        }

        if (currentCenterCell == null)
        {
            CenterAt(tile);
            return;
        }

        CellLogic targetCell = StrategicViewGlobal.FindCell(tile);

        smoothMoveDir = StrategicViewGlobal.CellDirection(currentCenterCell, targetCell);

        smoothMoveTarget = targetCell;
        smoothMove = true;
        // Speed is reset so the move accelerates with smoothScrollAcc from zero.
        speed = 0; //must build up speed again.
    }

    /// <summary>
    /// Writes the mode first, then applies the inspector rotation for that mode; asking for the
    /// current mode does nothing.
    /// </summary>
    public void ChangeViewMode(WorldViewMode viewMode)
    {
        if (ViewMode != viewMode)
        {
            ViewMode = viewMode;

            if (viewMode == WorldViewMode.TOPDOWN)
                SVCamera.transform.localRotation = Quaternion.Euler(cameraRotTD);
            if (viewMode == WorldViewMode.ISO)
                SVCamera.transform.localRotation = Quaternion.Euler(cameraRotISO);
        }
    }
}
