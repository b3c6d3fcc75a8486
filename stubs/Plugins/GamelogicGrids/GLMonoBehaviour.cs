// Stands in for Gamelogic Grids' GLMonoBehaviour, the MonoBehaviour its components derive from.
using UnityEngine;

namespace Gamelogic.Grids
{
	public class GLMonoBehaviour : MonoBehaviour
	{
	}
}
