/*
 * Drives a fixed set of hero slots, one per child, found as HeroItem01, HeroItem02 and so on.
 * SetData fills a slot by index with grade, face and pick percentage, SetHide turns it off, and
 * ElemCount reports how many slots exist.
 */
using UnityEngine;

public class UIHeroItemList : MonoBehaviour {

	class SHeroInfo
	{
		public GameObject GmRoot;
		public UILabel LbPickPer;
		public UISprite SpHeroFace;
		public UISprite SpHeroGrade;
	};

	SHeroInfo[] HeroInfoList;

	void Awake()
	{
		HeroInfoList = new SHeroInfo[transform.childCount];

		for (int i = 0; i < HeroInfoList.Length; i++)
		{
			HeroInfoList[i] = new SHeroInfo();
			HeroInfoList[i].GmRoot = transform.FindChild( string.Format( "HeroItem{0:D2}", (i+1) ) ).gameObject;

			if (HeroInfoList[i].GmRoot != null)
			{
				HeroInfoList[i].LbPickPer = HeroInfoList[i].GmRoot.transform.FindChild("LB_PickPer").GetComponent<UILabel>();
				HeroInfoList[i].SpHeroFace = HeroInfoList[i].GmRoot.transform.FindChild("SP_HeroItem").GetComponent<UISprite>();
				HeroInfoList[i].SpHeroGrade = HeroInfoList[i].GmRoot.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
			}
		}
	}

	public void SetData(int InIndex, ResCreature rcInfo, int InPickPer)
	{
		// InIndex must be below ElemCount; the slot is reactivated in case SetHide turned it off.
		HeroInfoList[InIndex].GmRoot.SetActive(true);
		HeroInfoList[InIndex].SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(rcInfo.Grade);
		HeroInfoList[InIndex].SpHeroFace.spriteName = rcInfo.IconName;

		Utility.Game.stringBuilder.Length = 0;
		// A pick rate of 37 shows as 37%; the shared builder is cleared before and after use.
		Utility.Game.stringBuilder.AppendFormat("{0}%", InPickPer);
		HeroInfoList[InIndex].LbPickPer.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	public void SetHide(int InIndex)
	{
		HeroInfoList[InIndex].GmRoot.SetActive(false);
	}

	public int ElemCount
	{
		get { return HeroInfoList.Length; }
	}
}
