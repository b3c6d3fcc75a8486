// Stands in for the Unity engine: UnityEngine.Material, a shader and its property values (kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			m_Name = source.m_Name;
			renderQueue = source.renderQueue;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		public Shader shader { get; set; }

		/// <summary>
		/// Stays -1 until set. Unity instead reports the shader's own queue when none has been set.
		/// </summary>
		public int renderQueue { get; set; } = -1;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		T Get<T>(string key, T fallback)
		{
			object v;
			return m_Properties.TryGetValue(key, out v) && v is T ? (T)v : fallback;
		}

		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetInt(string propertyName, int value) { m_Properties[propertyName] = (float)value; }
		public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
		public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Properties[propertyName + "_ST_offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_ST_scale"] = scale; }

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.m_Properties = new Dictionary<string, object>(m_Properties);
			return copy;
		}
	}
}
