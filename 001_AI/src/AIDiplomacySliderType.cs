/// <summary>
/// A lord's feelings toward one rival; saved by name.
/// </summary>
public enum AIDiplomacySliderType
{
	HATE_LIKE,
	WAR_ALLIANCE,
	AFRAID_NOT
}
