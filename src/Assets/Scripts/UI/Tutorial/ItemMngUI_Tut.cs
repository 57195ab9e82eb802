using UnityEngine;

/// <summary>
/// 튜토리얼2 (아이템 진화, 아이템 제련) 동안의 아이템 관리 화면. ItemMngUI 를 끄고 그 자리에 붙는다.
/// 아이템 정보 창을 열어 배울 기능의 버튼(진화: BT_ItemSum, 제련: BT_ItemSmelt)만 누를 수 있게 하고 다음 단계로 넘긴다.
/// 닫으면 ItemMngUI 를 다시 켜고 스스로를 지운다.
/// </summary>
public class ItemMngUI_Tut : MainUIParent
{
	GameObject PnGradation;
	GameObject PnItemPopup;
	UIButton BtEvolution;
	UIButton BtSmelt;
	UIButton BtDivide;

	public void OpenUI()
	{
		PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		PnItemPopup = transform.FindChild("Item_AnchorCenter/PN_ItemPopup").gameObject;
		BtEvolution = PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemSum").GetComponent<UIButton>();
		BtSmelt = PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemSmelt").GetComponent<UIButton>();
		BtDivide = PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemDivide").GetComponent<UIButton>();

		PopupUI_Tutorial.eTutorialStep step = (PopupUI_Tutorial.eTutorialStep)((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1);

		BtEvolution.isEnabled = (step == PopupUI_Tutorial.eTutorialStep.ItemEvolution);
		BtSmelt.isEnabled = (step == PopupUI_Tutorial.eTutorialStep.ItemSmelt);
		BtDivide.isEnabled = false;

		PnGradation.SetActive(true);
		PnItemPopup.SetActive(true);

		// 다음 스텝
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public override void OnCloseUI()
	{
		// 다음 스텝
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

		PnItemPopup.SetActive(false);
		PnGradation.SetActive(false);

		ItemMngUI itemMngUI = gameObject.GetComponent<ItemMngUI>();
		itemMngUI.enabled = true;

		gameObject.SetActive(false);
		enabled = false;

		Destroy(this);
	}
}
