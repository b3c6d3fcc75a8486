/*
 * A click loads the scene whose name is held in sceneName.
 */
using UnityEngine;

public class LoadSceneButton : MonoBehaviour {
    public string sceneName;

    void OnClick()
    {
        Application.LoadLevel(sceneName);
    }
}
