// Stands in for the Unity engine: UnityEngine.UI.Graphic, the base of the engine's UI graphics (files import the namespace UnityEngine.UI).
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
	}
}
