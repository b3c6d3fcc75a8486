	/// <summary>
	/// Marks a battle feature as a chest and adds no members to GenericBattleFeature.
	/// </summary>
	public class BCChest : GenericBattleFeature
	{
	}
