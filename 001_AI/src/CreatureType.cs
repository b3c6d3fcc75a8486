/// <summary>
/// Kind of creature, for spell target restrictions and type changes read from the spell data. The
/// code names no kind; the one member is there because the spells' XmlSerializer cannot read an
/// enum that has none.
/// </summary>
public enum CreatureType
{
	Living
}
