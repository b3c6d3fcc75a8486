/// <summary>
/// Magic circles. The values follow the lord creator's circle buttons and the mastery
/// disciplines (WorldGlobal.LoadMasteries): LIFE to SUMMONING (0 to 11) index a lord's twelve
/// tiers; ARCANE (12), which has no tier, is the last of the spellbook's thirteen circle tabs;
/// ALL (13), the "every circle" choice, is the last entry of a lord's masteries.
/// </summary>
public enum SpellCircle
{
	LIFE = 0,
	DEATH = 1,
	AIR = 2,
	EARTH = 3,
	FIRE = 4,
	WATER = 5,
	AUGMENTATION = 6,
	BIOMANCY = 7,
	DESTRUCTION = 8,
	MENTALISM = 9,
	PROTECTION = 10,
	SUMMONING = 11,
	ARCANE = 12,
	ALL = 13
}
