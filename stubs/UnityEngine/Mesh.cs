// Stand-in for Unity's engine: Mesh and MeshFilter; a mesh keeps its bounds.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}
}
