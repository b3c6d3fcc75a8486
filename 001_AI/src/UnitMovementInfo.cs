/// <summary>
/// How a unit moves on the world map: its movement type and points, the road multiplier, and per
/// world tile type whether it can stand there and what entering costs. A value type: units copy
/// it from their template (the arrays stay shared).
/// </summary>
public struct UnitMovementInfo
{
	public UnitMovementType type;

	public int points;

	public float roadMultiplier;

	/// <summary>
	/// When set, only such units decide the army's movement costs and walkability.
	/// </summary>
	public bool forceThisUnit;

	/// <summary>
	/// Indexed by world tile type.
	/// </summary>
	public bool[] isTileWalkable;

	/// <summary>
	/// Movement cost of entering each world tile type.
	/// </summary>
	public int[] tileBonuses;
}
