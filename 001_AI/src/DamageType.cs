/// <summary>
/// Type of damage a die deals; localized by name, saved by name or number.
/// </summary>
public enum DamageType
{
	Slashing,
	Piercing,
	Bludgeoning,
	Fire,
	Cold,
	Electricity,
	Acid,
	PositiveEnergy,
	NegativeEnergy,
	Arcane
}
