/*
 * Shows the hero obtained from a summon and lets the player either accept it or pay gems to summon
 * again. SetHero loads the model and name and stores the grade, which sets the resummon gem cost.
 * OpenMessageBox shows the window and remembers the SummonPageUI that opened it. Each choice is
 * confirmed in a PopupMessageBox and then sent as a WebProtocol_WeeklyDungeon request. A
 * successful resummon closes this window and hands control to ParentUI.SummonEffectStart.
 * Completion closes the window once the server answers. While bIsEffecting is set, close and both
 * choices are ignored.
 */
using UnityEngine;

public class PopupMessageBox_SummonResult : Singleton_PrefabUI<PopupMessageBox_SummonResult> {

    GameObject PnHero3dView = null;

    UILabel LbGetHeroName = null;
    UISprite SP_HeroGrade = null;

    GameObject TextureHero = null;
    /// <summary>
    /// Grade of the shown hero. The resummon cost is looked up from it in SetHero and
    /// OnClick_RetrySummon.
    /// </summary>
    int iHeroGrade = 0;

    UILabel LbResummonTip = null;
	
	bool bIsEffecting = false;
	
	SummonPageUI ParentUI = null;

	public override void Init ()
	{
		Transform trParent = transform.FindChild("Anchor_Center/ResultGet");
		PnHero3dView = trParent.FindChild("PN_Hero3DView").gameObject;
        TextureHero = PnHero3dView.transform.FindChild("RenderTexture").gameObject;
        LbResummonTip = trParent.FindChild("LB_GetMessage").GetComponent<UILabel>();
        LbGetHeroName = PnHero3dView.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
        SP_HeroGrade = PnHero3dView.transform.FindChild("SP_HeroGrade").GetComponent<UISprite>();
		
		// The hero view starts hidden and is shown by OpenMessageBox or EffectResult.
		PnHero3dView.gameObject.SetActive(false);
		
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}
	
	public void OpenMessageBox(SummonPageUI InParent, ResultDelegate result = null)
	{
		OpenWindow(result);
		ParentUI = InParent;
		
		PnHero3dView.SetActive(true);
		Singleton<SoundManager>.instance.Active(null,"Sound_Ui_combat_heroget");
		Singleton<UIEffectManager>.instance.PlayLight();
	}

	public void OnClose()
	{
        if (bIsEffecting) 
            return;
		
		CloseWindow(true);
	}
	
	void EffectResult(bool bResult)
	{
        // A false result is ignored. A true result shows the hero view, plays the reveal sound and
        // light, and clears bIsEffecting so the buttons respond again.
        if (!bResult)
            return;
        
        PnHero3dView.SetActive(true);
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
        Singleton<UIEffectManager>.instance.PlayLight();
        bIsEffecting = false;
	}
	
	public void SetHero(int InHeroResId, int InHeroGrade)
	{
		iHeroGrade = InHeroGrade;
        TextureHero.SetActive(true);
        Hero3DViewer.instance.SetModel(InHeroResId, 7009);
        ResCreature res = ResouceManager.instance.GetRes(InHeroResId);
        // The labels are filled only when the hero resource exists. The grade is stored and the
        // model set in either case.
        if (res != null)
        {
            LbGetHeroName.text = res.GetHeroName();
            SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(InHeroGrade);

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifySameHeroNotSummon"), ResouceManager.instance.GetResummonGemNeeds(iHeroGrade));
            LbResummonTip.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
		}
	}
	
	public void OnClick_RetrySummon()
	{
        if (bIsEffecting)
            return;

        // Gem is stored as text and parsed here. With fewer gems than the grade's resummon cost,
        // an error box is shown and no confirmation is asked.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < ResouceManager.instance.GetResummonGemNeeds(iHeroGrade))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowJewel2"));
            return;
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageReSummon"), ResouceManager.instance.GetResummonGemNeeds(iHeroGrade));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), MessageBox_ReSummon);
        Utility.Game.stringBuilder.Length = 0;
	}
	
	void MessageBox_ReSummon(bool bResult)
    {
        if (bResult)
        {
            WebProtocol_WeeklyDungeon ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
            if (ptc != null)
            {
                // ReSummon and SummoComplete share one protocol object, told apart by reqType.
                ptc.reqType = WebProtocol_WeeklyDungeon.ReqType.ReSummon;
                ptc.Request(AckReSummon, AckReSummon);
            }
        }
    }
	
	public void OnClick_SummonComplete()
	{
		if(bIsEffecting)
			return;
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonHeroDecision"), LbGetHeroName.text);
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(),MessageBox_SummonComplete);
		Utility.Game.stringBuilder.Length = 0;
	}
	
	void MessageBox_SummonComplete(bool bResult)
	{
		if(bResult)
		{
			WebProtocol_WeeklyDungeon ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
			if (ptc != null)
			{
				// bIsRequesting is reset before the request. This path is also entered from
				// AckReSummon after a refused resummon.
				ptc.bIsRequesting = false;
				ptc.reqType = WebProtocol_WeeklyDungeon.ReqType.SummoComplete;
				ptc.Request(AckSummonComplete, AckSummonComplete);
			}
		}
	}

    void AckReSummon(int iErrorCode)
    {
		// Runs for both success and failure of the resummon request.
		bIsEffecting = false;
		
		if(iErrorCode == 0)
		{
        	// On success the window closes without confirm and the parent page plays the summon
        	// again.
        	CloseWindow(false);
			ParentUI.SummonEffectStart();
		}
		else
		{
			WebProtocol_WeeklyDungeon ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
			if(ptc != null)
			{
				// A NoReSummon refusal accepts the hero as if the player had confirmed completion.
				// Other failures leave the window open.
				if(ptc.reason == WebProtocol_WeeklyDungeon.FailedReason.NoReSummon)
				{
					ptc.bIsRequesting = false;
					MessageBox_SummonComplete(true);
				}
			}
		}
		
    }
	
	void AckSummonComplete(int iErrorCode)
	{
		// Closes whatever the error code. OnClose itself returns early while bIsEffecting is set.
		OnClose();
	}
}
