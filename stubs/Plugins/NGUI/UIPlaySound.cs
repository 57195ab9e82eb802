// Replacement for NGUI: UIPlaySound, the sound a button plays when clicked; audio is a plain stand-in here: it keeps what is set and plays nothing.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	// The game's own addition: the sound that every button plays on a click.
	static string commonClickSound;

	public static void SetCommonClickSound(string soundName)
	{
		commonClickSound = soundName;
	}
}
