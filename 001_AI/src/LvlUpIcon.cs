/*
 * Holds the sprite and label of one level-up icon.
 */
using UnityEngine;


public class LvlUpIcon : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;
}
