/// <summary>
/// A pool of guardian units a feature draws from; one pool entry per value in the features manager.
/// </summary>
public enum GuardiansGenerationPool
{
	ANIMALS,
	MONSTERS,
	UNDEAD,
	DEMONS,
	ELEMENTALS,
	BANDITS,
	CORRUPTED,
	PURIFIED
}
