// Stands in for Unity's standard-assets image effect ScreenSpaceAmbientObscurance: a camera component that is switched on and off; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenSpaceAmbientObscurance : MonoBehaviour
	{
	}
}
