/// <summary>
/// Which share of the lord's power a magic slider sets: mana, research or spellcraft.
/// </summary>
public enum GUIMagicSliderTypesEnum
{
	mana,
	research,
	spellcraft
}
