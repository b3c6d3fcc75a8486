/*
 * Developer-only camera controls that act only while WorldGlobal.devMode is set. F1, F2 and F3
 * each flip one shared pause flag. Entering pause saves the camera's local transform, and leaving
 * it puts that transform back. F1 also sets Time.timeScale, and F1 and F2 also switch
 * WorldGlobal.AllInputEnabled. While paused, a right-click picks the attached OrbitCamera's target
 * and prefers the army on a clicked world tile. Z and X nudge the camera's mXConstD, and a
 * followed army is re-targeted every frame.
 */
using UnityEngine;
public class PauseTimeCamera : MonoBehaviour
{
    /// <summary>
    /// All three function keys share this flag, so a pause entered with one key is left by
    /// whichever of them is pressed next, and that exit restores the transform saved on entry.
    /// </summary>
    public bool pause = false;
    /// <summary>
    /// Local transform saved when pause turns on, so camera changes made during the pause are
    /// undone on exit.
    /// </summary>
    private Vector3 bPos;
    private Vector3 bScale;
    private Quaternion bRot;

    /// <summary>
    /// Army chosen by the last right-click on a tile; it is cleared when a click lands on anything
    /// else.
    /// </summary>
    private WorldArmyData armyToFollow;

    private void Update()
    {
        // F1 is the only one of the three keys that changes Time.timeScale: 0 on entering pause
        // and 1 on leaving.
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F1))
        {
            pause = !pause;

            if (pause)
            {
                Time.timeScale = 0;
                bPos = this.transform.localPosition;
                bRot = this.transform.localRotation;
                bScale = this.transform.localScale;
            } else
            {
                Time.timeScale = 1;
                this.transform.localPosition = bPos;
                this.transform.localRotation = bRot;
                this.transform.localScale = bScale;
            }

            // AllInputEnabled is switched only when mouseInput exists, and map control only when
            // it exists; F1 and F2 do both, F3 only the latter.
            if (WorldGlobal.mouseInput != null)
            {
                WorldGlobal.AllInputEnabled = !pause;
            }
            if (WorldGlobal.mapControl != null)
            {
                WorldGlobal.mapControl.enabled = !pause;
            }
        }

        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F2))
        {
            pause = !pause;

            if (pause)
            {
                bPos = this.transform.localPosition;
                bRot = this.transform.localRotation;
                bScale = this.transform.localScale;
            }
            else
            {
                this.transform.localPosition = bPos;
                this.transform.localRotation = bRot;
                this.transform.localScale = bScale;
            }

            if (WorldGlobal.mouseInput != null)
            {
                WorldGlobal.AllInputEnabled = !pause;
            }
            if (WorldGlobal.mapControl != null)
            {
                WorldGlobal.mapControl.enabled = !pause;
            }
        }

        // F3 changes neither timeScale nor AllInputEnabled, only map control.
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F3))
        {
            pause = !pause;

            if (pause)
            {
                bPos = this.transform.localPosition;
                bRot = this.transform.localRotation;
                bScale = this.transform.localScale;
            }
            else
            {
                this.transform.localPosition = bPos;
                this.transform.localRotation = bRot;
                this.transform.localScale = bScale;
            }

            if (WorldGlobal.mapControl != null)
            {
                WorldGlobal.mapControl.enabled = !pause;
            }
        }
        // Everything below runs only while paused, whichever key entered the pause.
        if (WorldGlobal.devMode && pause)
        {

            if (Input.GetMouseButtonDown(1))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // Unbounded ray from the cursor through Camera.main; a miss leaves the orbit
                // target unchanged.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    // All click handling is skipped when this object has no OrbitCamera.
                    if (gameObject.transform.GetComponent<OrbitCamera>() != null)
                    {
                        bool foundArmy = false;
                        // Only a tile tagged WTile can yield an army, and that army needs a live
                        // armyGO to be followed.
                        if (hit.collider.gameObject.tag == "WTile")
                        {
                            if (hit.collider.GetComponent<WorldTile>().Data.army != null)
                                if (hit.collider.GetComponent<WorldTile>().Data.army.armyGO != null)
                                {
                                    armyToFollow = hit.collider.GetComponent<WorldTile>().Data.army;
                                    gameObject.transform.GetComponent<OrbitCamera>().TargetLookAt =
                                        armyToFollow.armyGO.transform;
                                    foundArmy = true;
                                }
                        }

                        // Any other hit, including a tile without an army, makes the hit collider
                        // the look-at target and ends army following.
                        if (!foundArmy)
                        {
                            gameObject.transform.GetComponent<OrbitCamera>().TargetLookAt = hit.collider.transform;
                            armyToFollow = null;
                        }
                        gameObject.transform.GetComponent<OrbitCamera>().Start();
                    }
                }

            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Each press changes mXConstD by 0.1, with no bounds applied here.
                gameObject.transform.GetComponent<OrbitCamera>().mXConstD -= 0.1f;
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                gameObject.transform.GetComponent<OrbitCamera>().mXConstD += 0.1f;
            }

            // Checking every frame keeps the camera on the army's current armyGO if that object is
            // swapped while following.
            if (armyToFollow != null && armyToFollow.armyGO != null)
            {
                if (gameObject.transform.GetComponent<OrbitCamera>().TargetLookAt != armyToFollow.armyGO.transform)
                {
                    gameObject.transform.GetComponent<OrbitCamera>().TargetLookAt = armyToFollow.armyGO.transform;
                }
            }
        }
    }
}
