// 글로벌 버프 슬롯 (GlobalBuff.slot: AccountInfo.gBuffArray 의 번호, 0 은 길드 버프; GBuffInfo.slotNum 과 같은 번호).
public enum ENUM_BUFF_SLOT_TYPE
{
    BST_BUFF1 = 1,
    BST_BUFF2 = 2,
    BST_BUFF3 = 3,
}
