/// <summary>
/// Equipment slots. NONE marks an empty placeholder slot; a REGULAR container has HEAD, CHEST,
/// CLOAK, MAIN_HAND, OFF_HAND, RING_1 and RING_2, a DRACONIAN one every slot type.
/// </summary>
public enum ItemSlotType
{
	NONE,
	HEAD,
	CHEST,
	CLOAK,
	HANDS,
	MAIN_HAND,
	OFF_HAND,
	RIGHT_HAND,
	RING_1,
	RING_2
}
