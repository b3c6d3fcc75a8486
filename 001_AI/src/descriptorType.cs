/// <summary>
/// Descriptors of a spell or ability, as the spell data lists them (AI, combat and immunity checks
/// read them).
/// </summary>
public enum descriptorType
{
	Damage,
	DirectDamage,
	Enchant,
	Illusion,
	MindAffecting,
	MindControl,
	Summon,
	Terraforming,
	AutoCombat,
	AIIgnore
}
