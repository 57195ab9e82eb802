/*
 * Runs a screen where the player picks a material hero to exchange experience with a target hero
 * that outside code supplies through SetTargetHeroInfo before OpenUI. OpenUI resizes the hero list
 * with Reset, then fills it in sorted order with SortHeroes. A click on a list item makes that
 * hero the consumed material. Confirming sends a request to the server, and a successful reply
 * starts an eight-second effect before OpenResult shows old and new stats and rebuilds the list.
 * The bIsEffecting flag and UIButton.DisableAll block input from the request until the effect
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroChangeExpUI : MainUIParent
{
   /// <summary>
   /// Holds cached references for one side of the result panel, either the target or the consumed
   /// hero, so the stat labels can be filled without searching the hierarchy again.
   /// </summary>
   struct SHeroResultInfo
   {
      public UISprite SpHeroIcon;
      public UILabel LbHeroName;
      public UISprite SpHeroGrade;
      public Transform TrOldStat;
      public Transform TrNewStat;
   }

   /// <summary>
   /// Set by InitUI so the UIStickerManager lookup runs only on the first OpenUI.
   /// </summary>
   private bool bInit = false;
   UIStickerManager StickerMng;
   /// <summary>
   /// A new pool is made on each OpenUI and released in OnCloseUI, so it only exists while the
   /// screen is open.
   /// </summary>
   HeroItemStickerPool StickerPool;

   UIScrollView Panel_HeroTable;
   UITable HeroTable;
   FormationButton TargetButton;
   FormationButton ConsumeButton;

   HeroInfo TargetHero = null;
   HeroInfo ConsumeHero = null;

   /// <summary>
   /// The list item that currently shows the selection highlight, so the next click or the close
   /// can turn it off.
   /// </summary>
   GameObject OldSelectHero;

   GameObject EffectObject;
   GameObject PnResult;
   SHeroResultInfo TargetResult;
   SHeroResultInfo ConsumeResult;
   
   /// <summary>
   /// True from confirmation until the effect ends or the server reports an error; clicks on the
   /// exchange button and on list items are ignored meanwhile.
   /// </summary>
   bool bIsEffecting = false;

   // Use this for initialization
   void Start()
   {
      // Every path below must exist under this object, or FindChild returns null and the chained
      // GetComponent call throws.
      Transform trTemp = transform.FindChild("Anchor_Center/PnChangeExpMng");

      Panel_HeroTable = trTemp.FindChild("PnRight/PnHeroList").GetComponent<UIScrollView>();

      HeroTable = Panel_HeroTable.transform.FindChild("HeroTable").GetComponent<UITable>();

      ConsumeButton = trTemp.FindChild("PnLeft/ChangeHero/Panel/ConsumeHero").GetComponent<FormationButton>();
      TargetButton = trTemp.FindChild("PnLeft/ChangeHero/Panel/TargettHero").GetComponent<FormationButton>();

      EffectObject = trTemp.FindChild("PnLeft/ChangeHero/Panel/EffectObject").gameObject;

      PnResult = trTemp.FindChild("PnResult").gameObject;
      Transform trSubTemp = PnResult.transform.FindChild("TargetHero");

      TargetResult.SpHeroIcon = trSubTemp.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
      TargetResult.LbHeroName = trSubTemp.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
      TargetResult.SpHeroGrade = trSubTemp.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
      TargetResult.TrOldStat = trSubTemp.FindChild("OldState/HeroStat_Value");
      TargetResult.TrNewStat = trSubTemp.FindChild("NewState/HeroStat_Value");

      trSubTemp = PnResult.transform.FindChild("ConsumeHero");

      ConsumeResult.SpHeroIcon = trSubTemp.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
      ConsumeResult.LbHeroName = trSubTemp.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
      ConsumeResult.SpHeroGrade = trSubTemp.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
      ConsumeResult.TrOldStat = trSubTemp.FindChild("OldState/HeroStat_Value");
      ConsumeResult.TrNewStat = trSubTemp.FindChild("NewState/HeroStat_Value");
   }

   void InitUI()
   {
      StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();

      bInit = true;
   }

   public void OpenUI()
   {
      // The sticker manager is looked up by name only once, on the first open.
      if (!bInit)
         InitUI();

      if (PnResult.activeSelf)
         PnResult.SetActive(false);

      EffectObject.SetActive(false);

      // Assumes the button already has at least one onClick entry and points its first entry at
      // this instance.
      UIButton BtCombine = transform.FindChild("Anchor_Center/PnChangeExpMng/PnLeft/BtChangeExp").GetComponent<UIButton>();
      BtCombine.onClick[0].target = this;

      UIButton BtResultClose = PnResult.transform.FindChild("BtClose").GetComponent<UIButton>();
      BtResultClose.onClick[0].target = this;

      StickerPool = new HeroItemStickerPool();
      StickerPool.Init(gameObject);

      // 정렬
      Reset();
      SortHeroes();

      HeroItem[] TempHeroItem = gameObject.GetComponentsInChildren<HeroItem>();
      for (int i = 0; i < TempHeroItem.Length; ++i)
         TempHeroItem[i].target = gameObject;

      // Buttons that carry a UIButtonMessage are left alone; the others with at least one onClick
      // entry are redirected to this instance.
      UIButton[] TempUIButtons = gameObject.GetComponentsInChildren<UIButton>();
      for (int i = 0; i < TempUIButtons.Length; ++i)
      {
         if (TempUIButtons[i].GetComponent<UIButtonMessage>() == null)
         {
            if (TempUIButtons[i].onClick.Count > 0)
               TempUIButtons[i].onClick[0].target = this;
         }
      }
   }

   //메모리 정리.
   public override void OnCloseUI()
   {
      // set old select
      if (OldSelectHero != null)
      {
         // Turns off the highlight and returns the sticker before the pool is discarded below.
         OldSelectHero.SendMessage("SelectItem", false);
         StickerPool.Pop(OldSelectHero);
      }

      // reset consume
      SetConsumeHeroInfo(null);

      // sticker
      StickerMng.ClearTranscendList();
      StickerPool = null;

      OldSelectHero = null;
      TargetHero = null;
      ConsumeHero = null;

      bIsEffecting = false;

      gameObject.SetActive(false);
   }

   /// <summary>
   /// Needs TargetHero to be set. It counts the heroes that SortHeroes will show and adds or
   /// removes HeroItem children until the table has that many, then clears selection and stickers
   /// from every child.
   /// </summary>
   void Reset()
   {
      // item count
      int iCount = 0;
      {
         List<HeroInfo> TmpHeroList = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);

         for (int h = 0; h < TmpHeroList.Count; ++h)
         {
            // 자기 자신이랑 같은 경험치의 히어로는 출력안함.
            if (TargetHero.UID == TmpHeroList[h].UID || TargetHero.Level == TmpHeroList[h].Level)
               continue;

            // Heroes above level 30 or with any transcend are not eligible either; this filter
            // must stay identical to the one in SortHeroes.
            if (TmpHeroList[h].Level > 30.0f || TmpHeroList[h].Transcend > 0.0f)
               continue;

            iCount++;
         }

         TmpHeroList.Clear();
      }

      if (HeroTable.transform.childCount != iCount)
      {
         // 줄었다면
         if (HeroTable.transform.childCount > iCount)
         {
            // Example: with 10 children and 7 eligible heroes, 3 HeroItem children are destroyed,
            // starting from the first index.
            int iDestroyCount = HeroTable.transform.childCount - iCount;
            int iCrrIndex = 0;
            while (iDestroyCount > 0)
            {
               Transform trChild = HeroTable.transform.GetChild(iCrrIndex);

               // HeroItem 컴포넌트를 가진 녀석이여야 한다.
               if (trChild.GetComponent<HeroItem>() == null)
               {
                  // Children without a HeroItem are stepped over and kept, so only list items
                  // count toward the destroy total.
                  iCrrIndex++;
               }
               else
               {
                  // Stickers are moved back under the sticker manager before the item is
                  // destroyed, so they are not destroyed along with it.
                  ReleaseSticker(trChild);
                  DestroyImmediate(trChild.gameObject);
                  iDestroyCount--;
               }
            }
         }
         // 늘었다면
         else
         {
            while (HeroTable.transform.childCount != iCount)
            {
               // Adds one prefab clone per pass until the child count matches, resetting its local
               // transform under the table and pointing it at this screen.
               GameObject clonedInst = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
               clonedInst.transform.parent = HeroTable.transform;
               clonedInst.transform.localPosition = Vector3.zero;
               clonedInst.transform.localRotation = Quaternion.identity;
               clonedInst.transform.localScale = Vector3.one;
               clonedInst.SendMessage("SelectItem", false);
               clonedInst.GetComponent<HeroItem>().target = gameObject;
            }
         }
      }

      for (int i = 0; i < HeroTable.transform.childCount; ++i)
      {
         GameObject TmpGO = HeroTable.transform.GetChild(i).gameObject;

         TmpGO.SendMessage("SelectItem", false);

         // Returns any sticker that the pool had attached to this item.
         StickerPool.Pop(TmpGO);
      }
      
      HeroTable.Reposition();
      // Scrolls the list back to its start.
      Panel_HeroTable.SetDragAmount(0.0f, 0.0f, false);
   }

   /// <summary>
   /// Sorts heroes that are not IsOnlyEnchant first, then by higher grade, higher transcend, higher
   /// level and higher enchant, and finally by hero name in ascending order. For example, two
   /// heroes that both have IsOnlyEnchant false, with grades 5 and 4, compare as -1, so the grade-5
   /// hero comes first.
   /// </summary>
   int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
   {
      // The same UID returns 0 at once, before any resource lookup.
      if (h1.UID == h2.UID)
         return 0;

      if (h1.IsOnlyEnchant == false && h2.IsOnlyEnchant == true)
         return -1;

      if (h1.IsOnlyEnchant == true && h2.IsOnlyEnchant == false)
         return 1;

      if (h1.Grade > h2.Grade)
         return -1;

      if (h1.Grade < h2.Grade)
         return 1;

      if (h1.Transcend > h2.Transcend)
         return -1;

      if (h1.Transcend < h2.Transcend)
         return 1;

      if (h1.Level > h2.Level)
         return -1;

      if (h1.Level < h2.Level)
         return 1;

      if (h1.Enchant > h2.Enchant)
         return -1;

      if (h1.Enchant < h2.Enchant)
         return 1;

      // The name is only reached when every numeric key ties, so resources are looked up for
      // equal-ranked pairs alone.
      ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
      ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);

      return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
   }

   void SortHeroes()
   {
      // sticker
      StickerMng.ClearTranscendList();

      // Filters with the same rules as Reset and removes items in place, so that index h lines up
      // with child h of the table.
      List<HeroInfo> TmpHeroList = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);

      int i = 0;
      while (i < TmpHeroList.Count)
      {
         // 자기 자신이랑 같은 경험치의 히어로는 출력안함.
         if (TargetHero.UID == TmpHeroList[i].UID || TargetHero.Level == TmpHeroList[i].Level)
            TmpHeroList.RemoveAt(i);
         else if (TmpHeroList[i].Level > 30.0f || TmpHeroList[i].Transcend > 0.0f)
            TmpHeroList.RemoveAt(i);
         else
            ++i;
      }

      TmpHeroList.Sort(new System.Comparison<HeroInfo>(HeroSortDelegate));

      for (int h = 0; h < TmpHeroList.Count; ++h)
      {
         // 자기 자신은 출력안함.
         if (TargetHero.UID == TmpHeroList[h].UID)
            continue;

         // Relies on Reset having created at least as many children as there are heroes left in
         // the list.
         GameObject TmpGO = HeroTable.transform.GetChild(h).gameObject;
         TmpGO.SendMessage("SetHeroInfo", TmpHeroList[h]);

         // sticker
         if (TmpHeroList[h].Transcend > 0)
            StickerMng.SetTranscend(TmpGO.transform, Vector3.zero, (int)TmpHeroList[h].Transcend);
      }

      TmpHeroList.Clear();

      // Asks the table to lay out again on its next update instead of at once.
      HeroTable.repositionNow = true;
   }

   /// <summary>
   /// Detaches the new-item and transcend stickers from a list item and parks them, inactive, under
   /// the sticker manager.
   /// </summary>
   void ReleaseSticker(Transform tr)
   {
      // new sticker
      Transform TmpTr = tr.FindChild("SpNewSticker");
      if (TmpTr != null)
      {
         TmpTr.gameObject.SetActive(false);
         TmpTr.parent = StickerMng.transform;
      }

      // transcend sticker
      TmpTr = tr.FindChild("TranscendSticker");
      if (TmpTr != null)
      {
         TmpTr.gameObject.SetActive(false);
         TmpTr.parent = StickerMng.transform;
      }
   }

   /// <summary>
   /// Entry point of the exchange button. It refuses while the effect runs, shows a notice if no
   /// material is chosen, and otherwise asks for confirmation, with ClickChangeExp as the callback.
   /// </summary>
   public void OnClick_ChangeExp()
   {
      if (bIsEffecting)
         return;

      if (ConsumeHero == null)
      {
         Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
         return;
      }

      ResCreature TargetCreatureRes = ResouceManager.instance.GetRes(TargetHero.ResID);
      ResCreature ConsumeCreatureRes = ResouceManager.instance.GetRes(ConsumeHero.ResID);
      string strMessage = string.Format(Localization.Get("ExpChangePopupDesc"), TargetCreatureRes.GetHeroName(TargetHero.Transcend), ConsumeCreatureRes.GetHeroName(ConsumeHero.Transcend));
      Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strMessage, ClickChangeExp, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
   }

   /// <summary>
   /// On confirmation, writes the pre-exchange stats into the OldStat panels before the request
   /// goes out. The NewStat panels are written later in OpenResult from the same HeroInfo objects,
   /// so the two panels show the values as they are before the request and after the reply.
   /// </summary>
   void ClickChangeExp(bool bResult)
   {
      if (bResult)
      {
         {
            ResCreature Res = ResouceManager.instance.GetRes(TargetHero.ResID);

            TargetResult.LbHeroName.text = Res.GetHeroName(TargetHero.Transcend);
            TargetResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
            // Each stat is computed by Utility.Math.GetCalcStat from the base value, level,
            // enchant and 2nd-transcend flag, then rounded up with CeilToInt.
            TargetResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
         }
         {
            ResCreature Res = ResouceManager.instance.GetRes(ConsumeHero.ResID);

            ConsumeResult.LbHeroName.text = Res.GetHeroName(ConsumeHero.Transcend);
            ConsumeResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
            ConsumeResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
         }

         // Input is locked before the request is sent; AckChangeExp unlocks it on failure, or
         // WaitAniChangeExp unlocks it after the effect.
         UIButton.DisableAll = true;
         bIsEffecting = true;

         WebProtocol_HeroChangeExp Protocol = (WebProtocol_HeroChangeExp)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroChangeExp));
         if(Protocol != null)
         {
            Protocol.HeroUID = TargetHero.UID;
            Protocol.MaterialUID = ConsumeHero.UID;
            // The same handler is passed for both callbacks, and it tells the cases apart by error
            // code.
            Protocol.Request(AckChangeExp, AckChangeExp);
         }
      }
   }

   /// <summary>
   /// An error code of 0 means success and starts the effect; any other code only releases the
   /// input lock.
   /// </summary>
   void AckChangeExp(int iErrorCode)
   {
      if (iErrorCode == 0)
      {
         StartCoroutine(WaitAniChangeExp());
      }
      else
      {
         UIButton.DisableAll = false;
         bIsEffecting = false;
      }
   }
   
   /// <summary>
   /// Sets the lock again, plays the effect for 4 seconds, turns the effect object off and back on
   /// for a second 4-second round, then unlocks input and opens the result, for 8 seconds in all.
   /// </summary>
   IEnumerator WaitAniChangeExp()
   {
      UIButton.DisableAll = true;
      bIsEffecting = true;
      Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");

      EffectObject.SetActive(true);

      yield return new WaitForSeconds(4.0f);
      
      if (EffectObject.activeSelf)
         EffectObject.SetActive(false);

      EffectObject.SetActive(true);
      
      yield return new WaitForSeconds(4.0f);
      
      UIButton.DisableAll = false;
      bIsEffecting = false;

      EffectObject.SetActive(false);

      OpenResult();

      yield break;
   }

   /// <summary>
   /// Ignores clicks while the effect runs or while the tutorial is starting. It moves the
   /// highlight and sticker from the previous selection to the clicked item and makes that item's
   /// hero the material.
   /// </summary>
   public void OnClick_HeroItem(GameObject Clicked)
   {
      if (Clicked == null || bIsEffecting || PopupUI_Tutorial2.bStartingNow == true)
         return;

      // unselect if showing select item
      if (OldSelectHero != null)
      {
         // hide light
         OldSelectHero.SendMessage("SelectItem", false);
         StickerPool.Pop(OldSelectHero);
      }

      // show light on clicked item
      Clicked.SendMessage("SelectItem", true);
      StickerPool.Push(Clicked, true);

      // set info
      SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
      
      // set old select
      OldSelectHero = Clicked;
   }

   /// <summary>
   /// Public setter used before OpenUI, since Reset and SortHeroes read TargetHero. The button
   /// check covers calls that come before Start has cached the buttons.
   /// </summary>
   public void SetTargetHeroInfo(HeroInfo hInfo)
   {
      TargetHero = hInfo;

      if (TargetButton != null)
         TargetButton.SetHeroInfo(hInfo);
   }

   void SetConsumeHeroInfo(HeroInfo hInfo)
   {
      ConsumeHero = hInfo;

      if (ConsumeButton != null)
         ConsumeButton.SetHeroInfo(hInfo);
   }

   /// <summary>
   /// Fills the NewStat panels with the icon, grade sprite and current stats of both heroes. It
   /// then refreshes the target button, clears the material, and rebuilds the list, because the
   /// target's level decides which heroes are eligible.
   /// </summary>
   void OpenResult()
   {
      {
         ResCreature Res = ResouceManager.instance.GetRes(TargetHero.ResID);

         TargetResult.SpHeroIcon.spriteName = Res.IconName;
         TargetResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)TargetHero.Grade, TargetHero.Is2ndTranscend);
         TargetResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
         TargetResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
         TargetResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
         TargetResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
      }
      {
         ResCreature Res = ResouceManager.instance.GetRes(ConsumeHero.ResID);

         ConsumeResult.SpHeroIcon.spriteName = Res.IconName;
         ConsumeResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)ConsumeHero.Grade, ConsumeHero.Is2ndTranscend);
         ConsumeResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
         ConsumeResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
         ConsumeResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
         ConsumeResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(Res.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
      }
      
      SetTargetHeroInfo(TargetHero);
      SetConsumeHeroInfo(null);

      Reset();
      SortHeroes();

      Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
      Singleton<UIEffectManager>.instance.PlayLight();

      PnResult.SetActive(true);
   }

   /// <summary>
   /// Hides the result panel; the list has already been rebuilt by OpenResult.
   /// </summary>
   public void OnCloseResultPopup()
   {
      if (PnResult.activeSelf)
         PnResult.SetActive(false);
   }
}
