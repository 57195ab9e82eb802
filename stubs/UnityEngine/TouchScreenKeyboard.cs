// Stand-in for Unity's engine: TouchScreenKeyboard, the on-screen keyboard; it keeps its text, and the device's user
// (the Player's `type`) types into the one shown and presses its Done key.
namespace UnityEngine
{
	public sealed class TouchScreenKeyboard
	{
		// The keyboard shown last (the device shows one at a time).
		static TouchScreenKeyboard s_Shown;

		public string text { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		// Shown from Open until it is done or canceled.
		public bool active { get { return !done && !wasCanceled; } }

		TouchScreenKeyboard(string text)
		{
			this.text = text ?? "";
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return s_Shown = new TouchScreenKeyboard(text);
		}

		// The device's user, not Unity's API: types the text into the keyboard shown and presses Done; false when none is shown.
		public static bool Enter(string text)
		{
			if (s_Shown == null || !s_Shown.active)
				return false;
			s_Shown.text = text ?? "";
			s_Shown.done = true;
			return true;
		}

		// For tests (PlayerLoop.Reset): no keyboard shown.
		internal static void Reset()
		{
			s_Shown = null;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
	}
}
