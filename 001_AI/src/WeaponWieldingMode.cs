/// <summary>
/// How a weapon is held.
/// </summary>
public enum WeaponWieldingMode
{
	MainHand,
	OffHand,
	TwoHand
}
