/*
 * Shows or hides the main menu panel and, while the panel is active, spawns star objects under
 * starParent at random intervals. Each star gets a random local position inside r, with z at 0.
 * Hide either deactivates the whole panel or turns off only the "BottomRight" and "Menu" children
 * and leaves the panel active. Show turns all three back on.
 */
using UnityEngine;

public class MainGUIMainPanel : MonoBehaviour {
    public GameObject star;
    public Transform starParent;
    public int starMaxCount;
    public float starSpawnMin;
    public float starSpawnMax;
    public float spawnTime;
    public Rect r;

    public void Show()
    {
        gameObject.SetActive (true);
        transform.FindChild ("BottomRight").gameObject.SetActive (true);
        transform.FindChild ("Menu").gameObject.SetActive (true);
    }

    public void Hide(bool keepLogoVisible = false)
    {
        if (keepLogoVisible)
        {
            transform.FindChild ("BottomRight").gameObject.SetActive (false);
            transform.FindChild ("Menu").gameObject.SetActive (false);
        }
        else
        {
            gameObject.SetActive (false);
        }
    }

    public void Update()
    {
        // spawnTime is an absolute time. Each spawn pushes it forward by a random step, for
        // example from 5 to somewhere between 5.5 and 6.5 when the step range is 0.5 to 1.5. If
        // Time.time has run far ahead, one star spawns per frame until spawnTime catches up.
        // childCount includes every child of starParent, not only stars.
        if (Time.time > spawnTime && starParent.childCount < starMaxCount)
        {
            GameObject newGO = Instantiate (star);
            newGO.transform.parent = starParent;
            Vector3 newPosition = new Vector3 (Random.Range (r.xMin, r.xMax), Random.Range (r.yMin, r.yMax), 0);
            newGO.transform.localPosition = newPosition;
            spawnTime += Random.Range (starSpawnMin, starSpawnMax);
        }
    }
}
