/*
 * Flips the public clicked flag on each click, starting from false.
 */
using UnityEngine;

public class ExtendedResearchInfo : MonoBehaviour
{
    public bool clicked = false;

	void OnClick()
	{
        if (!clicked)
        {
            clicked = true;
        }
        else
        {
            clicked = false;
        }
	}
}
