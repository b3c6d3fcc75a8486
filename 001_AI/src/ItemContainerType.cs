/// <summary>
/// Kinds of equipment containers: REGULAR has the seven usual slots, DRACONIAN every slot type.
/// </summary>
public enum ItemContainerType
{
	REGULAR,
	DRACONIAN
}
