// Stand-in for Unity's engine: Camera; it draws nothing, and maps points with an orthographic identity (a world point's x and y are its pixel on the 1280x720 screen).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;

		// The first enabled camera on an active object in the scene, or null.
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled) return (Camera)o;
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}
	}
}
