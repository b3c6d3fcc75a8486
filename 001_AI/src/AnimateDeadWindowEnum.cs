/// <summary>
/// Button actions of the animate-dead window; the panel reads the last one pressed.
/// </summary>
public enum AnimateDeadWindowEnum
{
	Use,
	Skip
}
