/// <summary>
/// What a spell effect applies to: a unit on the tile, or the single target tile itself (an effect
/// that also works on a tile without a unit).
/// </summary>
public enum EffectTargetEnum
{
	unit,
	Single
}
