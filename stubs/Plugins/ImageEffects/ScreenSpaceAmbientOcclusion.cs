// Stands in for Unity's standard-assets image effect ScreenSpaceAmbientOcclusion: a camera component that is switched on and off; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenSpaceAmbientOcclusion : MonoBehaviour
	{
	}
}
