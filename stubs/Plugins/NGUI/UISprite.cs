// Replacement for NGUI: UISprite, a widget showing one sprite of an atlas by name, filled as far as fillAmount.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;
	float mFillAmount = 1f;
	bool mFillCenter = true;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	// How much of a filled sprite shows, 0 to 1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	// Whether a sliced sprite draws its centre.
	public bool fillCenter
	{
		get { return mFillCenter; }
		set { mFillCenter = value; }
	}
}
