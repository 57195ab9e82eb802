/*
 * Keeps two pools of reusable UI objects, "new" stickers and transcendence animations, and toggles
 * the lobby's hero and item badges. InitUI must run first: it finds the two badge objects under
 * the lobby UI, then fills the pools with 15 stickers and 10 animations, each left inactive under
 * this object. SetSticker and SetTranscend hand out pool entries in order, tracked by an active
 * counter, and move each one under a parent the caller gives. The matching Clear call takes every
 * entry back and resets that counter to zero, so callers clear before laying out a fresh set.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStickerManager : MonoBehaviour {

    GameObject SpNewHero;
    GameObject SpNewItem;

    /// <summary>
    /// Entries from index 0 to ActiveStickerCount-1 are in use; the rest sit inactive under this
    /// object.
    /// </summary>
    List<GameObject> NewStickers = new List<GameObject>();
    List<UISpriteAnimator> TranscendEff = new List<UISpriteAnimator>();
    int ActiveStickerCount = 0;
    int ActiveTranscendCount = 0;

    public bool bInitUI;
    public void InitUI(GameObject LobbyUI) {
        SpNewHero = LobbyUI.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/SpNewHero").gameObject;
        SpNewItem = LobbyUI.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/SpNewItem").gameObject;
        PrecacheNewSticker(15);
        PrecacheTranscend(10);
        bInitUI = true;
    }

    /// <summary>
    /// Hides both badges, then shows each one if any hero, or any equipment, in the account has
    /// bIsNew set; each loop stops at its first match.
    /// </summary>
    public void UpdateNewItemHero() {
        SpNewHero.SetActive(false);
        SpNewItem.SetActive(false);
        foreach (var Item in Singleton<AccountInfo>.instance.heroes) {
            if (Item.Value.bIsNew) {
                SpNewHero.SetActive(true);
                break;
            }
        }
        foreach (var Item in Singleton<AccountInfo>.instance.equipments) {
            if (Item.Value.bIsNew) {
                SpNewItem.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Instantiates Count copies of the prefab, resets their local transform under this object and
    /// appends them, inactive, to the pool.
    /// </summary>
    void PrecacheNewSticker(int Count) {
        for (int i = 0; i < Count; i++) {
            GameObject Temp = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/SpNewSticker"), Vector3.zero, Quaternion.identity);
            Temp.name = "SpNewSticker";
            Transform spT = Temp.transform;
            spT.parent = transform;
            spT.localPosition = Vector3.zero;
            spT.localRotation = Quaternion.identity;
            spT.localScale = Vector3.one;
            Temp.SetActive(false);
            NewStickers.Add(Temp);
        }
    }

    public void SetSticker(Transform tParent, Vector3 vPos) {
        // Grows the pool by 10 once every entry is in use. With 15 entries and ActiveStickerCount
        // 15, the test 15 > 14 adds ten, and index 15 is used next. On an empty pool the same test
        // (0 > -1) fills it first.
        if (ActiveStickerCount > NewStickers.Count - 1) {
            PrecacheNewSticker(10);
        }
        NewStickers[ActiveStickerCount].transform.parent = tParent;
        NewStickers[ActiveStickerCount].transform.localPosition = vPos;
        NewStickers[ActiveStickerCount].transform.localScale = Vector3.one;
        NewStickers[ActiveStickerCount].SetActive(true);
        ActiveStickerCount++;
    }

    public void ClearStickerList() {
        List<GameObject> RemoveList = new List<GameObject>();
        // Entries that compare equal to null are destroyed Unity objects, such as a sticker
        // destroyed along with a borrowed parent; they are dropped from the pool rather than
        // reused.
        foreach (GameObject Item in NewStickers) {
            if (Item == null) {
                RemoveList.Add(Item);
                continue;
            }
            Item.transform.parent = this.transform;
            Item.SetActive(false);
        }
        // Removal waits until after the loop because a List cannot change while foreach walks it.
        foreach (GameObject Item in RemoveList) {
            NewStickers.Remove(Item);
        }
        RemoveList.Clear();
        ActiveStickerCount = 0;
    }

    void PrecacheTranscend(int Count) {
        for (int i = 0; i < Count; i++) {
            GameObject Temp = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/TranscendAnimate"), Vector3.zero, Quaternion.identity);
            Temp.name = "TranscendSticker";
            Transform spT = Temp.transform;
            spT.parent = transform;
            spT.localPosition = Vector3.zero;
            spT.localRotation = Quaternion.identity;
            spT.localScale = Vector3.one;
            // The pool stores the UISpriteAnimator component, so the prefab must carry one.
            TranscendEff.Add(Temp.GetComponent<UISpriteAnimator>());
            Temp.SetActive(false);
        }
    }

    public void SetTranscend(Transform tParent, Vector3 vPos, int TranscendValue) {
        if (ActiveTranscendCount > TranscendEff.Count - 1) {
            PrecacheTranscend(5);
        }
        TranscendEff[ActiveTranscendCount].transform.parent = tParent;
        TranscendEff[ActiveTranscendCount].transform.localPosition = vPos;
        TranscendEff[ActiveTranscendCount].transform.localScale = Vector3.one;
        TranscendEff[ActiveTranscendCount].gameObject.SetActive(true);
        // A TranscendValue of 2 selects the second-transcendence sprite prefix; any other value
        // uses the first.
        if (TranscendValue == 2) {
            TranscendEff[ActiveTranscendCount].namePrefix = "ui_2st_transcendence_";
        } else {
            TranscendEff[ActiveTranscendCount].namePrefix = "ui_transcendence_";
        }        
        ActiveTranscendCount++;
    }

    /// <summary>
    /// Same take-back as ClearStickerList, applied to the animation pool.
    /// </summary>
    public void ClearTranscendList() {
        List<UISpriteAnimator> RemoveList = new List<UISpriteAnimator>();
        foreach (UISpriteAnimator Item in TranscendEff) {
            if (Item == null) {
                RemoveList.Add(Item);
                continue;
            }
            Item.gameObject.SetActive(false);
            Item.transform.parent = this.transform;
        }
        foreach (UISpriteAnimator Item in RemoveList) {
            TranscendEff.Remove(Item);
            Destroy(Item);
        }
        RemoveList.Clear();
        ActiveTranscendCount = 0;
    }
}
