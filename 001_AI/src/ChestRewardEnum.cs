/// <summary>
/// What a battle chest drops.
/// </summary>
public enum ChestRewardEnum
{
	gold,
	scroll
}
