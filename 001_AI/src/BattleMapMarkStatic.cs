/*
 * Same coloured light marker as BattleMapMark, but it never follows the mouse. It only recolours
 * on request and, when not permanent, disables itself after a frame countdown.
 */
using UnityEngine;

public class BattleMapMarkStatic : MonoBehaviour
{
    public Color neutralColor;
    public Color goodColor;
    public Color wrongColor;

    public Transform boardMeshTransform;
    public Transform terrain;

    public int limit;
    public bool permanent = true;

    private Light myLight;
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
        if (!permanent)
        {
            // A limit of 0 disables it on the first Update.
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
