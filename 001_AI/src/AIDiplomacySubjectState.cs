/// <summary>
/// State of a diplomacy subject: NONE while it runs (the default), then ENDED or FAILURE.
/// </summary>
public enum AIDiplomacySubjectState
{
	NONE,
	ENDED,
	FAILURE
}
