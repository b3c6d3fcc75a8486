/*
 * Moves a coloured spot-light marker under the mouse cursor each frame and lets callers recolour
 * it as neutral, good or wrong. It snaps the marker to the battle grid and widens it when the
 * selected unit is 2x2. When not permanent, it switches itself off after a frame countdown.
 */
using UnityEngine;

public class BattleMapMark : MonoBehaviour
{
    public Color neutralColor;
    public Color goodColor;
    public Color wrongColor;

    public Transform boardMeshTransform;
    public Transform terrain;

    public int limit;
    public bool permanent = true;

    private Light myLight;
    /// <summary>
    /// Fetched lazily, so the colour setters work even if another script calls them before Start.
    /// </summary>
    public Light MyLight
    {
        get
        {
            if (myLight == null)
            {
                myLight = GetComponent<Light>();
            }
            return myLight;
        }
    }

    // Use this for initialization
    void Start()
    {
        SetNeutralColor();
    }

    void Update()
    {
        RaycastHit hit;

        // A miss, or a hit on anything not tagged BTile or BUnit, leaves the marker where it was.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000, BattleGlobal.mouseInput.battleClickable))
        {
            if (hit.collider.tag == "BTile" || hit.collider.tag == "BUnit")
            {
                Vector3 newPosition = hit.point;

                // Rounding snaps to the grid, e.g. a hit at x 3.6, z 7.2 becomes 4, 7.
                newPosition.x = Mathf.Round(newPosition.x);
                newPosition.z = Mathf.Round(newPosition.z);

                //Find Y coordinate of sampled terrain point.
                newPosition.y = BattleGlobal.SampleHeight(newPosition) + 2;

                //Default expected presentation for marker - above normal sized creature (1x1).
                MyLight.intensity = 1;
                MyLight.spotAngle = 50;

                //Ustaw odpowiedni offset dla większych stworzeń i budując.
                if (BattleUnitsMenager.selectedUnit != null && BattleUnitsMenager.selectedUnit.Stats.size == UnitSize.S2x2)
                {
                    // For 2x2 units, 4, 7 becomes 4.5, 7.5, with a brighter, wider cone.
                    newPosition.x = newPosition.x + 0.5f;
                    newPosition.z = newPosition.z + 0.5f;

                    MyLight.intensity = 2;
                    MyLight.spotAngle = 90;
                }

                transform.position = newPosition;
            }
        }

        if (!permanent)
        {
            // Post-decrement tests the old value, so a limit of 3 survives three frames and
            // disables on the fourth Update.
            if (limit-- <= 0)
            {
                enabled = false;
            }
        }
    }

    public void SetNeutralColor()
    {
        MyLight.color = neutralColor;
    }

    public void SetGoodColor()
    {
        MyLight.color = goodColor;
    }

    public void SetWrongColor()
    {
        MyLight.color = wrongColor;
    }
}
