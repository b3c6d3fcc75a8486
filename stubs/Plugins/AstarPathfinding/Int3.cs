// Stands in for the A* Pathfinding Project's Int3: an integer position, world units times 1000.
using UnityEngine;

namespace Pathfinding {
	public struct Int3 {
		/// <summary>How many integer units make one world unit.</summary>
		internal const int Precision = 1000;

		public int x;
		public int y;
		public int z;

		public Int3(int x, int y, int z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static explicit operator Int3(Vector3 v) {
			return new Int3(Mathf.RoundToInt(v.x * Precision), Mathf.RoundToInt(v.y * Precision), Mathf.RoundToInt(v.z * Precision));
		}

		public static explicit operator Vector3(Int3 p) {
			return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision);
		}
	}
}
