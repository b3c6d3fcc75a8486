// Stands in for Glow11's camera component Glow11.Glow11: switched on and off by the game; it draws nothing.
using UnityEngine;

namespace Glow11
{
	public class Glow11 : MonoBehaviour
	{
	}
}
