/// <summary>
/// Relations of one lord toward another. The order matters: states are compared from hostile to
/// friendly (WAR &lt; TRUCE &lt; PEACE &lt; ... &lt; ALLIANCE), and the seven states that requests
/// propose, ETERNAL_WAR to ALLIANCE, index AIDiplomacyStats.requestsDelay (seven entries). The
/// other states follow them.
/// </summary>
public enum AIRelationsState
{
	ETERNAL_WAR = 0,
	WAR = 1,
	TRUCE = 2,
	PEACE = 3,
	NONAGGRESION_PACT = 4,
	DEFENSE_ALLIANCE = 5,
	ALLIANCE = 6,
	EXTERMINATION = 7,
	CAPITULATION = 8,
	BORDER_PACT = 9,
	BLOODY_ALLIANCE = 10
}
