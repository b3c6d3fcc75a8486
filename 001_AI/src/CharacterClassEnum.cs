/// <summary>
/// D20 character classes; the class decides which ability score feeds spells.
/// </summary>
public enum CharacterClassEnum
{
	Barbarian,
	Bard,
	Cleric,
	Druid,
	Fighter,
	Paladin,
	Ranger,
	Rogue,
	Sorcerer,
	Wizard
}
