/*
 * Holds the icon and two info labels for the new-save entry.
 */
using UnityEngine;

public class SaveGameCreatorElement : MonoBehaviour
{
	public UISprite lordIcon;
	public UILabel additionalInfoA;
	public UILabel additionalInfoB;
}
