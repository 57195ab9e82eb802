/*
 * Shows one level-up reward: the level above a localized caption, the item icon, and either an
 * amount or the item name. Awake caches the widgets, and SetData lays them out according to item
 * type.
 */
using UnityEngine;

public class UILevelRewardItem : MonoBehaviour {

	UILabel LbItemName;					// 보상 아이템 이름.
	UILabel LbLevel;					// 보상을 줄 레벨 표시 텍스트.
	UISprite SpItemIcon;				// 보상 아이템 아이콘.

	// Use this for initialization
	void Awake() {
		LbLevel = transform.FindChild("LB_Level").GetComponent<UILabel>();
		LbItemName = transform.FindChild("SP_ItemBG/LB_ItemName").GetComponent<UILabel>();
		SpItemIcon = transform.FindChild("SP_ItemBG/SP_ItemIcon").GetComponent<UISprite>();
	}

	public void SetData(int InLevel, ItemRes InInfo)
	{
		Utility.Game.stringBuilder.Length = 0;
		// The number comes first, then a newline, so level 10 shows as 10 above the caption.
		Utility.Game.stringBuilder.AppendFormat("{0}\n", InLevel);
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("LevelText"));
		LbLevel.text = Utility.Game.stringBuilder.ToString();
		SpItemIcon.spriteName = InInfo.ItemIconName;

		Utility.Game.stringBuilder.Length = 0;
		switch (InInfo.ItemType)
		{
			// Gold, Key and Crystal show an amount such as x500 in a larger, left-pivoted label,
			// with the label and icon moved to fit.
			case ItemRes.EItemType.Gold:
			case ItemRes.EItemType.Key:
			case ItemRes.EItemType.Crystal:
				{
					Utility.Game.stringBuilder.AppendFormat("x{0}", InInfo.Amount);
					
					LbItemName.pivot = UIWidget.Pivot.Left;
					LbItemName.transform.localPosition = new Vector3(	70, -27, 0 );
					SpItemIcon.transform.localPosition = new Vector3(	24, -5, 0 );
					
					LbItemName.transform.localScale = new Vector3( 0.4f, 0.4f, 1F );
					LbItemName.text = Utility.Game.stringBuilder.ToString();
				}
				break;
			// All other types show the item name centred, at a smaller scale.
			default:
				{
					LbItemName.pivot = UIWidget.Pivot.Center;
					LbItemName.transform.localPosition = new Vector3(84, -26, 0);
					SpItemIcon.transform.localPosition = new Vector3(4, -5, 0);

					LbItemName.transform.localScale = new Vector3( 0.3f, 0.3f, 1F );
					LbItemName.text = InInfo.ItemName;
				}
				break;
		}

		// The shared builder is cleared so the next user starts empty.
		Utility.Game.stringBuilder.Length = 0;
	}
}
