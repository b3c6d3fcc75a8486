/*
 * Click handler that joins the four label texts, in order first to fourth, into one key string.
 */
using UnityEngine;

public class CheckSerialNumberButton : MonoBehaviour {
    public UILabel first;
    public UILabel second;
    public UILabel third;
    public UILabel fourth;

    public UILabel buttonLabel;

    void OnClick()
    {
        var key = first.text + second.text + third.text + fourth.text;
    }
}
