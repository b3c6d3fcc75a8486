/*
 * Builds and owns the strategic-view sprite grid through a single static instance. The grid spans
 * the plane's width plus bonusBuffer wrapped columns on each side, with one extra row below and
 * above. The coroutine builds cells from cellPrefab in batches, and PutCellInPosition places and
 * registers each one. The two InformCell overloads translate between grid points and plane tiles,
 * wrapping buffer columns to the opposite edge. Hover and click find the cell by casting a ray
 * through the strategic camera. IsStrategicView switches the world map control and SVMapControl
 * together, and every static member relies on me.
 */
using System;
using System.Collections;
using Gamelogic.Grids;
using UnityEngine;

/// <summary>
/// Wrapper class so that an array of sprite arrays can be serialized by Unity, which does not
/// serialize jagged arrays.
/// </summary>
[Serializable]
public class SpriteTable
{
    public Sprite[] sprites; 
}
[Serializable]
public class TransformValues
{
    public Vector3 pVec;
    public Vector3 rVec;
    public Vector3 sVec;
}

public class StrategicViewGlobal : GLMonoBehaviour
{
	public static bool svEnabled=false;
	
    /// <summary>
    /// Set in Awake; every static accessor goes through it, so these members fail before Awake or
    /// after Clear.
    /// </summary>
    public static StrategicViewGlobal me;

    public TransformValues armyMarkerT;
    public TransformValues movementMarkerT;
    public TransformValues sNWT;
    public TransformValues sNT;
    public TransformValues sNET;
    public TransformValues sET;
    public TransformValues sSET;
    public TransformValues sST;
    public TransformValues sSWT;
    public TransformValues sWT;

    public Sprite expShadow;
    public Sprite armyIcon;
    public Sprite destinationIcon;
    
    public CellLogic cellPrefab;
    public SpriteTable[] sprites;
    public SpriteTable[] shoreSprites;
    public SVCityRange cityRange;
    public GameObject root;
    public SVMapControl svMapControl;
    
    private RectGrid<SpriteCell> grid;
    public RectGrid<SpriteCell> Grid
    {
        get { return grid; }
    }

    /// <summary>
    /// Maps a grid point to the local 3D position PutCellInPosition gives a cell.
    /// </summary>
    private IMap3D<RectPoint> map;

    /// <summary>
    /// Number of wrapped columns copied onto each side of the plane; the coroutine sets it to
    /// min(width, 20).
    /// </summary>
    private int bonusBuffer;
    public static int BonusBuffer
    {
        get { return me.bonusBuffer; }
    }

    private bool strategicViewActive;
    public static bool IsStrategicView
    {
        get { return me.strategicViewActive; }
        // Both map controls are switched before the flag changes, so during those calls the getter
        // still reports the previous state.
        set
        {
            WorldGlobal.mapControl.ToggleStrategic(value);
            me.svMapControl.ToggleStrategic(value);

            me.strategicViewActive = value;
        }
    }

    /// <summary>
    /// Keeps the first instance; any later duplicate destroys its own game object.
    /// </summary>
    public void Awake()
    {
        if (me == null)
        {
            me = this;
        }
        else if (me != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    //This gets us when we released the left mouse button while hovering over something
    private BoxCollider bigCollider;
    /// <summary>
    /// Cell that last received a hover or click, so it can be unhovered when the cursor moves on.
    /// </summary>
    private CellLogic lastHit;
    private RaycastHit hitInfo;

    private bool hovered;
    /// <summary>
    /// Remembers that hovering was active, so the last cell is unhovered exactly once after hover
    /// ends.
    /// </summary>
    private bool hoverChk = false;
    private void Update()
    {
        if (hovered)
        {
            hoverChk = true;
            CellLogic hit = null;
            
            if (Physics.Raycast(svMapControl.SVCamera.ScreenPointToRay(Input.mousePosition), out hitInfo, float.MaxValue, ~LayerMask.NameToLayer("StrategicView")))
            {
                // Same hit-point-to-grid conversion as SVMapControl.SetCurrentCenterCell.
                float x = (Mathf.Abs(hitInfo.point.x) - 20f);
                float y = Mathf.Abs(hitInfo.point.z);
                hit = Grid.GetCell(new RectPoint(Mathf.FloorToInt(x), Mathf.FloorToInt(y))) as CellLogic;
            }

            if (hit != null)
            {
                // On entering a new cell, the previous one is unhovered and the new one gets hover
                // and tooltip. A miss unhovers and forgets the last cell.
                if (hit != lastHit && lastHit != null)
                {
                    lastHit.OnHover(false);
                }
                if (hit != lastHit)
                {
                    lastHit = hit;
                    lastHit.OnHover(true);
                    lastHit.OnTooltip(true);
                }
            }
            else if(lastHit != null)
            {
                lastHit.OnHover(false);
                lastHit = null;
            }
        }
        else if(hoverChk)
        {
            if (lastHit != null)
            {
                lastHit.OnHover(false);
            }
            hoverChk = false;
        }
       
    }

    /// <summary>
    /// Resolves the clicked cell under the mouse and forwards the click to it.
    /// </summary>
    void OnClick()
    {
        if (Physics.Raycast(svMapControl.SVCamera.ScreenPointToRay(Input.mousePosition), out hitInfo, float.MaxValue, ~LayerMask.NameToLayer("StrategicView")))
        {
            float x = (Mathf.Abs(hitInfo.point.x) - 20f);
            float y = Mathf.Abs(hitInfo.point.z);
            CellLogic hit = Grid.GetCell(new RectPoint(Mathf.FloorToInt(x), Mathf.FloorToInt(y))) as CellLogic;
            if (hit != null)
            {
                lastHit = hit;
                hit.OnClick();
            }
        }
    }

    void OnHover(bool state)
    {
        hovered = state;
    }

    /// <summary>
    /// Releases the grid, map, map control and singleton; static members cannot be used until
    /// another instance runs Awake.
    /// </summary>
    public void Clear()
    {
        svMapControl = null;
        grid = null;
        map = null;
        me = null;
    }

    /// <summary>
    /// A null plane is logged and replaced with the controlled plane; the caller waits until the
    /// whole grid is built.
    /// </summary>
    public static IEnumerator CreateStrategicMap(WorldPlaneData currentPlane)
    {
        if(currentPlane != null)
        {
            yield return me.StartCoroutine(me.BuildGridCorutine(currentPlane));
        }
        else
        {
            Debug.LogError("Tried to create Strategic View map from non-existent plane! Will pick current plane!");
            yield return me.StartCoroutine(me.BuildGridCorutine(WorldMapControl.controledPlane));
        }
    }

    /// <summary>
    /// Synchronous build: the buffer is up to 32 columns, and it adds no collider and never yields.
    /// </summary>
    private void BuildGrid(WorldPlaneData basePlane)
    {
        if (basePlane == null)
        {
            Debug.LogError("Tried to create Strategic View map from non-existent plane!");
            return;
        }

        bonusBuffer = basePlane.width < 32 ? basePlane.width : 32;
        
        // With width 80 and height 40 the grid is 80 + 2×20 = 120 columns by 42 rows.
        grid = RectGrid<SpriteCell>.Rectangle(basePlane.width + (bonusBuffer * 2), basePlane.height + 2);

        // To3DXY places grid X and Y on local x and y, which is why CellDirection reads
        // localPosition.y.
        map = new RectMap(cellPrefab.Dimensions).WithWindow(new Rect(0, 0, basePlane.width + (bonusBuffer * 2), basePlane.height + 2)).AlignBottomLeft(grid).To3DXY();

        foreach (var point in grid)
        {
            //Instantiate the cell objects here
            CellLogic cell = Instantiate(cellPrefab);
            cell.Position = point;
        }
    }

    private IEnumerator BuildGridCorutine(WorldPlaneData basePlane)
    {
        if (basePlane == null)
        {
            Debug.LogError("Tried to create Strategic View map from non-existent plane!");
            yield break;
        }

        bonusBuffer = basePlane.width < 20 ? basePlane.width : 20;

        grid = RectGrid<SpriteCell>.Rectangle(basePlane.width + (bonusBuffer * 2), basePlane.height + 2);

        map = new RectMap(cellPrefab.Dimensions).WithWindow(new Rect(0, 0, basePlane.width + (bonusBuffer * 2), basePlane.height + 2)).AlignBottomLeft(grid).To3DXY();

        // Flat box spanning the whole grid in this object's local space, centred on it, so mouse
        // raycasts have a surface to hit.
        bigCollider = gameObject.AddComponent<BoxCollider>();
        bigCollider.size = new Vector3(basePlane.width + (bonusBuffer * 2), 0, basePlane.height + 2);
        bigCollider.center = new Vector3((basePlane.width + (bonusBuffer * 2)) / 2f, 0, (basePlane.height + 2) / 2f);

        // One frame is yielded after every 1501 cells: a 120 × 42 grid of 5040 cells yields three
        // times.
        short counter = 0;

        foreach (var point in grid)
        {
            //Instantiate the cell objects here
            CellLogic cell = Instantiate(cellPrefab);
            cell.Position = point;

            counter++;

            if (counter > 1500)
            {
                yield return null;
                counter = 0;
            }
        }
    }

    /// <summary>
    /// Parents the cell under root, resets its transform and places it at the map position. It is
    /// given fully transparent white and named after its point, then stored in the grid so GetCell
    /// can find it.
    /// </summary>
    public void PutCellInPosition(CellLogic cell, RectPoint position)
    {
        Vector3 pos = map[position];
        cell.transform.parent = root.transform;
        cell.transform.localScale = Vector3.one;
        cell.transform.localRotation = Quaternion.identity;
        cell.transform.localPosition = pos;
        cell.Color = ExampleUtils.ColorFromInt(255, 255, 255, 0);
        cell.name = position.ToString();
        grid[position] = cell;
    }

    public static void Clicked(WorldTileData tile)
    {
        // Ignores a null tile or a missing instance.
        if (tile == null || me == null) return;
        me.ProcessClick(tile);
    }

    private void ProcessClick(WorldTileData tile)
    {
        if (!WorldGlobal.isInitialized) return;
        // These are NGUI's mouse-button touch IDs: -1 is left and -2 is right; any other ID is
        // ignored.
        if (UICamera.currentTouchID == -1)
        {
            WorldTile.HandleTileLeftClick(tile);
            return;
        }
        if (UICamera.currentTouchID == -2)
        {
            WorldTile.HandleTileRightClick(tile);
            return;
        }
    }

    /// <summary>
    /// Refreshes every grid cell showing this tile: the main cell at (x + buffer, y + 1) and any
    /// buffer copy. With width 80 and buffer 20, tile x 3 also appears at column 103, and tile x 78
    /// at column 18.
    /// </summary>
    public static void InformCell(WorldTileData tile)
    {
        if(!WorldGlobal.isInitialized) return;

        if (tile != null && tile.plane == WorldMapControl.controledPlane)
        {
            if (tile.x < BonusBuffer)
            {
                var cell1 = me.grid.GetCell(new RectPoint(tile.x + BonusBuffer + WorldMapControl.controledPlane.width, 1 + tile.y)) as CellLogic;
                cell1.__UpdatePresentation(true);
            }
            if (tile.x >= WorldMapControl.controledPlane.width - BonusBuffer)
            {
                var cell2 = me.grid.GetCell(new RectPoint(tile.x + BonusBuffer - WorldMapControl.controledPlane.width, 1 + tile.y)) as CellLogic;
                cell2.__UpdatePresentation(true);
            }

            var cellOrg = me.grid.GetCell(new RectPoint(tile.x + BonusBuffer, 1 + tile.y)) as CellLogic;
            cellOrg.__UpdatePresentation(true);
        }
    }

    /// <summary>
    /// Inverse of the mapping above. Rows 0 and height+1 get no tile, and buffer columns read from
    /// the opposite edge: with width 80 and buffer 20, column 5 gets tile 65, column 103 gets tile
    /// 3, and column 23 gets tile 3.
    /// </summary>
    public static void InformCell(CellLogic cell)
    {
        if (cell.Position.Y == 0 || cell.Position.Y == WorldMapControl.controledPlane.height + 1)
        {
            cell.ReceiveInfo(null);
        }
        else if (cell.Position.X < me.bonusBuffer)
        {
            cell.ReceiveInfo(WorldMapControl.controledPlane.tiles[WorldMapControl.controledPlane.width - (me.bonusBuffer - cell.Position.X), cell.Position.Y - 1]);
        }
        else if (cell.Position.X >= WorldMapControl.controledPlane.width + me.bonusBuffer)
        {
            cell.ReceiveInfo(WorldMapControl.controledPlane.tiles[cell.Position.X - (WorldMapControl.controledPlane.width + me.bonusBuffer), cell.Position.Y - 1]);
        }
        else cell.ReceiveInfo(WorldMapControl.controledPlane.tiles[cell.Position.X - me.bonusBuffer, cell.Position.Y - 1]);
    }

    public static CellLogic FindCell(WorldTileData tile)
    {
        // Returns the main cell only, never a buffer copy.
        return me.grid.GetCell(new RectPoint(tile.x + BonusBuffer, 1 + tile.y)) as CellLogic;
    }

    /// <summary>
    /// Compares the direct column distance with the distance through the wrap seam and returns an
    /// unnormalized x/z vector along the shorter path. With grid width 120 and buffer 20, cells A
    /// 25 and B 95 are 70 apart directly but 5 + 5 = 10 across the seam. With one-unit cells the
    /// result x is 40 + 95 − 25 − 120 = −10.
    /// </summary>
    public static Vector3 CellDirection(CellLogic cellA, CellLogic cellB)
    {
        Vector3 normal;
        int normalDistance = Mathf.Abs(cellB.Position.X - cellA.Position.X);
        int flippedDistance;

        if (cellB.Position.X > cellA.Position.X)
            flippedDistance = Mathf.Abs((me.grid.Width - StrategicViewGlobal.BonusBuffer - cellB.Position.X) + (cellA.Position.X - StrategicViewGlobal.BonusBuffer));
        else
            flippedDistance = Mathf.Abs((me.grid.Width - StrategicViewGlobal.BonusBuffer - cellA.Position.X) + (cellB.Position.X - StrategicViewGlobal.BonusBuffer));

        if (normalDistance < flippedDistance)
            normal = new Vector3(cellB.transform.localPosition.x - cellA.transform.localPosition.x, 0, cellB.transform.localPosition.y - cellA.transform.localPosition.y);
        else
            if (cellB.Position.X > cellA.Position.X)
                normal = new Vector3((StrategicViewGlobal.BonusBuffer*2) + cellB.transform.localPosition.x - cellA.transform.localPosition.x - (me.grid.Width), 0, cellB.transform.localPosition.y - cellA.transform.localPosition.y);
            else
                normal = new Vector3(me.grid.Width - StrategicViewGlobal.BonusBuffer - cellA.transform.localPosition.x + cellB.transform.localPosition.x - StrategicViewGlobal.BonusBuffer, 0, cellB.transform.localPosition.y - cellA.transform.localPosition.y);

        return normal;
    }

    /// <summary>
    /// Turns the strategic camera off and back on a frame later, which recentres it on the world
    /// map's centre tile. strategicViewActive is left unchanged.
    /// </summary>
    public static IEnumerator RefreshChangePlane()
    {
        me.svMapControl.ToggleStrategic(false);
        yield return null;
        me.svMapControl.ToggleStrategic(true);
    }
}
