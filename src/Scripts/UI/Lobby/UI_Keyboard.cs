/*
 * Shows the keyboard key bound to a game action and registers itself with KeyManager on Awake. It
 * is visible only while the static bShowKeyboard flag is on and no tutorial is running; setting
 * GameKeyCode refreshes it immediately.
 */
using UnityEngine;

public class UIKeyboardIcon : MonoBehaviour
{
	[HideInInspector]
	public static bool bShowKeyboard = false;

	public KeyManager.EGameKeyCode gameKeyCode = KeyManager.EGameKeyCode.Max;
	public KeyManager.EGameKeyCode GameKeyCode
	{
		get { return gameKeyCode; }
		set
		{
			gameKeyCode = value;
			UpdateData();
		}
	}

	public void UpdateData()
	{
		if( bShowKeyboard && PopupUI_Tutorial.IsTutorial() == false )
		{
			if( gameObject.activeSelf == false )
			{
				gameObject.SetActive(true);
			}

			UILabel keyLabel = transform.FindChild("Label").GetComponent<UILabel>();
			if( keyLabel != null )
			{
				// Max means no key is assigned, so the label keeps its current text.
				if( gameKeyCode != KeyManager.EGameKeyCode.Max )
				{
					keyLabel.text = KeyManager.GetGameKeyName(gameKeyCode);
				}
			}
		}
		else
		{
			if( gameObject.activeSelf == true )
			{
				gameObject.SetActive(false);
			}
		}
	}

	void Awake()
	{
		KeyManager.AddKeyIcon(this);
		UpdateData();
	}
}
