/// <summary>
/// The six D20 ability scores. A value type, so a cloned D20Stats gets its own copy. The bonus of
/// each is derived from its score (score / 2 - 5) by D20Stats.
/// </summary>
public struct AbilityScores
{
	/// <summary>
	/// One ability: the score and the bonus derived from it.
	/// </summary>
	public struct Score
	{
		public int score;

		[System.Xml.Serialization.XmlIgnore]
		public int bonus;
	}

	public Score strength;

	public Score dexterity;

	public Score constitution;

	public Score intellegence;

	public Score wisdom;

	public Score charisma;
}
