/*
 * Scrolls the credits upward every frame and leaves on Escape, returning to the main panel.
 */
using UnityEngine;

public class MainGUICredits : MonoBehaviour {
    public float height;
    public Transform creditsParent;
    public float speed;

    void OnEnable()
    {
        // Every activation restarts the roll at y -170.
        creditsParent.localPosition = new Vector3(creditsParent.localPosition.x, -170, creditsParent.localPosition.z);
    }

    void Update()
    {
        // Movement is speed units per second scaled by frame time: speed 60 at 0.02 s per frame
        // moves 1.2 units.
        creditsParent.localPosition = new Vector3(creditsParent.localPosition.x, creditsParent.localPosition.y + speed * Time.deltaTime, creditsParent.localPosition.z);

        // Once past height plus twice the screen height, the roll wraps back to the start.
        if (creditsParent.localPosition.y > height + Screen.height * 2)
        {
            creditsParent.localPosition = new Vector3(creditsParent.localPosition.x, -170, creditsParent.localPosition.z);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
            MainGUI.me.mainPanel.Show();
        }
    }
}
