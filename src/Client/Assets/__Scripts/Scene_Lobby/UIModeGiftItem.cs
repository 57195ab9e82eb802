/*
 * Shows one row of a mode's reward table in either an arena or a non-arena layout. InitUI chooses
 * the layout and binds only the widgets that layout uses, so the setters must match it.
 * Hero-battle and tower data need InitUI(false), and arena data needs InitUI(true).
 */
using UnityEngine;

//해당 기능을 수정한다면 해당 스크립트 프리팹 사용 부분을 체크하시오.
//RankInfoPopup.cs

public class UIModeGiftItem : MonoBehaviour
{
    UILabel LbNumber;

    UILabel LbRankRange;

    UILabel LbJewel;
    UILabel LbTicket;

    UISprite SpGradeMark;
    /////////////////////////////////////
    
    public void InitUI(bool bArena)
    {
        if (true == bArena)
        {
            LbJewel = transform.FindChild("LbJewel").GetComponent<UILabel>();
            LbRankRange = transform.FindChild("LbRankRange").GetComponent<UILabel>();
            SpGradeMark = transform.FindChild("SpGradeMark").GetComponent<UISprite>();
        }
        else
        {
            LbJewel = transform.FindChild("LbJewel").GetComponent<UILabel>();
            LbTicket = transform.FindChild("LbTicket").GetComponent<UILabel>();
            LbRankRange = transform.FindChild("LbRankRange").GetComponent<UILabel>();

            // The non-arena layout hides the grade mark and uses the rank-number label instead.
            transform.FindChild("SpGradeMark").gameObject.SetActive(false);

            LbNumber = transform.FindChild("SP_RankBG/Label").GetComponent<UILabel>();
        }
    }

    public void SetHeroBattleData(string Number, string GiftNum, string RankRange)
    {
        LbJewel.gameObject.SetActive(true);
        LbTicket.gameObject.SetActive(false);

        LbNumber.text = Number;
        LbJewel.text = GiftNum;
        LbRankRange.text = RankRange;
    }

    public void SetTowerData(string Number, string Ticket, string RankRange)
    {
        LbJewel.gameObject.SetActive(false);
        LbTicket.gameObject.SetActive(true);

        LbNumber.text = Number;
        LbTicket.text = Ticket;
        LbRankRange.text = RankRange;
    }

    public void SetArenaData(int Number, string GiftNum, string RankRange)
    {
        LbJewel.gameObject.SetActive(true);
        LbJewel.transform.GetComponentInChildren<UISprite>().spriteName = "summons_stone_rainbow";

        // Number is zero-padded to two digits, so 3 gives Icon_03_class.
        SpGradeMark.spriteName = string.Format("Icon_{0:D2}_class", Number);

        LbJewel.text = GiftNum;
        LbRankRange.text = RankRange;
    }
}
