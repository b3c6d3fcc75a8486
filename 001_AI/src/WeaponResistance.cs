/// <summary>
/// Damage reduction against one weapon type. currentAmount is what is left of it this battle
/// round; D20Stats.RenewResistances refills it from amount.
/// </summary>
public struct WeaponResistance
{
	public WeaponType type;

	public int amount;

	[System.Xml.Serialization.XmlIgnore]
	public int currentAmount;
}
