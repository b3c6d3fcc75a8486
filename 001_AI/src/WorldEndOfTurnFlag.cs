/// <summary>
/// Named states of the end-of-turn reminder (WorldTurnManager.eotFlag) for the armies.
/// </summary>
public static class WorldEndOfTurnFlag
{
    /// <summary>The first pass: armies told to skip or travel are not reminded.</summary>
    public const EOTFlag Idle = EOTFlag.DEFAULT;
}
