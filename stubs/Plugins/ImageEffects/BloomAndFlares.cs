// Stands in for Unity's standard-assets image effect BloomAndFlares: a camera component that is switched on and off; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomAndFlares : MonoBehaviour
	{
	}
}
