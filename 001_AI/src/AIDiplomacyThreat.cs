/// <summary>
/// Threats behind a demand; BLANK (first) is no threat.
/// </summary>
public enum AIDiplomacyThreat
{
	BLANK,
	WAR,
	BREAK_NONAGGRESION,
	BREAK_TRADE
}
