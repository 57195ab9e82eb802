/*
 * NGUI texture widget that registers with the DownloadTextureManager singleton while it has a url
 * and is enabled. Disabling or destroying it unregisters it. A null texture or an empty url falls
 * back to the texture it held at Awake.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/UIDownloadTexture")]
public class UIDownloadTexture : UITexture
{
	[SerializeField] [HideInInspector] string mURL;

	Texture DefaultTexture;

	[SerializeField]
	public bool bCacheSave = true;
	
	public override Texture mainTexture
	{
		get
		{
			return base.mainTexture;
		}
		set
		{
			// Null means there is no image to show, so the default captured in Awake is used.
			if (value == null)
			{
				base.mainTexture = DefaultTexture;
			}
			else
			{
				base.mainTexture = value;
			}
		}
	}

	public string url
	{
		get
		{
			return mURL;
		}
		set
		{
			mURL = value;
			// A non-empty url registers the widget for download; an empty one restores the default
			// texture.
			if (string.IsNullOrEmpty(mURL) == false)
			{
				Singleton<DownloadTextureManager>.instance.AddDownloadTexture(this);
			}
			else
			{
				mainTexture = DefaultTexture;
			}
		}
	}

	void Awake()
	{
		// Captures the texture set before any download replaces it.
		DefaultTexture = mainTexture;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (string.IsNullOrEmpty(mURL) == false)
		{
			Singleton<DownloadTextureManager>.instance.AddDownloadTexture(this);
		}
	}

	void OnDestroy()
	{
		if (string.IsNullOrEmpty(mURL) == false)
		{
			Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture(this);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (string.IsNullOrEmpty(mURL) == false)
		{
			Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture(this);
		}
	}
}
