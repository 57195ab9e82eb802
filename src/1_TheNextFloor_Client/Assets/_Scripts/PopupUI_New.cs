/*
 * Builds and runs a tutorial popup that walks the player through one feature unlocked by story
 * progress, as a queue of TutorialStep objects. The static checks CheckTutorial and CheckOpen
 * compare the account's tutorialStep, TutorialStep2 and StoryModeCurrentMap against the
 * CheckMapIndexs table to decide whether a tutorial is due. Init finds the panel widgets, hands
 * them to TutorialStep's static fields and starts the Tick coroutine. It then fills the queue with
 * an optional NPC intro plus the steps from one Make* builder. Each OnClick_Confirm or OnClickMove
 * advances the queue through ProcessStep, and the popup destroys itself when the queue runs out.
 * The static flag bStartingNow outlives instances and decides whether intro steps are built again.
 */
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// NPC 메시지, Guide 메시지를 출력하는 팝업
/// </summary>
public class PopupUI_Tutorial2 : Singleton_PrefabUI<PopupUI_Tutorial2>
{
    /// <summary>
    /// Set to true by MakeTutorial and by MoveHeroDeckMng, MoveItemMng and MoveMultiMode, and back
    /// to false when ProcessStep takes the last queued step. While it is true, Init skips the NPC
    /// intro and the multi-mode and TakeItem builders skip their opening steps, so a popup built in
    /// the middle of a tutorial starts at the feature's own steps.
    /// </summary>
    public static bool bStartingNow = false;
    /// <summary>
    /// Raised only by AckMoveTakeItem, just before it asks the game controller to return to the
    /// lobby; nothing in this class reads or clears it.
    /// </summary>
    public static bool bWaitOpenMessageBox = false;
    /// <summary>
    /// Steps waiting to be shown. Init and the builders it calls fill it once, and each ProcessStep
    /// call takes at most one step from it.
    /// </summary>
    private Queue<TutorialStep> TutorialSteps = new Queue<TutorialStep>();

    /// <summary>
    /// Step now on screen. It stays current while it still has NPC messages, so one step can last
    /// for several confirms.
    /// </summary>
    private TutorialStep CurrentTutorial = null;

    GameObject Guide_Anchor = null;
    GameObject Tooltip_Anchor = null;

    GameObject EmptyBlock = null;
    GameObject ConfirmBlock = null;

    Transform TrPanel = null;

    /// <summary>
    /// Story map the player must reach for each tutorial, indexed by step minus HeroEvolution plus
    /// one. Entry 0 is -1 and stands for the step before HeroEvolution; CheckMapIndex requires
    /// mapIndex &gt; 0, so that entry never passes. The last two entries are equal.
    /// </summary>
    static int[] CheckMapIndexs = { -1, 13, 16, 19, 22, 25, 28, 31, 34, 40, 43, 64, 85, 85 };
    /// <summary>
    /// Returns the map index still to be reached before the given step opens, or 0 when the step
    /// falls outside the table or the map is already reached. Example: HeroEvolution gives iTemp 1
    /// and a required map of 13; with StoryModeCurrentMap 10 the result is 13, and with 13 or more
    /// it is 0. For the step before HeroEvolution, iTemp is 0 and the -1 entry can never be above
    /// the current map, so the result is 0.
    /// </summary>
    public static int CheckOpen(PopupUI_Tutorial.eTutorialStep step)
    {
        int iTemp = (int)step - (int)PopupUI_Tutorial.eTutorialStep.HeroEvolution + 1;
        if (CheckMapIndexs.Length <= iTemp || iTemp < 0)
        {
            return 0;
        }

        if (Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap < CheckMapIndexs[iTemp])
        {
            return CheckMapIndexs[iTemp];
        }

        return 0;
    }

    /// <summary>
    /// Decides whether this popup should start now. It returns false until the account has finished
    /// the step just before HeroEvolution, and also while PopupUI_Tutorial reports its own tutorial
    /// as running. Up to Antique it tests the next step of the main sequence. After that it tests
    /// the extra step picked from ContentVersion and TutorialStep2, and returns false if no extra
    /// step applies.
    /// </summary>
    public static bool CheckTutorial()
    {
        if ((int)Singleton<AccountInfo>.instance.Account.tutorialStep < (int)PopupUI_Tutorial.eTutorialStep.HeroEvolution - 1 || PopupUI_Tutorial.IsTutorial()) return false;

        // MAX marks "no extra step chosen"; the check near the end only uses NewStep when it is
        // below MAX.
        PopupUI_Tutorial.eTutorialStep NewStep = PopupUI_Tutorial.eTutorialStep.MAX;

        // The thresholds 1.19999 and 1.09999 let versions 1.2 and 1.1 and above pass even with
        // float rounding. At 1.2 or above, TutorialStep2 of 0 selects Weekly and 1 selects
        // HeroTranscend. At 1.1 up to 1.2, only Weekly is offered. Below 1.1, NewStep stays MAX.
        if (Launch.LaunchConfig.ContentVersion > 1.19999f)
        {
            if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 1)
            {
                NewStep = PopupUI_Tutorial.eTutorialStep.Weekly;
            }                        
            else if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 2)
            {
                NewStep = PopupUI_Tutorial.eTutorialStep.HeroTranscend;
            }            
        }
        else if (Launch.LaunchConfig.ContentVersion > 1.09999f)
        {
            if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 1)
            {
                NewStep = PopupUI_Tutorial.eTutorialStep.Weekly;
            }
        }

        // && binds tighter than ||, so there are two separate cases: content below 1.1 whose next
        // step would be Champions, or content below 1.2 whose next step would be Antique. In
        // either case the server is asked to update the tutorial step, with null callbacks, and
        // nothing is shown this time.
        if (Launch.LaunchConfig.ContentVersion <= 1.09999f && ((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1) == (int)PopupUI_Tutorial.eTutorialStep.Champions ||
            Launch.LaunchConfig.ContentVersion <= 1.19999f && ((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1) == (int)PopupUI_Tutorial.eTutorialStep.Antique)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), null, null);
            return false;
        }

        // tutorialStep holds the last finished step, and CheckMapIndex adds one to its index to
        // look up the following step. NewStep is passed through the same function, so its lookup
        // also uses its own index plus one.
        if (Singleton<AccountInfo>.instance.Account.tutorialStep < PopupUI_Tutorial.eTutorialStep.Antique)
        {
            return CheckMapIndex(Singleton<AccountInfo>.instance.Account.tutorialStep);
        }
        else
        {
            if (NewStep < PopupUI_Tutorial.eTutorialStep.MAX)
            {
                return CheckMapIndex(NewStep);
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the step value that Init and OnClickMove store in tutorialStep for a while, so that
    /// their switches on value + 1 reach content tied to ContentVersion. At 1.2 and above it
    /// applies once the next main step is past Antique; at 1.1 and above, once it is past
    /// Champions. TutorialStep2 must also be below the needed count.
    /// </summary>
    PopupUI_Tutorial.eTutorialStep ChangeStepForNewContents()
    {
        if (Launch.LaunchConfig.ContentVersion > 1.19999f && ((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1) > (int)PopupUI_Tutorial.eTutorialStep.Antique)
        {
            if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 1)
            {
                return PopupUI_Tutorial.eTutorialStep.Weekly;
            }
            else if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 2)
            {
                return PopupUI_Tutorial.eTutorialStep.HeroTranscend;
            }            
        }
        else if (Launch.LaunchConfig.ContentVersion > 1.09999f && ((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1) > (int)PopupUI_Tutorial.eTutorialStep.Champions)
        {
            if (Singleton<AccountInfo>.instance.Account.TutorialStep2 < 1)
            {
                return PopupUI_Tutorial.eTutorialStep.Weekly;
            }
        }

        // When no content rule applies, the stored step comes back unchanged, so the swap in the
        // callers has no effect.
        return Singleton<AccountInfo>.instance.Account.tutorialStep;
    }

    /// <summary>
    /// Works like CheckOpen but returns whether the map requirement is met. It adds one more to the
    /// index because callers pass the last completed step. Example: a tutorialStep equal to
    /// HeroEvolution - 1 gives iTemp 1 and map 13, so the result is true once StoryModeCurrentMap
    /// is 13 or more. Out-of-range indexes and the -1 entry give false.
    /// </summary>
    private static bool CheckMapIndex(PopupUI_Tutorial.eTutorialStep checkStap)
    {
        int iTemp = ((int)checkStap - (int)PopupUI_Tutorial.eTutorialStep.HeroEvolution + 1) + 1;

        if (CheckMapIndexs.Length <= iTemp || iTemp < 0)
        {
            return false;
        }

        int mapIndex = CheckMapIndexs[iTemp];

        if (mapIndex > 0 &&
            Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap >= mapIndex)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves the tutorial forward by one confirm. base.OpenWindow runs on every call, even when the
    /// queue is already empty and nothing else happens.
    /// </summary>
    public void ProcessStep()
    {
        base.OpenWindow();

        if(CurrentTutorial != null)
        {
            // A step with NPC messages left is activated again instead of being replaced. The
            // queue only moves on once that step's NpcMessages list is empty.
            if(CurrentTutorial.NpcMessages.Count > 0)
            {
                CurrentTutorial.Active();
                return;
            }
            else
            {
                // A finished step is deactivated before the next one is taken, so two steps'
                // objects are never active at the same time from this method.
                CurrentTutorial.DeActive();
                CurrentTutorial = null;
            }
        }        

        if (TutorialSteps.Count > 0)
        {            
            // Dequeue comes before activation, so TutorialSteps.Count is the number of steps still
            // waiting after the current one.
            CurrentTutorial = TutorialSteps.Dequeue();
            CurrentTutorial.Active();

            // When the dequeued step was the last one, it is deactivated in the same call and the
            // popup object is destroyed, so the final queued step never stays on screen. The
            // builders' lists end with EmptyBlock steps.
            if (TutorialSteps.Count <= 0)
            {
                bStartingNow = false;
                CurrentTutorial.DeActive();

                NGUITools.Destroy(this.gameObject);
            }
        }        
    }

    /// <summary>
    /// Gives the localized title of the tutorial whose step is tutorialStep + 1. Deck and item
    /// features join a section key and an action key with a space. Steps without a case give an
    /// empty string. Init sets tutorialStep for a while before calling this, so the title follows
    /// ChangeStepForNewContents.
    /// </summary>
    string GetTutorialName()
    {
        switch ((PopupUI_Tutorial.eTutorialStep)((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1))
        {
            case PopupUI_Tutorial.eTutorialStep.HeroEvolution:
                return Localization.Get("UITopInfoDeckTitle") + " " + Localization.Get("UITopInfoHeroCombine");

            case PopupUI_Tutorial.eTutorialStep.ItemEvolution:
                return Localization.Get("UITopInfoItemTitle") + " " + Localization.Get("UITopInfoHeroCombine");

            case PopupUI_Tutorial.eTutorialStep.HeroDivide:
                return Localization.Get("UITopInfoDeckTitle") + " " + Localization.Get("UITopInfoDivideTitle");

            case PopupUI_Tutorial.eTutorialStep.InfiniteTower:
                return Localization.Get("UIInfiniteTower");

            case PopupUI_Tutorial.eTutorialStep.HeroChangeExp:
                return Localization.Get("UITopInfoDeckTitle") + " " + Localization.Get("UIHeroChangeExp");

            case PopupUI_Tutorial.eTutorialStep.BattleHero:
                return Localization.Get("UITopInfoHeroBattle");

            case PopupUI_Tutorial.eTutorialStep.Weekly:
                return Localization.Get("UITopInfoWeeklyDungeon");

            case PopupUI_Tutorial.eTutorialStep.Champions:
                return Localization.Get("UITopInfoHeroArena");

            case PopupUI_Tutorial.eTutorialStep.ItemSmelt:
                return Localization.Get("TutorialDivideTitle");

            case PopupUI_Tutorial.eTutorialStep.HeroTranscend:
                return Localization.Get("UITopInfoDeckTitle") + " " + Localization.Get("UITopInfoHeroTranscend");

            case PopupUI_Tutorial.eTutorialStep.Antique:
                return Localization.Get("UIAntiqueTitle");

            case PopupUI_Tutorial.eTutorialStep.TakeItem:
                // The TakeItem title is an item name. The item index comes from
                // ResouceManager.TutorialData at position TakeItem - 1 when the table is long
                // enough, and otherwise from the default. If no item resource is found, the title
                // is empty.
                int index = 24203;
                int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.TakeItem - 1;

                if(ResouceManager.instance.TutorialData.Length > tutoIndex)
                {
                    index = ResouceManager.instance.TutorialData[tutoIndex];
                }

                 ItemRes item = ResouceManager.instance.GetResItem(index);
                 return item != null ? item.ItemName : string.Empty;                                
        }

        return string.Empty;
    }

    /// <summary>
    /// Wires the popup to its prefab and builds the step queue. Nothing is shown here; the first
    /// step appears on the first ProcessStep call.
    /// </summary>
    public override void Init()
    {        
        // These child paths must exist in the prefab. If one is missing, FindChild returns null
        // and the following .gameObject or GetComponent call throws.
        TrPanel = this.transform.FindChild("Panel");
        Guide_Anchor = TrPanel.FindChild("GuideBlock").gameObject;        
        EmptyBlock = TrPanel.FindChild("Blocker_EmptyBlock").gameObject;
        ConfirmBlock = TrPanel.FindChild("ConfirmBlock").gameObject;
        Tooltip_Anchor = TrPanel.FindChild("TooltipBlock").gameObject;

        // These are static fields of TutorialStep, so every step built below, and any other
        // TutorialStep instance, draws its guide, NPC name, icons and tooltip through the widgets
        // found in this popup.
        TutorialStep.Tooltip_Background = null;
        TutorialStep.Tooltip_Text = Tooltip_Anchor.transform.FindChild("Anchor_Top/Panel/Tooltip/Label").GetComponent<UILabel>();
        TutorialStep.Label_Guide = Guide_Anchor.transform.FindChild("Anchor_Bottom/Panel_Guide/Label_GuideText").GetComponent<UILabel>();
        TutorialStep.SpLeftIcon = Guide_Anchor.transform.FindChild("Anchor_Bottom/Panel_Guide/IconLeft").GetComponent<UISprite>();
        TutorialStep.SpRightIcon = Guide_Anchor.transform.FindChild("Anchor_Bottom/Panel_Guide/IconRight").GetComponent<UISprite>();
        TutorialStep.LbNPCName = Guide_Anchor.transform.FindChild("Anchor_Bottom/Panel_Guide/Label_GuideName").GetComponent<UILabel>();
        TutorialStep.BtMove = Guide_Anchor.transform.FindChild("Anchor_Bottom/Panel_Guide/BtMove").gameObject;
        TutorialStep.GuideConfirm = Guide_Anchor.transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;

        // Tick runs every frame for as long as this object exists and forwards to the current
        // step.
        StartCoroutine(Tick());

        // tutorialStep is swapped for the value from ChangeStepForNewContents only while
        // GetTutorialName and MakeTutorial run, and restored afterwards, so the account data keeps
        // its real step.
        PopupUI_Tutorial.eTutorialStep oldStep = Singleton<AccountInfo>.instance.Account.tutorialStep;
        Singleton<AccountInfo>.instance.Account.tutorialStep = ChangeStepForNewContents();

        // The NPC intro is queued only when no tutorial is already running and the next step is
        // not TakeItem. TakeItem builds its own intro in MakeTakeItem.
        if (bStartingNow == false && ((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1) != (int)PopupUI_Tutorial.eTutorialStep.TakeItem)
        {
            StringBuilder build = new StringBuilder();
            // Turns the current map into a chapter-stage label with three stages per chapter,
            // counted from the map two before. Example: StoryModeCurrentMap 13 gives before 11, so
            // 11 / 3 + 1 = 4 and 11 % 3 + 1 = 3, shown as "4-3". Map 2 gives "1-1".
            int before = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap - 2;

            build.Append(Localization.Get("UITopInfoStoryTitle"));
            build.AppendFormat(" {0}-{1}", (before / 3) + 1, (before % 3) + 1);

            string Msg01UIIntellingContent = build.ToString();
            string Msg02tutorialTitleName = GetTutorialName();

            build.Length = 0;

            // The intro step is built with two MakeNpcMessage calls. The first gets the stage
            // label and the tutorial title, the second only the title. An EmptyBlock step follows
            // it, ahead of the feature steps.
            TutorialStep tData = new TutorialStep(1);
            tData.ActiveGameObject.Add(Guide_Anchor);
            tData.MakeNpcMessage(99999, true, "Tutorial2Message1", false, Msg01UIIntellingContent, Msg02tutorialTitleName);

            tData.MakeNpcMessage(99999, true, "Tutorial2Message1_2", true, Msg02tutorialTitleName, string.Empty);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
            tData = new TutorialStep(1);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        // MakeTutorial appends the feature steps after any intro and sets bStartingNow. It must
        // run before tutorialStep is restored, because it switches on the swapped value.
        MakeTutorial();
        Singleton<AccountInfo>.instance.Account.tutorialStep = oldStep;
    }

    /// <summary>
    /// An empty override, so a back-key press has no effect while this popup is up.
    /// </summary>
    public override void PressBackKey()
    {
    }

    /// <summary>
    /// Sends tutorialStep + 1 to the builder for that feature. A value without a case adds no
    /// steps, but bStartingNow is still set.
    /// </summary>
    public void MakeTutorial()
    {
        switch ((PopupUI_Tutorial.eTutorialStep)((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1))
        {
            case PopupUI_Tutorial.eTutorialStep.HeroEvolution:
                MakeHeroEvolution();
                break;
            case PopupUI_Tutorial.eTutorialStep.ItemEvolution:
                MakeItemEvolution();
                break;

            case PopupUI_Tutorial.eTutorialStep.HeroDivide:
                MakeHeroDivide();
                break;

            case PopupUI_Tutorial.eTutorialStep.InfiniteTower:
                MakeInfiniteTower();
                break;

            case PopupUI_Tutorial.eTutorialStep.HeroChangeExp:
                MakeHeroChangeExp();
                break;

            case PopupUI_Tutorial.eTutorialStep.BattleHero:
                MakeBattleHero();
                break;

            case PopupUI_Tutorial.eTutorialStep.TakeItem:
                MakeTakeItem();
                break;
            case PopupUI_Tutorial.eTutorialStep.Weekly:
                MakeWeekly();
                break;
            case PopupUI_Tutorial.eTutorialStep.Champions:
                MakeChampions();
                break;

            #region new contents
            case PopupUI_Tutorial.eTutorialStep.ItemSmelt:
                MakeItemSmelt();
                break;
            case PopupUI_Tutorial.eTutorialStep.HeroTranscend:
                MakeHeroTranscend();
                break;
            case PopupUI_Tutorial.eTutorialStep.Antique:
                MakeAntique();
                break;
            #endregion
        }

        bStartingNow = true;
    }

    /// <summary>
    /// Builds the experience-change walkthrough. It starts with an explanatory tooltip over
    /// ConfirmBlock, then moves between blockers over the controls to press and EmptyBlock steps,
    /// with tooltip keys Tutorial_ExpChange to Tutorial_ExpChange5. The HeroCardClick and
    /// HeroEvolutionStart blockers are shared with the evolution flow. Every step gets the
    /// HeroChangeExp index, and NeedStopTime is cleared on each one.
    /// </summary>
    private void MakeHeroChangeExp()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.HeroChangeExp;

        TutorialStep tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.ActiveGameObject.Add(ConfirmBlock);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ExpChange";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ExpChange").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ExpChange2";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroCardClick").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionStart").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ExpChange3";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ExpChangeOk").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.ActiveGameObject.Add(ConfirmBlock);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ExpChange4";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        // This step sets LocalizeText_Tooltip but does not add Tooltip_Anchor to its objects,
        // unlike the other tooltip steps in this builder.
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ExpChangeConfirm").gameObject);
        tData.LocalizeText_Tooltip = "Tutorial_ExpChange5";
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        // One TutorialStep instance is enqueued twice, and EmptyBlock is added to its list once
        // per pass. Two confirms in a row therefore go through the same object, which then holds
        // EmptyBlock twice.
        for (int i = 0; i < 2; ++i)
        {
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }     
    }

    /// <summary>
    /// Builds the hero evolution walkthrough. It goes through opening the feature, picking a card,
    /// starting, confirming, then selecting and confirming again, with EmptyBlock steps between the
    /// stages. Tooltip keys run from Tutorial_HeroCombine to Tutorial_HeroCombine3.
    /// </summary>
    private void MakeHeroEvolution()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.HeroEvolution;

        TutorialStep tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolution").gameObject);        
        tData.ActiveGameObject.Add(Tooltip_Anchor);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroCombine";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroCardClick").gameObject);        
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionStart").gameObject);                
        tData.ActiveGameObject.Add(Tooltip_Anchor);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroCombine2";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionOk").gameObject);        
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        // Same two-pass pattern as the other builders: one step object is enqueued twice with
        // EmptyBlock added on each pass.
        for (int i = 0; i < 2; ++i)
        {
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionSelect").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroCombine3";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionSelectOk").gameObject);        
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        for (int i = 0; i < 2; ++i)
        {
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }
    }

    /// <summary>
    /// Builds the hero divide walkthrough. It reuses the Blocker_HeroEvolutionOk confirm from the
    /// evolution flow. Only the first step sets tooltip text; the second and fourth show
    /// Tooltip_Anchor without setting LocalizeText_Tooltip.
    /// </summary>
    private void MakeHeroDivide()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.HeroDivide;

        TutorialStep tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_DivideHero").gameObject);                
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroDivide";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionOk").gameObject);                
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_DivideHeroConfirm").gameObject);                
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        for (int i = 0; i < 2; ++i)
        {
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }
    }

    /// <summary>
    /// Builds the hero transcend walkthrough. It opens the feature, picks a card, starts the
    /// transcend and confirms with the shared evolution OK blocker. After two separate EmptyBlock
    /// steps it closes the hero window and ends with one EmptyBlock step.
    /// </summary>
    private void MakeHeroTranscend()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.HeroTranscend;

        TutorialStep tData = new TutorialStep(tutoIndex);                    
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_TranscendHero").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroTranscend";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroCardClick").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_TranscendHeroStart").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroTranscend2";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_HeroEvolutionOk").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_CloseHeroWindow").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroTranscend3";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Empty builder. MakeTutorial never calls it, so a step value alone never leads here.
    /// </summary>
    private void MakeHeroResurrect()
    {
    }

    /// <summary>
    /// Builds the item evolution walkthrough: open, start, then confirm, each with a tooltip from
    /// Tutorial_ItemEvol to Tutorial_ItemEvol3. An EmptyBlock step sits between stages, and a
    /// doubled EmptyBlock step ends the list.
    /// </summary>
    private void MakeItemEvolution()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.ItemEvolution;

        TutorialStep tData = new TutorialStep(tutoIndex);

        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemEvolution").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemEvol";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemEvolutionStart").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemEvol2";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemEvolutionOk").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemEvol3";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        for (int i = 0; i < 2; ++i)
        {
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }
    }

    /// <summary>
    /// TakeItem has no feature steps here. It only queues its NPC intro, with message keys
    /// different from Init's, and only when no tutorial is running. With bStartingNow set, it adds
    /// nothing. Its index is the literal 6, not a value taken from the enum.
    /// </summary>
    private void MakeTakeItem()
    {
        int tutoIndex = 6;

        if(bStartingNow == false)
        {
            StringBuilder build = new StringBuilder();
            int before = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap - 2;

            build.Append(Localization.Get("UITopInfoStoryTitle"));
            build.AppendFormat(" {0}-{1}", (before / 3) + 1, (before % 3) + 1);

            string Msg01UIIntellingContent = build.ToString();
            string Msg02tutorialTitleName = GetTutorialName();

            build.Length = 0;

            TutorialStep tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(Guide_Anchor);
            tData.MakeNpcMessage(99999, true, "Tutorial_TakeItem", false, Msg01UIIntellingContent, Msg02tutorialTitleName);
            tData.MakeNpcMessage(99999, true, "Tutorial_TakeItem2", true, Msg02tutorialTitleName, string.Empty);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }
    }

    /// <summary>
    /// Builds the item smelt walkthrough in two passes. The first pass goes through the divide
    /// screen and returns to the lobby. The second goes through the smelt screen, reusing
    /// Blocker_ItemDivideStart and Blocker_ExpChangeOk, confirms the smelt and returns to the lobby
    /// again. Tooltip keys run from Tutorial_ItemDivide to Tutorial_ItemDivide5.
    /// </summary>
    private void MakeItemSmelt()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.ItemSmelt;

        TutorialStep tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemDivide").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemDivide";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemDivideStart").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemDivide2";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ExpChangeOk").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemDivideConfirm").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemDivide3";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ReturnLobby").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemSmelt").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemDivide4";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemDivideStart").gameObject);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ItemDivide5";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ExpChangeOk").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ItemSmeltConfirm").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_ReturnLobby").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// The multi-mode builders (BattleHero, InfiniteTower, Weekly, Champions, Antique) share one
    /// layout. Unless a tutorial is already running, they first add a Blocker_MultiMode step and an
    /// EmptyBlock step. Then come the feature's own blocker, an EmptyBlock step, a tooltip over
    /// ConfirmBlock, the feature's info blocker and a closing EmptyBlock step.
    /// </summary>
    private void MakeBattleHero()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.BattleHero;

        TutorialStep tData = null;

        if (bStartingNow == false)
        {
            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode").gameObject);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_BattleHero").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.ActiveGameObject.Add(ConfirmBlock);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_HeroBattleTooltip";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_BattleHeroInfo").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Infinite tower walkthrough in the shared multi-mode layout. It also moves the info panel's
    /// position while the steps are built.
    /// </summary>
    private void MakeInfiniteTower()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.InfiniteTower;

        TutorialStep tData = null;

        if(bStartingNow == false)
        {
            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode").gameObject);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_Infinite").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(Tooltip_Anchor);        
        tData.ActiveGameObject.Add(ConfirmBlock);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_InfiniteTooltip";
        TutorialSteps.Enqueue(tData);


        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_InfiniteInfo").gameObject);        
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
                
        // Moves the infinite tower info panel down on screens narrower than 16:9. multiplierWidth
        // is the screen's aspect ratio divided by 800/450. Example: at 1024x768, 800 * 768 / 450
        // is about 1365.3, the ratio is 0.75, and y = -300 * 0.25 = -75. At 16:9 or wider, Max
        // clamps the value to 0 and y becomes 0. This happens when the steps are built, not when
        // the step is shown.
        var DungeonInfo = TrPanel.FindChild("Blocker_MultiMode_InfiniteInfo/Anchor_Center/Panel/Infos");
        float multiplierWidth = (float)Screen.width / (800f * Screen.height / 450f);
        Vector3 posInfo = DungeonInfo.localPosition;
        posInfo.y = -300 * Mathf.Max(0, (1 - multiplierWidth));        
        DungeonInfo.localPosition = posInfo;

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Weekly dungeon walkthrough in the shared multi-mode layout, with Tutorial_WeeklyTooltip over
    /// ConfirmBlock.
    /// </summary>
    private void MakeWeekly()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.Weekly;

        TutorialStep tData = null;
        
        if(bStartingNow == false)
        {
            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode").gameObject);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_Weekly").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);        
        tData.ActiveGameObject.Add(Tooltip_Anchor);        
        tData.ActiveGameObject.Add(ConfirmBlock);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_WeeklyTooltip";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_WeeklyInfo").gameObject);        
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Arena walkthrough in the shared multi-mode layout, with Tutorial_ArenaTooltip over
    /// ConfirmBlock.
    /// </summary>
    private void MakeChampions()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.Champions;

        TutorialStep tData = null;

        if(bStartingNow == false)
        {
            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode").gameObject);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_Champions").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.ActiveGameObject.Add(ConfirmBlock);        
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_ArenaTooltip";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_ChampoinsInfo").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Antique walkthrough in the shared multi-mode layout. Its steps get the Champions index
    /// value.
    /// </summary>
    private void MakeAntique()
    {
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.Champions;

        TutorialStep tData = null;

        if(bStartingNow == false)
        {
            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode").gameObject);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);

            tData = new TutorialStep(tutoIndex);
            tData.ActiveGameObject.Add(EmptyBlock);
            tData.NeedStopTime = false;
            TutorialSteps.Enqueue(tData);
        }

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_Antique").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(Tooltip_Anchor);
        tData.ActiveGameObject.Add(ConfirmBlock);
        tData.NeedStopTime = false;
        tData.LocalizeText_Tooltip = "Tutorial_AntiqueTooltip";
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(TrPanel.FindChild("Blocker_MultiMode_AntiqueInfo").gameObject);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);

        tData = new TutorialStep(tutoIndex);
        tData.ActiveGameObject.Add(EmptyBlock);
        tData.NeedStopTime = false;
        TutorialSteps.Enqueue(tData);
    }

    /// <summary>
    /// Confirm button handler: moves forward exactly one step, or one NPC message of the current
    /// step.
    /// </summary>
    public void OnClick_Confirm()
    {
        ProcessStep();
    }

    /// <summary>
    /// Move button handler. It sends the player to the screen the upcoming tutorial needs, using
    /// the same temporary tutorialStep swap as Init, then moves the queue forward. TakeItem only
    /// starts a server request here; its navigation waits for the reply, while the ProcessStep
    /// below runs at once.
    /// </summary>
    public void OnClickMove()
    {
        PopupUI_Tutorial.eTutorialStep temp = Singleton<AccountInfo>.instance.Account.tutorialStep;
        Singleton<AccountInfo>.instance.Account.tutorialStep = ChangeStepForNewContents();
        switch ((PopupUI_Tutorial.eTutorialStep)((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1))
        {
            case PopupUI_Tutorial.eTutorialStep.HeroEvolution:
            case PopupUI_Tutorial.eTutorialStep.HeroDivide:
            case PopupUI_Tutorial.eTutorialStep.HeroChangeExp:
            case PopupUI_Tutorial.eTutorialStep.HeroTranscend:
                MoveHeroDeckMng();
                break;

            case PopupUI_Tutorial.eTutorialStep.ItemEvolution:
            case PopupUI_Tutorial.eTutorialStep.ItemSmelt:
                MoveItemMng();
                break;

            case PopupUI_Tutorial.eTutorialStep.InfiniteTower:
            case PopupUI_Tutorial.eTutorialStep.BattleHero:
            case PopupUI_Tutorial.eTutorialStep.Weekly:
            case PopupUI_Tutorial.eTutorialStep.Champions:
            case PopupUI_Tutorial.eTutorialStep.Antique:
                MoveMultiMode();
                break;
            
            case PopupUI_Tutorial.eTutorialStep.TakeItem:
                MoveTakeItem();                
                break;
        }
        // Restored before ProcessStep, so the account holds its real step again by the time the
        // queue moves.
        Singleton<AccountInfo>.instance.Account.tutorialStep = temp;
        ProcessStep();
    }

    /// <summary>
    /// Outside scene 1, the lobby, the ScreenChanger stack is cleared and refilled with Lobby below
    /// DeckMgr before the return request goes to the object tagged GameController. In the lobby,
    /// the hero button handler on MainLobbyController is called directly. Both calls go through
    /// SendMessage, so they depend on those objects and methods existing when this runs.
    /// </summary>
    void MoveHeroDeckMng()
    {
        if(Application.loadedLevel != 1) // Lobby가 아닌경우.
        {
            ScreenChanger.StackFunc.Clear();
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(this.SetActiveLobbyUI), ScreenChanger.ECurrentUIState.Lobby));
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(SetActiveDeckMgr), ScreenChanger.ECurrentUIState.DeckMgr));
            // The retry map index is reset to 0 before returning to the lobby.
            MainLobbyController.iRetryMapIndex = 0;
            GameObject.FindGameObjectWithTag("GameController").SendMessage("ReturnLobby");
        }
        else
        {
            GameObject.Find("MainLobbyController").SendMessage("ButtonClick_Hero");
        }

        // Set here and not cleared until the queue ends, so if Init runs again while the tutorial
        // is in progress, it skips the intro and opening steps.
        bStartingNow = true;
    }

    /// <summary>
    /// Same navigation as MoveHeroDeckMng, but the stack gets ItemMng above Lobby, and inside the
    /// lobby the item manager handler is called instead.
    /// </summary>
    void MoveItemMng()
    {
        if (Application.loadedLevel != 1) // Lobby가 아닌경우.
        {
            ScreenChanger.StackFunc.Clear();
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(this.SetActiveLobbyUI), ScreenChanger.ECurrentUIState.Lobby));
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(SetActiveItemMngUI), ScreenChanger.ECurrentUIState.ItemMng));
            MainLobbyController.iRetryMapIndex = 0;
            GameObject.FindGameObjectWithTag("GameController").SendMessage("ReturnLobby");
        }
        else
        {
            GameObject.Find("MainLobbyController").SendMessage("OnClickItemMng");
        }

        bStartingNow = true;
    }

    /// <summary>
    /// The same method is passed as both callbacks, so success and failure go through
    /// AckMoveTakeItem. Unlike the other moves, this one does not set bStartingNow.
    /// </summary>
    void MoveTakeItem()
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), AckMoveTakeItem, AckMoveTakeItem);
    }

    /// <summary>
    /// Acts only when iErrorCode is 0; any other code leaves the player where they are, with no
    /// message. Before navigating, RefreshMessageTime is reset to DateTime.MinValue. Outside the
    /// lobby only a Lobby state is pushed, and bWaitOpenMessageBox is raised before returning. In
    /// the lobby the message box handler is called directly.
    /// </summary>
    void AckMoveTakeItem(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton<AccountInfo>.instance.RefreshMessageTime = DateTime.MinValue;

            if (Application.loadedLevel != 1) // Lobby가 아닌경우.
            {
                ScreenChanger.StackFunc.Clear();
                ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(this.SetActiveLobbyUI), ScreenChanger.ECurrentUIState.Lobby));                
                MainLobbyController.iRetryMapIndex = 0;

                bWaitOpenMessageBox = true;
                GameObject.FindGameObjectWithTag("GameController").SendMessage("ReturnLobby");
            }
            else
            {
                GameObject.Find("MainLobbyController").SendMessage("OnClickMessageBox");
            }
        }
    }

    /// <summary>
    /// Outside the lobby, the stack is refilled with Lobby below the VSMode state before returning.
    /// Inside the lobby, ProcessStep is called here, and OnClickMove calls it again right after, so
    /// in that case the queue moves two steps for one button press.
    /// </summary>
    void MoveMultiMode()
    {
        if (Application.loadedLevel != 1) // Lobby가 아닌경우.
        {
            ScreenChanger.StackFunc.Clear();
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(this.SetActiveLobbyUI), ScreenChanger.ECurrentUIState.Lobby));
            ScreenChanger.StackFunc.Push(new ScreenChanger.SUIState(new ActiveDelegate(SetActiveModeUI), ScreenChanger.ECurrentUIState.VSMode));
            MainLobbyController.iRetryMapIndex = 0;

            GameObject.FindGameObjectWithTag("GameController").SendMessage("ReturnLobby");
        }
        else // Lobby 에 있는경우.
        {
            ProcessStep();
        }

        bStartingNow = true;  
    }

    void SetActiveLobbyUI(bool b)
    {

    }

    void SetActiveDeckMgr(bool b)
    {

    }

    void SetActiveItemMngUI(bool b)
    {

    }

    void SetActiveModeUI(bool b)
    {

    }

    /// <summary>
    /// Ticks the current step once per frame. The check on TutorialSteps.Count means the last step,
    /// taken when the queue became empty, is never ticked. The loop has no exit; it stops when the
    /// object is destroyed, since Unity stops coroutines along with their MonoBehaviour.
    /// </summary>
    IEnumerator Tick()
    {
        while (true)
        {
            if (TutorialSteps.Count > 0 && CurrentTutorial != null)
            {
                CurrentTutorial.Tick();
            }
            yield return null;
        }
    }    

    /// <summary>
    /// The dummy builders make placeholder HeroInfo and EquipmentInfo records with fixed UIDs,
    /// levels and enchants for the tutorial screens. Their GetRes and GetResItem results are used
    /// without a null check, so a missing resource throws on the first field read.
    /// </summary>
    public HeroInfo MakeEvolutionDummy()
    {
        ResCreature res = ResouceManager.instance.GetRes(11504);
        HeroInfo dummy = new HeroInfo() { UID = "11111", ResID = res.Index, Level = 30, Enchant = 5, Grade = res.Grade };
        return dummy;
    }

    /// <summary>
    /// Paired with MakeChangeExpConsumeDummy, which uses a different UID ("22222" against "11111")
    /// and level 10 against level 1.
    /// </summary>
    public HeroInfo MakeChangeExpDummy()
    {
        ResCreature res = ResouceManager.instance.GetRes(12406);
        HeroInfo dummy = new HeroInfo() { UID = "11111", ResID = res.Index, Level = 1, Enchant = 0, Grade = res.Grade };
        return dummy;
    }

    public HeroInfo MakeChangeExpConsumeDummy()
    {
        ResCreature res = ResouceManager.instance.GetRes(11401);
        HeroInfo dummy = new HeroInfo() { UID = "22222", ResID = res.Index, Level = 10, Enchant = 0, Grade = res.Grade };
        return dummy;
    }

    public HeroInfo MakeDivideDummy()
    {
        ResCreature res = ResouceManager.instance.GetRes(12503);
        HeroInfo dummy = new HeroInfo() { UID = "11111", ResID = res.Index, Level = 1, Enchant = 0, Grade = res.Grade };
        return dummy;
    }

    /// <summary>
    /// The resource index comes from TutorialData at HeroTranscend - 1 when the table is long
    /// enough. The default is used both when the table is too short and when the stored entry is 0.
    /// </summary>
    public HeroInfo MakeTranscendDummy()
    {
        int index = 13102;
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.HeroTranscend - 1;

        if(ResouceManager.instance.TutorialData.Length > tutoIndex)
        {
            index = ResouceManager.instance.TutorialData[tutoIndex];
        }

        if(index == 0)
        {
            index = 13102;
        }
        
        ResCreature res = ResouceManager.instance.GetRes(index);
        HeroInfo dummy = new HeroInfo() { UID = "11111", ResID = res.Index, Level = 30, Enchant = 5, Grade = res.Grade };
        return dummy;
    }

    /// <summary>
    /// Used by nothing in this class. It builds the same level 30, enchant 5 hero shape as the
    /// evolution and transcend dummies.
    /// </summary>
    public HeroInfo MakeResurrectDummy()
    {
        ResCreature res = ResouceManager.instance.GetRes(13707);
        HeroInfo dummy = new HeroInfo() { UID = "11111", ResID = res.Index, Level = 30, Enchant = 5, Grade = res.Grade };

        return dummy;
    }

    /// <summary>
    /// When item status data exists, the stat types are Status01 and Status02 cast to int as
    /// strings, and the values come from the float Random.Range between each min and max, both ends
    /// inclusive. Otherwise the types are "1" and "2" and both values are 5. The result differs
    /// from call to call.
    /// </summary>
    public EquipmentInfo MakeItemDivideDummy()
    {
        ItemRes res = ResouceManager.instance.GetResItem(23205);
        ResItemStataus resStatus = ResouceManager.instance.GetResItemStatus(res.ItemID);
        float statValue01 = 5;
        float statValue02 = 5;

        string fStatus01 = "1";
        string fStatus02 = "2";

        if (resStatus != null)
        { 
            fStatus01 = ((int)resStatus.Status01).ToString();
            fStatus02 = ((int)resStatus.Status02).ToString();
            statValue01 = UnityEngine.Random.Range(resStatus.ValueMin01, resStatus.ValueMax01);
            statValue02 = UnityEngine.Random.Range(resStatus.ValueMin02, resStatus.ValueMax02);
        }

        EquipmentInfo dummy = new EquipmentInfo() { UID = "1111", Enchant = 0, Enchant_Point = 0, EquipSlot = "2", Grade = res.ItemGrade, isEquip = 0, Stat1_Type = fStatus01, Stat2_Type = fStatus02, Stat1_Value = statValue01, Stat2_Value = statValue02, ResID = res.ItemID };

        return dummy;
    }

    /// <summary>
    /// Same stat rules as MakeItemDivideDummy, but with a different item and Enchant 7.
    /// </summary>
    public EquipmentInfo MakeItemEvolutionDummy()
    {
        ItemRes res = ResouceManager.instance.GetResItem(21328);
        ResItemStataus resStatus = ResouceManager.instance.GetResItemStatus(res.ItemID);
        float statValue01 = 5;
        float statValue02 = 5;

        string fStatus01 = "1";
        string fStatus02 = "2";

        if (resStatus != null)
        {
            fStatus01 = ((int)resStatus.Status01).ToString();
            fStatus02 = ((int)resStatus.Status02).ToString();
            statValue01 = UnityEngine.Random.Range(resStatus.ValueMin01, resStatus.ValueMax01);
            statValue02 = UnityEngine.Random.Range(resStatus.ValueMin02, resStatus.ValueMax02);
        }

        EquipmentInfo dummy = new EquipmentInfo() { UID = "1111", Enchant = 7, Enchant_Point = 0, EquipSlot = "2", Grade = res.ItemGrade, isEquip = 0, Stat1_Type = fStatus01, Stat2_Type = fStatus02, Stat1_Value = statValue01, Stat2_Value = statValue02, ResID = res.ItemID };

        return dummy;
    }

    /// <summary>
    /// The item index comes from TutorialData at ItemSmelt - 1 when present. Unlike
    /// MakeTranscendDummy, a stored 0 is used as it is. The stat values are fixed to each range's
    /// minimum, so this dummy is the same every call. UID "2222" and slot "1" keep it apart from
    /// the divide dummy.
    /// </summary>
    public EquipmentInfo MakeItemSmeltDummy()
    {
        int index = 23203;
        int tutoIndex = (int)PopupUI_Tutorial.eTutorialStep.ItemSmelt - 1;

        if(ResouceManager.instance.TutorialData.Length > tutoIndex)
        {
            index = ResouceManager.instance.TutorialData[tutoIndex];
        }

        ItemRes res = ResouceManager.instance.GetResItem(index);
        ResItemStataus resStatus = ResouceManager.instance.GetResItemStatus(res.ItemID);
        float statValue01 = 5;
        float statValue02 = 5;

        string fStatus01 = "1";
        string fStatus02 = "2";

        if (resStatus != null)
        {
            fStatus01 = ((int)resStatus.Status01).ToString();
            fStatus02 = ((int)resStatus.Status02).ToString();
            statValue01 = resStatus.ValueMin01;
            statValue02 = resStatus.ValueMin02;
        }

        EquipmentInfo dummy = new EquipmentInfo() { UID = "2222", Enchant = 0, Enchant_Point = 0, EquipSlot = "1", Grade = res.ItemGrade, isEquip = 0, Stat1_Type = fStatus01, Stat2_Type = fStatus02, Stat1_Value = statValue01, Stat2_Value = statValue02, ResID = res.ItemID };

        return dummy;
    }

    /// <summary>
    /// OnEnable and OnDisable are overridden with empty bodies and no base call, so any base-class
    /// work at those points does not run for this popup.
    /// </summary>
    public override void OnEnable()
    {}

    public override void OnDisable()
    {}
}
