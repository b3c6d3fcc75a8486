/// <summary>
/// Character traits of an AI lord, one for each end of the personality scales of AIBaseSliderType;
/// their slider and diplomacy influences come from the AI constants. Saved by name.
/// </summary>
public enum AICharacteristic
{
	AGGRESIVE,
	PASSIVE,
	CONSERVATIVE,
	HASTY,
	EXPLORATION,
	ISOLATION,
	VARIABLE,
	SOLID,
	CONSIDERED,
	UNCONSIDERED,
	ENCHANTMENTS,
	INSTANTS,
	WEAK_TARGET,
	STRONG_TARGET
}
