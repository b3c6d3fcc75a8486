/*
 * Swaps the mouse cursor for the assigned texture on start, with the hotspot at pixel (12, 10).
 */
using UnityEngine;

public class ChangeCursor : MonoBehaviour
{
    public Texture2D cursor;

    // Use this for initialization
    void Start()
    {
        Cursor.SetCursor(cursor, new Vector2(12, 10), CursorMode.Auto);
    }
}
