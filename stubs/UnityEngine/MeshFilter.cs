// Stands in for the Unity engine: UnityEngine.MeshFilter.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; m_Instanced = false; }
		}

		/// <summary>This filter's own copy of its mesh (made on first use, as the engine does).</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced)
				{
					m_Instanced = true;
					if (m_Mesh == null) m_Mesh = new Mesh();
					else
					{
						string n = m_Mesh.name;
						m_Mesh = (Mesh)Instantiate(m_Mesh);
						m_Mesh.name = n + " Instance";
					}
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}
}
