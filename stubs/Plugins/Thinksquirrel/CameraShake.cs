// Stands in for Thinksquirrel's CameraShake component: keeps its cameras and counts the shakes asked for; nothing moves.
using System.Collections.Generic;
using UnityEngine;

namespace Thinksquirrel.Utilities
{
	public class CameraShake : MonoBehaviour
	{
		public List<Camera> cameras = new List<Camera>();

		/// <summary>How many shakes have been asked of this component.</summary>
		public int ShakeCount { get; private set; }

		public void Shake()
		{
			ShakeCount++;
		}
	}
}
