// Stands in for the Unity engine: UnityEngine.SpaceAttribute.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public readonly float height;

		public SpaceAttribute() { height = 8f; }

		public SpaceAttribute(float height) { this.height = height; }
	}
}
