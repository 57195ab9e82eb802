using System;
using UnityEngine;
using Xunit;

// The NGUI replacement under the game's own screens: clicks arrive as OnClick messages, as the Player sends them.
public class NguiTests : IDisposable
{
	public NguiTests()
	{
		PlayerLoop.Reset();
		UIButton.DisableAll = false;
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		UIButton.DisableAll = false;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// Receives UIButton_Tab's tab changes.
	class TabListener : MonoBehaviour
	{
		public string changes = "";
		void OnTab(int tab, int oldTab) { changes += oldTab + ">" + tab + " "; }
	}

	[Fact]
	public void ClickedTabShowsItsOnSpriteAndTellsTheTarget()
	{
		GameObject root = new GameObject("Tabs");
		UIButton[] buttons = new UIButton[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject tab = Child(root, "Tab" + i);
			tab.AddComponent<UISprite>().spriteName = "TabOff";
			buttons[i] = tab.AddComponent<UIButton>();
		}
		TabListener listener = root.AddComponent<TabListener>();
		UIButton_Tab tabs = root.AddComponent<UIButton_Tab>();
		tabs.Buttons = buttons;
		tabs.EventTarget = listener;
		tabs.EventFuncName = "OnTab";
		PlayerLoop.Step(0.02f);                              // Start: Init and the first tab shown as pressed

		buttons[2].gameObject.SendMessage("OnClick");

		Assert.Equal("TabOff", buttons[0].GetComponent<UISprite>().spriteName);
		Assert.Equal("TabOn", buttons[2].GetComponent<UISprite>().spriteName);
		Assert.Equal("0>0 0>2 ", listener.changes);
		Assert.Null(UIButton.current);

		buttons[1].isEnabled = false;                        // a disabled tab ignores the click
		buttons[1].gameObject.SendMessage("OnClick");
		Assert.Equal("TabOff", buttons[1].GetComponent<UISprite>().spriteName);
		Assert.Equal("0>0 0>2 ", listener.changes);
	}

	[Fact]
	public void FoldMenuSlidesOpenOverTheTweenAndBackOnTheNextClick()
	{
		GameObject menu = new GameObject("FoldMenu");
		TweenPosition tween = menu.AddComponent<TweenPosition>();
		GameObject list = Child(menu, "MenuList");
		Child(Child(list, "Bt_Achive"), "SpNew");
		list.transform.GetChild(0).gameObject.AddComponent<BoxCollider2D>();
		Child(Child(menu, "BtMenu"), "BackgroundArrow");
		menu.AddComponent<UIButton_FoldMenu>();              // Awake: folded, at x -225
		PlayerLoop.Step(0.1f);

		menu.SendMessage("OnClick");
		PlayerLoop.Step(0.5f);
		Assert.Equal(-112.5f, menu.transform.localPosition.x, 2);    // half of the one-second tween
		Assert.True(tween.enabled);
		PlayerLoop.Step(0.6f);
		Assert.Equal(0f, menu.transform.localPosition.x, 2);
		Assert.False(tween.enabled);                         // a Once tween stops at its end

		menu.SendMessage("OnClick");
		PlayerLoop.Step(1.1f);
		Assert.Equal(-225f, menu.transform.localPosition.x, 2);
	}

	static UIButtonMessage Button(Transform parent, string path, GameObject target, string functionName)
	{
		UIButtonMessage message = parent.FindChild(path).gameObject.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = functionName;
		return message;
	}

	[Fact]
	public void NoticeShowsFromItsTopAndItsButtonsReachThePopup()
	{
		PopupUI_Notice notice = PopupUI_Notice.instance;
		Transform box = notice.transform.FindChild("Anchor_Center/PN_DailyBox");
		Transform drag = box.FindChild("NoticeBodyLeft/PnDrag");
		UILabel body = drag.FindChild("Lb_NoticeBody").GetComponent<UILabel>();
		body.overflowMethod = UILabel.Overflow.ResizeHeight;          // as the prefab sets it: the label grows with the notice
		body.width = 280;
		UIButtonMessage deny = Button(box, "Bt_TurnOff", notice.gameObject, "OnClickDenyToday");
		UIButtonMessage confirm = Button(box, "Bt_Confirm", notice.gameObject, "OnClickConfirm");
		notice.AddNotice(2, "second");
		notice.AddNotice(1, string.Join("<br />", new string[20]).Replace("<br />", "line<br />") + "end");
		notice.OpenWindow();

		Assert.Equal(20, body.text.Split('\n').Length);
		Assert.Equal(320, body.height);
		UIPanel panel = drag.GetComponent<UIPanel>();
		Vector4 clip = panel.finalClipRegion;                         // 300 x 200 around the panel's centre
		Assert.Equal(160f, clip.y + clip.w / 2f, 2);                  // its top edge at the notice's first line
		Assert.Equal(-60f, drag.localPosition.y, 2);                  // the notice moved down to show it
		Assert.Equal(-140f, clip.x - clip.z / 2f, 2);                 // and its left edge at the notice's left

		deny.gameObject.SendMessage("OnClick");
		Assert.Equal("check", box.FindChild("Bt_TurnOff/Background").GetComponent<UISprite>().spriteName);
		deny.gameObject.SendMessage("OnClick");
		Assert.Equal("checkpanel", box.FindChild("Bt_TurnOff/Background").GetComponent<UISprite>().spriteName);

		confirm.gameObject.SendMessage("OnClick");
		Assert.Equal("second", body.text);
		confirm.gameObject.SendMessage("OnClick");
		Assert.False(notice.gameObject.activeSelf);
	}
}
