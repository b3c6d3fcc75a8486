/// <summary>
/// Button actions of the spell-binding window; the panel reads the last one pressed.
/// </summary>
public enum SpellBindingWindowEnum
{
	dispel,
	cancel
}
