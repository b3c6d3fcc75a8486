/// <summary>
/// Dice of one damage roll: count dice of dieType sides plus damageBonus, of one damage and
/// weapon type (for example 2d6+1 fire). A value type: copies are independent.
/// </summary>
public struct DamageDie
{
	public int count;

	public int dieType;

	public int damageBonus;

	public DamageType damageType;

	public WeaponType weaponType;

	/// <summary>
	/// Whether the attack's own damage bonus is added to this die's roll.
	/// </summary>
	public bool addAttackDamageBonus;
}
