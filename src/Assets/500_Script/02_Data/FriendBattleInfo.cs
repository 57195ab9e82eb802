using UnityEngine;

// 전투에 데려가는 친구 용병과 그 장비
public class FriendBattleInfo
{
	string			friendUID;

	public HeroInfo			heroInfo;
	public EquipmentInfo	WeaponInfo;
	public EquipmentInfo	ArmorInfo;
	public EquipmentInfo	AccessoryInfo;

	public FriendBattleInfo(string FriendUID)
	{
		friendUID = FriendUID;
	}

	public string FriendUID
	{
		get { return friendUID; }
	}
}
