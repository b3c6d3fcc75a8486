/// <summary>
/// Sides of a diplomacy request body: GIVE (the sender gives), EXCHANGE_FOR (the recipient gives),
/// BECAUSE (the threat behind a demand); ME and END mark a lord's own payments and a subject's end side.
/// </summary>
public enum AIDiplomacySide
{
	GIVE,
	EXCHANGE_FOR,
	BECAUSE,
	ME,
	END
}
