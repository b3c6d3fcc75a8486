/// <summary>
/// The AI lord's personality sliders; each name joins the two ends of its scale. Saved by name.
/// </summary>
public enum AIBaseSliderType
{
	AGGRESIVE_PASSIVE,
	CONSERVATIVE_HASTY,
	EXPLORATION_ISOLATION,
	VARIABLE_SOLID,
	CONSIDERED_UNCONSIDERED_DIPLOMACY,
	ENCHANTMENTS_INSTANTS,
	WEAK_STRONG_TARGET,
	SH_DIPLOMACY,
	SH_MAGIC,
	QQ_ARMIES,
	QQ_CITIES,
	QQ_CRAFTING
}
