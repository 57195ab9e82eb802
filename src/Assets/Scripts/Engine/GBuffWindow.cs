using UnityEngine;

/// <summary>
/// 글로벌 버프 창. 버프 종류 번호는 AccountInfo.gBuffArray 의 슬롯 번호다 (0 길드 버프, 1 ~ 3 구입한 버프, 4 자동 전투).
/// </summary>
public class GBuffWindow : MonoBehaviour
{
	public enum GBuffEffectType
	{
		eGuildBuff = 0,
		eBuff1,			// ENUM_BUFF_SLOT_TYPE.BST_BUFF1
		eBuff2,			// BST_BUFF2
		eBuff3,			// BST_BUFF3
		eAutoBattle,	// 자동 전투
	}
}
