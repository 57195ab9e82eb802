// 글로벌 버프 슬롯 (GlobalBuff.slot: AccountInfo.gBuffArray 의 번호).
public enum ENUM_BUFF_SLOT_TYPE
{
    BST_BUFF1 = 0,
    BST_BUFF2 = 1,
    BST_BUFF3 = 2,
}
