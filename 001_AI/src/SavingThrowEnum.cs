/// <summary>
/// The three D20 saving throws.
/// </summary>
public enum SavingThrowEnum
{
	Fortitude,
	Reflex,
	Will
}
