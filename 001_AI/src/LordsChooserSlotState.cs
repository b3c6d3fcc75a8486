/// <summary>
/// State of a lords chooser slot: closed, holding a lord, or left free for a play-by-email player
/// to join.
/// </summary>
public enum LordsChooserSlotState
{
	DISABLED,
	ENABLED,
	PBEM_FREE
}
