/// <summary>
/// States of a diplomacy request; saved by name.
/// </summary>
public enum AIDiplomacyRequestState
{
	SEND,
	RECIEVED,
	ACCEPTED,
	REJECTED,
	FAILURE,
	BROKEN,
	ENDED
}
