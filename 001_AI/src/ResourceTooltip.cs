/*
 * Holds sprite and label references for a tooltip showing two resources.
 */
using UnityEngine;

public class ResourceTooltip : MonoBehaviour
{
	public UISprite resource1;
	public UISprite resource2;

	public UILabel resource;
	public UILabel resource1PowerLabel;
	public UILabel resource2PowerLabel;
}
