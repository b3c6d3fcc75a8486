/*
 * Moves a light-based marker every frame to the tile under the mouse on the world map, and lets
 * other code recolor the light or switch its cookie between a whole-tile mark and an edge mark.
 * Update raycasts from the main camera and accepts hits on tile or unit colliders. It resolves the
 * hit to that tile's data, shows the child plane only over sea, resets the light to neutral and
 * snaps the position to whole units.
 */
using UnityEngine;

public class WorldMapMark : MonoBehaviour
{
    public Texture markCookie;
    public Texture markEdgeCookie;

    public Color neutralColor;
    public Color okColor;
    public Color wrongColor;

    private Transform planeChild;

    public LayerMask tileRaycastLayerMask;

    private RaycastHit currentHit;


    private WorldTileData td;
    private Vector3 p;
    private Vector3 rot = new Vector3(90f, 0, 0);

    private void Start()
    {
        // Update uses this child's Renderer for the sea toggle, so the object needs at least one
        // child.
        planeChild = transform.GetChild(0);
    }

    private void Update()
    {
        if (Camera.main == null) return;

        if (WorldGlobal.isInitialized)
        {
            if (!WorldGlobal.mouseInput.onGUI)
            {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out currentHit, Mathf.Infinity, tileRaycastLayerMask.value))
                {
                    if (currentHit.collider.tag == "WTile" || currentHit.collider.tag == "WUnit")
                    {
                        if (currentHit.collider.tag == "WTile")
                        {
                            td = currentHit.collider.gameObject.GetComponent<WorldTile>().Data;
                        }
                        else
                        {
                            td = currentHit.collider.gameObject.GetComponent<WorldArmy>().Data.Tile;
                        }


                        if (td.IsSea)
                        {
                            planeChild.GetComponent<Renderer>().enabled = true;
                        }
                        else
                        {
                            planeChild.GetComponent<Renderer>().enabled = false;
                        }
                        // Each accepted hit resets the color to neutral, so a color from SetColor
                        // lasts only until the next frame the mouse is over a tile or unit.
                        SetColor(neutralColor);

                        p = currentHit.point;
                        // The height is 2 units above the tile's first ground height entry, not
                        // the hit point's own y.
                        p.y = 2f + td.groundHeight[0];

                        // Rounding snaps the mark to whole units: a hit at x 3.6, z -1.2 places it
                        // at 4, -1.
                        p.x = Mathf.Round(p.x);
                        p.z = Mathf.Round(p.z);
                        transform.position = p;

                       
                    }
                }
            }
        }
    }

    public void SetColor(Color c)
    {
        this.GetComponent<Light>().color = c;
    }

    public void SetEdge(int edge)
    {
        this.GetComponent<Light>().cookie = markEdgeCookie;

        // The yaw is 180 minus 90 per edge, so edge 0 gives 180, 1 gives 90, 2 gives 0 and 3 gives
        // -90, while the 90 degree x tilt in rot is kept.
        rot.y = -edge * 90f + 180f;
        Debug.Log(edge);
        transform.rotation = Quaternion.Euler(rot);
    }

    public void SetTile()
    {
        this.GetComponent<Light>().cookie = markCookie;
    }
}
