/*
 * Shows up to four monster portraits for a story map and opens a detail popup for a clicked one.
 * Awake binds each child from MonsterElement1 to MonsterElement4 and hides it. SetMap later fills
 * the slots from the map's spawn list, and SetUnknown shows every slot as unknown. The
 * OnClick_Boss handlers read the creature and level that a filled slot stored.
 */
using System.Collections.Generic;

using UnityEngine;

///MainLobbyController, square.maincity.prefab이 가지고 있음
///UI에서 몬스터 도감 리스트

public class UIMonsterListView : MonoBehaviour
{
    ///////////////////////////////////////////////////////////////////////////////

    ///몬스터 하나에 대해서 보유할 정보 UI
    private class SMonsterElement
    {
        public UILabel LbBossDisplay;       // 보스 유무 텍스트
        public UILabel LbUnknownDisplay;    // Unknown 텍스트
        public UISprite SpFace;             // 몬스터 사진
        public UISprite SpLineBox;          // SpFace가 비어있을 경우 테두리 모양 UI 객체
        public ResCreature resUnit;         // 몬스터 데이터 테이블 포인터
        public int iUnitLevel;              // 몬스터 레벨
    }

    /// <summary>
    /// An entry stays null when Awake finds no matching child object.
    /// </summary>
    private SMonsterElement[] monsterElements = new SMonsterElement[4];     // 4칸짜리 UI리스트

    public int ElemCount { get { return monsterElements.Length; } }         // 4칸짜리 UI리스트

    private void Awake()
    {
        string sMonsterName = string.Empty;
        Transform trElement;

        for( int i = 0; i < monsterElements.Length; i++ )
        {
            trElement = transform.FindChild(string.Format("MonsterElement{0}", (i + 1)));

            if (trElement == null)
                continue;

            monsterElements[i] = new SMonsterElement();

            monsterElements[i].LbBossDisplay    = trElement.FindChild("LB_Boss").GetComponent<UILabel>();
            monsterElements[i].LbUnknownDisplay = trElement.FindChild("LB_Unknown").GetComponent<UILabel>();
            monsterElements[i].SpLineBox        = trElement.FindChild("SP_LineBox").GetComponent<UISprite>();
            monsterElements[i].SpFace           = trElement.FindChild("SP_Face").GetComponent<UISprite>();

            // Directs the face's UIButtonMessage to this object, so the message it sends is
            // received by this component.
            UIButtonMessage tempBM = monsterElements[i].SpFace.GetComponent<UIButtonMessage>();

            if (tempBM != null)
            {
                tempBM.target = this.gameObject;
            }

            // Slots start fully hidden until SetMap or SetUnknown runs.
            SetHide(i);
        }
    }

    /// <summary>
    /// 인덱스에 해당하는 씬 데이터를 세팅
    /// </summary>
    private void SetData(int InIndex, ResCreature InData, int InUnitLevel)
    {
        // With null data the slot shows the unknown label and an empty frame and drops any stored
        // creature, so clicking it opens nothing. Otherwise the face is shown, and the boss label
        // appears for the StageBoss, TDBoss and Boss types.
        if (InData == null)
        {
            monsterElements[InIndex].LbBossDisplay.gameObject.SetActive(false);
            monsterElements[InIndex].LbUnknownDisplay.gameObject.SetActive(true);
            monsterElements[InIndex].SpFace.gameObject.SetActive(false);
            monsterElements[InIndex].SpLineBox.gameObject.SetActive(true);
            monsterElements[InIndex].resUnit = null;
            monsterElements[InIndex].iUnitLevel = 0;

            return;
        }
        else
        {
            monsterElements[InIndex].LbUnknownDisplay.gameObject.SetActive(false);
            monsterElements[InIndex].SpFace.gameObject.SetActive(true);
            monsterElements[InIndex].SpLineBox.gameObject.SetActive(false);

            if (InData.CharType == ResCreature.eCharacterType.StageBoss ||
                InData.CharType == ResCreature.eCharacterType.TDBoss ||
                InData.CharType == ResCreature.eCharacterType.Boss)
                monsterElements[InIndex].LbBossDisplay.gameObject.SetActive(true);
            else
                monsterElements[InIndex].LbBossDisplay.gameObject.SetActive(false);

            monsterElements[InIndex].SpFace.spriteName = InData.IconName;

            // 툴팁같이 몬스터의 레벨 정보가 필요한 객체에 전달해주기 위한 데이터 보관
            monsterElements[InIndex].resUnit = InData;
            monsterElements[InIndex].iUnitLevel = InUnitLevel;
        }
    }

    /// <summary>
    /// Hides all four widgets but leaves resUnit and iUnitLevel unchanged.
    /// </summary>
    private void SetHide(int InIndex)
    {
        monsterElements[InIndex].LbBossDisplay.gameObject.SetActive(false);
        monsterElements[InIndex].LbUnknownDisplay.gameObject.SetActive(false);
        monsterElements[InIndex].SpFace.gameObject.SetActive(false);
        monsterElements[InIndex].SpLineBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// 스테이지 진입시 해당 스테이지 맵 인덱스를 참조하여 등장하는 몬스터의 리스트를 세팅
    /// </summary>
    public void SetMap(int InMapIndex)
    {
        // When the map index does not resolve, nothing is changed.
        ResMap resMap = ResouceManager.instance.GetResMap(InMapIndex);

        if (resMap != null)
        {
            // 해당 맵에 대한 스폰 몬스터 인덱스 리스트를 받음
            List<int> resmonids = Singleton<SpawnManager>.instance.GetSpawnUnitList(resMap.SpawnIndex);

            int j = 0;

            // Spawn ids pack a creature index and a level, so 7012 gives creature 7 at level 12.
            // The loop stops at the shorter of the spawn list and the four slots, and the
            // remaining slots are then hidden.
            for (j = 0; j < resmonids.Count && j < ElemCount; j++)
            {
                ResCreature resMon = ResouceManager.instance.GetRes(resmonids[j] / 1000);

                if (resMon != null)
                {
                    this.SetData(j, resMon, resmonids[j] % 1000);
                }
            }

            for ( ; j < ElemCount; j++)
            {
                this.SetHide(j);
            }
        }
    }

    public void SetUnknown()
    {
        for( int i = 0; i < ElemCount; i++ )
        {
            this.SetData(i, null, 0);
        }
    }

    /// <summary>
    /// Each handler is tied to a fixed slot from 0 to 3 and opens the popup only when that slot
    /// holds a creature.
    /// </summary>
    public void OnClick_Boss1()
    {
        if (monsterElements[0].resUnit != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(monsterElements[0].resUnit, monsterElements[0].iUnitLevel);
        }
    }
    public void OnClick_Boss2()
    {
        if (monsterElements[1].resUnit != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(monsterElements[1].resUnit, monsterElements[1].iUnitLevel);
        }
    }
    public void OnClick_Boss3()
    {
        if (monsterElements[2].resUnit != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(monsterElements[2].resUnit, monsterElements[2].iUnitLevel);
        }
    }
    public void OnClick_Boss4()
    {
        if (monsterElements[3].resUnit != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(monsterElements[3].resUnit, monsterElements[3].iUnitLevel);
        }
    }
}
