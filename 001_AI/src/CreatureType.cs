/// <summary>
/// Kind of creature, for spell target restrictions and type changes read from the spell data. The
/// names other than Living match the special abilities that mark these kinds on a unit.
/// </summary>
public enum CreatureType
{
	Living,
	Undead,
	Construct,
	Elemental,
	Ethereal,
	Illusionary,
	SummonedCreature
}
