/*
 * Queues notice texts and shows them one at a time, newest first. AddNotice only queues a notice.
 * OpenWindow pops and shows the last one, or does nothing if the queue is empty. Each confirm
 * shows the next queued notice until none remain, then closes. If "deny today" is ticked, confirm
 * stores the current notice's index in the first free PlayerPrefs slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


public class PopupUI_Notice : Singleton_PrefabUI<PopupUI_Notice>
{
	private struct SNotice
	{
		public int index;
		public string str;

		public SNotice(int InIndex, string InStr)
		{
			index = InIndex;
			str = InStr;
		}
	}

	List<SNotice> Notices = new List<SNotice>();

	/// <summary>
	/// Index of the notice on screen, stored in PlayerPrefs when it is denied.
	/// </summary>
	int CurrentNoticeIdx = 0;

	UIScrollView PnDrag;
	UILabel LbNoticeBody;
	UISprite SpTurnDenyToday;

	bool bDenyToday;

	StringBuilder sb = new StringBuilder();

	public override void Init()
	{
		UIAnchor[] AnchorList = gameObject.GetComponentsInChildren<UIAnchor>();

		GameObject UICamera = GameObject.FindGameObjectWithTag("UICamera");
		if (UICamera != null)
		{
			gameObject.transform.parent = UICamera.transform;

			NGUITools.SetLayer(gameObject, UICamera.layer);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;

			for(int i = 0; i < AnchorList.Length; i++)
			{
				AnchorList[i].uiCamera = UICamera.GetComponent<Camera>();
			}
		}

		PnDrag = transform.FindChild("Anchor_Center/PN_DailyBox/NoticeBodyLeft/PnDrag").GetComponent<UIScrollView>();
		LbNoticeBody = PnDrag.transform.FindChild("Lb_NoticeBody").GetComponent<UILabel>();

		SpTurnDenyToday = transform.FindChild("Anchor_Center/PN_DailyBox/Bt_TurnOff/Background").GetComponent<UISprite>();
	}

	public override void PressBackKey() {
		OnClickConfirm ();
	}

	public override void OpenWindow(ResultDelegate InResultDelegate = null)
	{
		if (Notices.Count > 0) {
			UIButton.DisableAll = false;
			um = InResultDelegate;
			
			// Notices works as a stack: the last one added is shown and removed.
			SetNotice(Notices[Notices.Count - 1]);
			Notices.RemoveAt(Notices.Count - 1);

			if(gameObject.activeSelf == false) {
				gameObject.SetActive(true);
			}
		}
	}

	public void AddNotice(int index, string str)
	{
		SNotice notice = new SNotice(index, str);
		Notices.Add(notice);
	}

	void SetNotice(SNotice notice) {
		CurrentNoticeIdx = notice.index;

		sb.Append(notice.str);
		// "<br />" tags in the notice text become newlines for the label.
		sb.Replace("<br />", "\n");
		LbNoticeBody.text = sb.ToString();
		sb.Length = 0;

		NGUITools.UpdateWidgetCollider(LbNoticeBody.gameObject);

		// The deny checkbox starts unticked for each notice.
		bDenyToday = false;
		SpTurnDenyToday.spriteName = "checkpanel";

		PnDrag.SetDragAmount(0f, 0f, false);
	}

	public void OnClickConfirm() {
		if(bDenyToday)
		{
			// Slots Notice00 through Notice09 are tried in order, and a slot counts as free when
			// it is missing or 0. For example, if Notice00 holds 5 and Notice01 is missing, the
			// index goes to Notice01. If all ten slots are nonzero, nothing is stored.
			for(int i = 0; i < 10; i++)
			{
				sb.AppendFormat("Notice{0:D2}", i);

				string key = sb.ToString();

				int value = PlayerPrefs.HasKey(key)?PlayerPrefs.GetInt(key) : 0;
				if(value == 0)
				{
					PlayerPrefs.SetInt(key, CurrentNoticeIdx);
					sb.Length = 0;
					
					break;
				}
				else sb.Length = 0;
			}
		}

		if (Notices.Count > 0) {
			SetNotice(Notices[Notices.Count - 1]);
			Notices.RemoveAt(Notices.Count - 1);
		} else {
			CloseWindow(true);
		}
	}

	public void OnClickDenyToday()
	{
		bDenyToday = !bDenyToday;
		if(bDenyToday)
		{
			SpTurnDenyToday.spriteName = "check";
		}
		else
		{
			SpTurnDenyToday.spriteName = "checkpanel";
		}
	}
}
