// Stand-in for Unity's engine: Input, the keyboard, mouse and buttons; nothing is ever pressed.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool anyKeyDown { get { return false; } }

		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}
}
