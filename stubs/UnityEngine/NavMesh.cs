// Stand-in for Unity's engine: NavMesh, NavMeshAgent and NavMeshPath; there is no baked navigation mesh, so no path is found.
namespace UnityEngine
{
	public static class NavMesh
	{
		// No navigation mesh: the path is cleared and none is found.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.ClearCorners();
			return false;
		}
	}

	public sealed class NavMeshPath
	{
		Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }

		public void ClearCorners() { m_Corners = new Vector3[0]; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		NavMeshPath m_Path;

		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float angularSpeed { get; set; } = 120f;
		public float stoppingDistance { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public bool isStopped { get; private set; }

		// Distance left along the path; the agent does not walk, so it is the whole path from here.
		public float remainingDistance
		{
			get
			{
				if (m_Path == null) return 0f;
				Vector3[] c = m_Path.corners;
				if (c.Length == 0) return 0f;
				float d = Vector3.Distance(transform.position, c[0]);
				for (int i = 1; i < c.Length; i++) d += Vector3.Distance(c[i - 1], c[i]);
				return d;
			}
		}

		public bool SetPath(NavMeshPath path)
		{
			m_Path = path;
			isStopped = false;
			return path != null && path.corners.Length > 0;
		}

		public void Stop() { isStopped = true; }
	}
}
