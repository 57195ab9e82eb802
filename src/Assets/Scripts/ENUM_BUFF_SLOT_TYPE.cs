// 구입한 글로벌 버프의 슬롯 (GlobalBuff.slot: AccountInfo.gBuffArray 의 번호).
// 0 은 길드 버프, 3 은 확성기 (개수, WebProtocol_MainLobbyCall). 세 버프의 사용 여부는 AdFresca 의
// 5, 6, 7 번 값으로 보낸다 (WebProtocol_ShopBuy: CheckGlobalBuffCool(1), (2), (4)).
public enum ENUM_BUFF_SLOT_TYPE
{
    BST_BUFF1 = 1,
    BST_BUFF2 = 2,
    BST_BUFF3 = 4,
}
