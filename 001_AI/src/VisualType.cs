/// <summary>
/// Where and how a spell's visual is shown.
/// </summary>
public enum VisualType
{
	None,
	Instant,
	Projectile,
	ExplodingProjectile,
	OnEachTarget,
	Global
}
