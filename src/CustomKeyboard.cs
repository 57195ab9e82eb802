using UnityEngine;

/// <summary>
/// 채팅 입력용 기기 키보드. 입력 중인 글자(Text)와 아직 조합 중인 글자(ComposingText)를 따로 준다.
/// 기기 키보드(TouchScreenKeyboard)를 열어 그 상태를 읽는다.
/// </summary>
public static class CustomKeyboard
{
	static TouchScreenKeyboard Keyboard = null;

	public static void Init()
	{
		Keyboard = null;
	}

	public static void Open()
	{
		Keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
	}

	public static bool IsVisible
	{
		get { return Keyboard != null && Keyboard.active; }
	}

	public static bool IsDone
	{
		get { return Keyboard != null && Keyboard.done; }
	}

	public static bool IsCanceled
	{
		get { return Keyboard != null && Keyboard.wasCanceled; }
	}

	public static string Text
	{
		get { return (Keyboard != null) ? Keyboard.text : string.Empty; }
	}

	// 기기 키보드는 조합이 끝난 글자만 넘긴다.
	public static string ComposingText
	{
		get { return string.Empty; }
	}
}
