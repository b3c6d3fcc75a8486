/// <summary>
/// Stages of the world spell prompt: INITIAL, then WAITING or CONFIRM, then DONE.
/// </summary>
public enum SpellReminderEnum
{
	INITIAL,
	WAITING,
	CONFIRM,
	DONE
}
