/*
 * Switches a monthly-event menu button by comparing an EventBuff's start and end times with the
 * server time. Init finds the button's TweenScale and label under the given root and must run
 * before SetData or UpdateCool. Each UpdateCool call turns the tween on with the current-event
 * title while the event runs, and turns it off otherwise.
 */
using UnityEngine;

public class UIEventBuff 
{
	GlobalBuffController MainUI;
	EventBuff eBuff;

    public System.TimeSpan BuffCool;

	TweenScale BtMonthly;
	UILabel LbTitle;

	public void Init(GameObject MainCtrl)
	{
		Transform BtMonthlyBg = MainCtrl.transform.FindChild("Anchor_Left/MenuParent/MenuList/Bt_Monthly");
		// Both components are looked up under the Bt_Monthly child; a missing child or component
		// throws here.
		BtMonthly = BtMonthlyBg.FindChild("Background").GetComponent<TweenScale>();
		LbTitle = BtMonthlyBg.FindChild("Label").GetComponent<UILabel>();
		LbTitle.text = Localization.Get("MonthEventButton");
	}

	public void SetData(EventBuff InBuff)
	{
		eBuff = InBuff;
		
		ResGlobalBuff resData = ResouceManager.instance.GetResGlobalBuff(eBuff.BuffIndex);
		UpdateCool();
	}

    // 시간 체크
    public void UpdateCool()
    {
		if (eBuff == null)
		{ return; }
        // Before the event starts, the tween is disabled and the default title is set once.
        if (eBuff.StartTime > AccountInfo.instance.serverTime)
        {
			if (BtMonthly.enabled)
			{
				BtMonthly.enabled = false;
				LbTitle.text = Localization.Get("MonthEventButton");
			}
            return;
        }
        
		// BuffCool is the time left. When it reaches zero, the event from GetCurrentEventData for
		// the current server time replaces eBuff and the button resets until a later call finds
		// that event running.
		BuffCool = eBuff.EndTime.Subtract(AccountInfo.instance.serverTime);
        if (BuffCool <= System.TimeSpan.Zero)
		{
			eBuff = ResouceManager.instance.GetCurrentEventData(AccountInfo.instance.serverTime);
			BtMonthly.enabled = false;
			LbTitle.text = Localization.Get("MonthEventButton");
			return;
		}

		// The label is rewritten only when the tween switches on.
		if (BtMonthly.enabled == false)
		{
			BtMonthly.enabled = true;
			LbTitle.text = Localization.Get("CurrentEvent");
		}
	}
}
