using UnityEngine;

/// <summary>
/// One entry of the tavern's ability or perk list: the ability it shows and its name label.
/// </summary>
public class AbilityPerkItem : MonoBehaviour
{
	public SpecialAbility ability;

	public UILabel nameLabel;
}
