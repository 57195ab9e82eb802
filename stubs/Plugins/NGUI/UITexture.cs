// Replacement for NGUI: UITexture, a widget showing one texture.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
