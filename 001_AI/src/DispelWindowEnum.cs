/// <summary>
/// Button actions of the dispel window; the panel reads the last one pressed.
/// </summary>
public enum DispelWindowEnum
{
	dispel
}
