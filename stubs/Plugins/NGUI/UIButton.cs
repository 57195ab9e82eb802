// Replacement for NGUI: UIButton, a clickable button whose click runs its onClick delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	// The button whose onClick is running, for the methods it calls.
	public static UIButton current;

	// The game's own addition: while set, no button answers a click.
	public static bool DisableAll = false;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mIsEnabled = true;
	string mNormalSprite;

	// A disabled button ignores clicks.
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	// The sprite the button shows when it is neither pressed nor hovered; setting it shows it on the
	// button's sprite.
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite sprite = Sprite();
				if (sprite != null)
					mNormalSprite = sprite.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			UISprite sprite = Sprite();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	UISprite Sprite()
	{
		return NGUITools.GetExisting<UISprite>(gameObject);
	}

	protected virtual void OnClick()
	{
		if (current != null || DisableAll || !isEnabled)
			return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
