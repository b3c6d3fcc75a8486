/// <summary>
/// Orders of the spellbook pages; normal keeps the book's own order.
/// </summary>
public enum SpellbookSortEnum
{
	normal,
	alphabetical,
	cost,
	tier
}
