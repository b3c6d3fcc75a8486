/*
 * Holds a mode value for a down-arrow button.
 */
using UnityEngine;

public class ItemsDownArrowButton : MonoBehaviour
{
    public int mode;
}
