using UnityEngine;

/// <summary>
/// One entry of a tile's work marker: the kind of work and the turns it still needs.
/// </summary>
public class WorkProgressFollowTargetComponent : MonoBehaviour
{
	public UISprite icon;
	public UILabel turnCounter;
}
