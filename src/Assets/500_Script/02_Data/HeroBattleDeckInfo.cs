using UnityEngine;

// 아레나(영웅전) 부대: AccountInfo.EPartyIndex.Arena 칸, 7인용 아레나 (SceneController.EBattleMode.Arena7)
public class HeroBattleDeckInfo : DeckInfo
{
	public HeroBattleDeckInfo()
		: base(7)
	{
	}
}
