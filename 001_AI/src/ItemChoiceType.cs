/// <summary>
/// Which element holds a random event's duration (chosen element of the XML choice).
/// </summary>
[System.Xml.Serialization.XmlType(IncludeInSchema = false)]
public enum ItemChoiceType
{
	chanceToEnd,
	randomNumberOfTurns,
	xTurns
}
