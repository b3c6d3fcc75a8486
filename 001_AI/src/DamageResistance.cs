/// <summary>
/// Damage reduction against one damage type. currentAmount is what is left of it this battle
/// round; D20Stats.RenewResistances refills it from amount.
/// </summary>
public struct DamageResistance
{
	public DamageType type;

	public int amount;

	[System.Xml.Serialization.XmlIgnore]
	public int currentAmount;
}
