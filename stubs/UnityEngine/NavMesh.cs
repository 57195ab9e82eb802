// Stand-in for Unity's engine: NavMesh, NavMeshAgent and NavMeshPath; there is no baked navigation mesh, so no path is found and agents keep their values.
namespace UnityEngine
{
	public static class NavMesh
	{
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.ClearCorners();
			return false;
		}
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; private set; } = new Vector3[0];

		public void ClearCorners() { corners = new Vector3[0]; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float angularSpeed { get; set; } = 120f;
		public float stoppingDistance { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public float remainingDistance { get; private set; }

		public bool SetPath(NavMeshPath path) { return false; }

		public void Stop() { }
	}
}
