using UnityEngine;

namespace Gamelogic.Grids
{
	/// <summary>
	/// Describes a plane that contains the X and Y or the X and Z axis.
	/// </summary>
	[System.Serializable]
	public enum MapPlane 
	{ 
		/// <summary>
		/// The XY plane in world space.
		/// </summary>
		XY, 
		
		/// <summary>
		/// The XZ plane in world space.
		/// </summary>
		XZ
	};
}
