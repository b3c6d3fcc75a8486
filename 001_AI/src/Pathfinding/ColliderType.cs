namespace Pathfinding {
	/// <summary>
	/// The shape used for collision checks.
	/// </summary>
	public enum ColliderType {
		/// <summary>
		/// The shape's ordinal value is what gets stored, so keep this order.
		/// </summary>
		Sphere,
		Capsule,
		Ray
	}
}
