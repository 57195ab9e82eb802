// Stand-in for Unity's engine: Cursor, the mouse pointer's image; kept, not drawn.
namespace UnityEngine
{
	public static class Cursor
	{
		static Texture2D current;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			current = texture;
		}
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1,
	}
}
