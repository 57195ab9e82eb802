/*
 * Defines the game key codes and a two-key binding record, but the lookups are fixed:
 * GetGameKeyName returns an empty string, IsGameKeyDown and IsGameKeyUp always return false, and
 * the icon methods are empty. InitKeyboard only turns off keyboard icon display.
 */
using UnityEngine;

public class KeyManager
{
	public enum EGameKeyCode
	{
		Party01 = 0,
		Party02,
		Party03,
		Party04,
		PartyToggle,

		Skill00,
		Skill01,
		Skill02,
		Skill03,
		Skill04,

		CallFriend00,
		CallFriend01,
		CallFriend02,

		ForceAttack,
		ForceHeal,
		BattleSpeed,
		AutoSkill,
		Chat,
		Pause,
		Back,
		/// <summary>
		/// Equals 20, the number of codes before it.
		/// </summary>
		Max,
	}

	public struct SKeyItem
	{
		public readonly KeyCode Code00;
		public readonly KeyCode Code01;
		public readonly string Name;

		public SKeyItem( KeyCode mCode00, KeyCode mCode01 = KeyCode.None, string mName = "" )
		{
			Code00 = mCode00;
			Code01 = mCode01;
			Name = mName;
		}
	}
	/// <summary>
	/// No method in this class assigns it.
	/// </summary>
	public static SKeyItem[] GameKeyboards;

	public KeyManager()
	{
	}

	public static void InitKeyboard()
	{
		UIKeyboardIcon.bShowKeyboard = false;
	}

	public static string GetGameKeyName( EGameKeyCode code )
	{
		return string.Empty;
	}

	public static bool IsGameKeyDown( EGameKeyCode code )
	{
		return false;
	}

	public static bool IsGameKeyUp( EGameKeyCode code )
	{
		return false;
	}

	public static void AddKeyIcon( UIKeyboardIcon key )
	{
	}

	public static void ClearKeyIcon()
	{
	}

	public static void UpdateKeyIcons()
	{
	}
}
