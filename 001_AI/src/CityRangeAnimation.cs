/*
 * Scrolls the main texture of rend's material by adding speed times frame time on each enabled
 * axis every frame. SetColor tints the material with the given RGB at a fixed 0.15 alpha.
 */
using UnityEngine;

public class CityRangeAnimation : MonoBehaviour {

    public int targetMaterialSlot;
    public float speedX;
    public float speedY = 0.5f;
    public float timeWentX;
    public float timeWentY;
    public Color col;
    public bool animateX;
    public bool animateY;

    public MeshRenderer rend;

    public void SetColor(Color c)
    {
        var color = new Color();
        color.a = 0.15f;
        color.r = c.r;
        color.g = c.g;
        color.b = c.b;
        rend.material.SetColor("_TintColor", color);
    }
    // Use this for initialization
    void Awake () {
        // Reading material gives this renderer its own material copy, so offset and tint changes
        // stay local to it.
        rend.material = rend.material;
    }

    // Update is called once per frame
    void Update () {
        if (animateX)
            timeWentX += Time.deltaTime * speedX;
        if (animateY)
            timeWentY += Time.deltaTime * speedY;

        rend.material.SetTextureOffset("_MainTex", new Vector2(timeWentX, timeWentY));
    }
    /// <summary>
    /// Lets the stored offsets be applied from the inspector's context menu.
    /// </summary>
    [ContextMenu("set")]
    public void SetOffsets()
    {
        rend.material.SetTextureOffset("_MainTex", new Vector2(timeWentX, timeWentY));
    }
}
