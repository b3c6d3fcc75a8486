/// <summary>
/// One of a sorcerer lord's twelve favourite-spell slots.
/// </summary>
[System.Serializable]
public class FavouriteSpell
{
}
