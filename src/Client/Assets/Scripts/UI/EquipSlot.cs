// 영웅의 장비 칸. 번호는 EquipmentInfo.EEquipSlot 과 같다.
public enum EquipSlot
{
	Weapon = EquipmentInfo.EEquipSlot.Weapon,
	Armor = EquipmentInfo.EEquipSlot.Armor,
	Access = EquipmentInfo.EEquipSlot.Acces,
}
