/*
 * Manages one global buff icon owned by a GlobalBuffController. SetData takes in a buff only while
 * the slot is inactive. A buff with consumeType 1 is count-based and shows its count; any other
 * nonzero type is time-based and parses its expire string. UpdateCool recomputes the remaining
 * time against server time, shows the icon, and returns true only while a time-based buff is still
 * running; once the buff expires, EndCoolTime clears it. A click opens the megaphone input for
 * megaphone buffs and the controller's tooltip for any other buff.
 */
using UnityEngine;
using System;

public class UIGlobalBuff : MonoBehaviour
{
	private GlobalBuffController MainUI;
	private GlobalBuff gBuff;
	public bool bActive;
	public ResGlobalBuff BuffRes;
	public TimeSpan BuffCool;
	private DateTime CompleteDate;
	private bool bWrongdate;
	private UILabel LbCount;
	private UISprite Background;

	public void InitUI(GlobalBuffController InMainUI)
	{
		this.MainUI = InMainUI;
		this.Background = base.transform.FindChild("Background").GetComponent<UISprite>();
		Transform transform = base.transform.FindChild("LbCount");
		if (transform != null)
		{
			this.LbCount = transform.GetComponent<UILabel>();
		}
		// The icon starts hidden; UpdateCool is what shows it.
		base.gameObject.SetActive(false);
	}

	public void SetData(GlobalBuff InBuff)
	{
		if (InBuff == null)
		{
			return;
		}
		// A consumeType of 0 counts as an empty buff. While bActive is set, new data is ignored
		// until EndCoolTime clears the slot.
		if (InBuff.consumeType == 0 || this.bActive)
		{
			return;
		}
		this.gBuff = InBuff;
		this.bActive = true;
		// bWrongdate starts true and is cleared only when a time-based expire string parses.
		// Count-based buffs therefore keep it true, so UpdateCool never reports a running cooldown
		// for them.
		this.bWrongdate = true;
		if (this.gBuff.consumeType == 1)
		{
			if (this.LbCount != null)
			{
				this.LbCount.text = this.gBuff.count.ToString();
			}
		}
		else if (DateTime.TryParse(this.gBuff.expire, out this.CompleteDate))
		{
			this.bWrongdate = false;
			this.BuffCool = this.CompleteDate.Subtract(AccountInfo.instance.serverTime);
		}
		// BuffIndex is stored as a string and parsed as an integer resource index.
		this.BuffRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(this.gBuff.BuffIndex));
		if (this.BuffRes != null)
		{
			this.Background.spriteName = this.BuffRes.BuffImage;
		}
	}

	public bool UpdateCool()
	{
		if (!this.bActive)
		{
			return false;
		}
		// For a count-based buff, the first update shows the icon; every update after that returns
		// false at the bWrongdate check.
		if (this.gBuff.consumeType == 1 && !base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
			return false;
		}
		if (this.bWrongdate)
		{
			return false;
		}
		// Example: an expire time 90 seconds after serverTime gives 00:01:30 and returns true.
		// Once serverTime passes the expire time, the difference becomes zero or negative and the
		// buff ends.
		this.BuffCool = this.CompleteDate.Subtract(AccountInfo.instance.serverTime);
		if (this.BuffCool <= TimeSpan.Zero)
		{
			this.EndCoolTime();
			return false;
		}
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		return true;
	}

	public void EndCoolTime()
	{
		if (this.gBuff != null)
		{
			// Slots BUFF1, BUFF2 and BUFF3 clear custom parameters 5, 6 and 7 respectively; other
			// slots leave the parameters unchanged.
			ENUM_BUFF_SLOT_TYPE slot = (ENUM_BUFF_SLOT_TYPE)this.gBuff.slot;
			if (slot != ENUM_BUFF_SLOT_TYPE.BST_BUFF1)
			{
				if (slot != ENUM_BUFF_SLOT_TYPE.BST_BUFF2)
				{
					if (slot == ENUM_BUFF_SLOT_TYPE.BST_BUFF3)
					{
						AdFrescaHandler.instance.SetCustomParameter(7, false);
					}
				}
				else
				{
					AdFrescaHandler.instance.SetCustomParameter(6, false);
				}
			}
			else
			{
				AdFrescaHandler.instance.SetCustomParameter(5, false);
			}
			// Resets the buff record fields. consumeType 0 makes a later SetData with this same
			// record return early.
			this.gBuff.BuffIndex = "0";
			this.gBuff.consumeType = 0;
			this.gBuff.count = 0;
			this.gBuff.expire = "0001-01-01 12:00:00";
		}
		this.bActive = false;
		base.gameObject.SetActive(false);
	}

	public void OnClick()
	{
		if (this.BuffRes != null && this.BuffRes.BuffType == ResGlobalBuff.EBuffType.Megaphone)
		{
			// A megaphone with no count left does nothing. Otherwise it needs a connected chat
			// client and a channel number above 0.
			if (this.gBuff.count > 0)
			{
				if (!GameClient.instance.IsConnect() || GameClient.instance.NowEnterChannel <= 0)
				{
					PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ChatError"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				}
				else
				{
					PopupUI_InputBox.instance.OpenWindow(new ResultDelegate(this.OnConfirmMegaphone), 50, PopupUI_InputBox.EInputType.None, Localization.Get("GlobalBuffMegaphone"), Localization.Get("GlobalBuffMegaphoneDesc"));
				}
			}
		}
		else
		{
			this.MainUI.ShowTooltip(this);
		}
	}

	private void OnConfirmMegaphone(bool bResult)
	{
		if (bResult)
		{
			WebClientController.instance.RequestProtocol(typeof(WebProtocol_UseMegaphone), new OnAckDelegate(this.AckUseMegaphone), new OnAckDelegate(this.AckUseMegaphone));
		}
	}

	private void AckUseMegaphone(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			// The count is decremented, and the text from the input box is sent, only after the
			// server returns error code 0.
			this.gBuff.count--;
			if (this.LbCount != null)
			{
				this.LbCount.text = this.gBuff.count.ToString();
			}
			PopupUI_Chat.instance.SendMegaPhone(PopupUI_InputBox.instance.InputString);
		}
	}
}
