using UnityEngine;

/// <summary>
/// 글로벌 버프 창. 버프 종류 번호는 AccountInfo.gBuffArray 의 슬롯 번호다.
/// </summary>
public class GBuffWindow : MonoBehaviour
{
	public enum GBuffEffectType
	{
		eBuff1 = 0,		// ENUM_BUFF_SLOT_TYPE.BST_BUFF1
		eBuff2,			// BST_BUFF2
		eBuff3,			// BST_BUFF3
		eMegaphone,		// 확성기 (개수)
		eAutoBattle,	// 자동 전투
	}
}
