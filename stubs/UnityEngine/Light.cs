// Stands in for the Unity engine: UnityEngine.Light (values kept; nothing is lit).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public int cullingMask { get; set; } = -1;
		public Texture cookie { get; set; }
	}
}
