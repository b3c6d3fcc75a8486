/// <summary>
/// Kind of weapon that deals damage, for immunities, resistances and vulnerabilities.
/// </summary>
public enum WeaponType
{
	Mundane,
	Magical,
	Elemental
}
