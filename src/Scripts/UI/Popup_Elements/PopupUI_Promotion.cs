/*
 * Shows the promotion images delivered by the start-load protocol one at a time, skipping any the
 * player asked to hide. Each "don't show" choice is kept in PlayerPrefs under the image URL as a
 * timestamp. A comma-separated index key, "DontShowPromotionList", lists those URLs. Entries older
 * than 24 hours expire, and OpenWindow prunes them before building the list to show.
 * OnClickConfirm records the toggle for the current image, advances to the next, and closes after
 * the last.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_Promotion : Singleton_PrefabUI<PopupUI_Promotion> {
	UIDownloadTexture downloadTex;
	UIToggle Toggle;

	public override void Init ()
	{
		downloadTex = transform.FindChild("Anchor_Center/PN_DailyBox/NoticeBodyLeft/Panel/DownloadTexture").gameObject.GetComponent<UIDownloadTexture>();
		Toggle = transform.FindChild("Anchor_Center/PN_DailyBox/Toggle").gameObject.GetComponent<UIToggle>();

		// Routes every child UIButtonMessage to this object, so the On... handlers here receive
		// the clicks.
		UIButtonMessage[] buttons = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < buttons.Length; i++)
			buttons[i].target = this.gameObject;
	}
	
	public override void PressBackKey()
	{
		OnClickConfirm();
	}

	List<PromotionInfo> Promotions;
	int iCurrentIndex;
	List<PromotionInfo> ShowList = new List<PromotionInfo>();
	
	/// <summary>
	/// Filters the protocol's promotions into ShowList, drops the protocol's copy, and shows the
	/// first image with the toggle unchecked, or closes at once if nothing is left.
	/// </summary>
	public override void OpenWindow(ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		
		WebProtocol_StartLoadInfo Ptc = (WebProtocol_StartLoadInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
		Promotions = Ptc.URLs;
		iCurrentIndex = 0;
		ShowList.Clear();
		ClearDontShowPromotionList();
		for (int i=0; i < Promotions.Count; i++)
		{
			if (IsDontShowPromotion(Promotions[i].imageURL))
				continue;
			ShowList.Add(Promotions[i]);
		}
		// Promotions refers to this same list, so it is emptied too. A later opening shows nothing
		// unless the protocol is refilled.
		Ptc.URLs.Clear();

		if (ShowList.Count == 0)
		{	
			CloseWindow(true);
			return;
		}
		downloadTex.url = ShowList[iCurrentIndex].imageURL;
		Toggle.value = false;
	}

	public override void CloseWindow(bool bConfirm)
	{
		base.CloseWindow(bConfirm);
	}

	public void OnClickPromotion()
	{
		if (iCurrentIndex >= ShowList.Count)
			return;
		Application.OpenURL(ShowList[iCurrentIndex].linkURL);
	}

	/// <summary>
	/// When the last image is dismissed the index moves past the end, which is why OnClickPromotion
	/// checks the bound.
	/// </summary>
	public void OnClickConfirm()
	{
		if (Toggle.value && iCurrentIndex < ShowList.Count)
			AddDontShowPromotionList(ShowList[iCurrentIndex].imageURL);
		iCurrentIndex++;
		if (iCurrentIndex >= ShowList.Count)
		{
			CloseWindow(true);
			return;
		}
		downloadTex.url = ShowList[iCurrentIndex].imageURL;
		Toggle.value = false;
	}
	/// <summary>
	/// Expiry is strictly over 24 hours. Stored at 10:00 and checked at 11:00 the next day, that is
	/// 25 hours, so the entry is expired.
	/// </summary>
	private bool IsTimeOver(System.TimeSpan ts)
	{
		 if (ts.TotalHours > 24)
		 	return true;
		 return false;
	}
	/// <summary>
	/// Rebuilds the index keeping only URLs whose timestamp key exists, parses and is under 24
	/// hours old. Expired or unparseable timestamp keys are deleted.
	/// </summary>
	void ClearDontShowPromotionList()
	{
		if (!PlayerPrefs.HasKey("DontShowPromotionList"))
			return;
		string strList = PlayerPrefs.GetString("DontShowPromotionList");
		string[] urls = strList.Split(',');
		List<string> DontShowPromotionList = new List<string>();
		for (int i=0; i < urls.Length; i++)
		{
			if (!PlayerPrefs.HasKey(urls[i]))
				continue;
			string value = PlayerPrefs.GetString(urls[i]);
			System.DateTime dt;
			if (System.DateTime.TryParse(value, out dt))
			{  
				System.TimeSpan ts = System.DateTime.Now.Subtract(dt);
				if (IsTimeOver(ts))
					PlayerPrefs.DeleteKey(urls[i]);
				else
					DontShowPromotionList.Add(urls[i]);
			}else
			{
				PlayerPrefs.DeleteKey(urls[i]);
			}
		}
		strList = string.Empty;
		// Each kept URL is written with a trailing comma.
		for (int i=0; i < DontShowPromotionList.Count; i++)
		{
			strList += DontShowPromotionList[i];
			strList += ",";
		}
		PlayerPrefs.SetString("DontShowPromotionList", strList);
			
	}
	/// <summary>
	/// True when a timestamp key exists for the URL and has not expired. A stored value that fails
	/// to parse also counts as hidden. An expired key is deleted and the image is shown again.
	/// </summary>
	bool IsDontShowPromotion(string strurl)
	{
		if(PlayerPrefs.HasKey(strurl))
		{
			string value = PlayerPrefs.GetString(strurl);
			System.DateTime dt;
			if (System.DateTime.TryParse(value, out dt))
			{  
				System.TimeSpan ts = System.DateTime.Now.Subtract(dt);
				if (IsTimeOver(ts))
				{
					PlayerPrefs.DeleteKey(strurl);
					return false;
				}
					
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Stamps the URL with the current local time, which restarts its 24-hour window, and adds it
	/// to the index if it isn't listed yet.
	/// </summary>
	void AddDontShowPromotionList(string strurl)
	{
		if(PlayerPrefs.HasKey(strurl))
			PlayerPrefs.DeleteKey(strurl);
		PlayerPrefs.SetString(strurl, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		if (PlayerPrefs.HasKey("DontShowPromotionList"))
		{
			string strList = PlayerPrefs.GetString("DontShowPromotionList");
			string[] urls = strList.Split(',');
			bool bFind = false;

			for (int i=0; i < urls.Length; i++)
			{
				if (urls[i].CompareTo(strurl) == 0)
				{
					bFind = true;
					break;
				}
			}
			// The match is an exact string comparison, so a URL already in the index isn't
			// appended twice.
			if (!bFind)
				strList = strList + "," + strurl;
			PlayerPrefs.SetString("DontShowPromotionList", strList);
		}else
		{
			PlayerPrefs.SetString("DontShowPromotionList", strurl);
		}
	}
}
