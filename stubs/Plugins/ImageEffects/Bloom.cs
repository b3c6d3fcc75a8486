// Stands in for Unity's standard-assets image effect Bloom: a camera component that is switched on and off; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Bloom : MonoBehaviour
	{
	}
}
