/// <summary>
/// Item types. ItemManager.CreateRandomItem rolls (ItemType)Random.Range(0, 8), so the eight
/// ordinary types come first and MACEOREVISCERATOR, which is never rolled, last.
/// </summary>
public enum ItemType
{
	ARMOR,
	CLOAK,
	HELMET,
	ONEHANDEDW,
	RANGEDW,
	RING,
	SHIELD,
	TWOHANDEDW,
	MACEOREVISCERATOR
}
