using UnityEngine;
using System;

// 우편함의 메시지 한 통
public class MessageInfo
{
	// 받을 때 필요한 처리 (영웅/아이템은 인벤토리 여유를 본다)
	public enum EObjectType
	{
		None,			// 재화 (골드, 보석, 열쇠 ...): 한꺼번에 받을 수 있다
		Heart,
		Item,
		Hero,
		UnknownObj,
	}

	public string		UID			= string.Empty;
	public int			Category;
	public string		SenderInfo	= string.Empty;
	public int			ItemIndex;
	public string		MsgBody		= string.Empty;
	public TimeSpan		CoolTime;	// 받을 수 있는 남은 시간
	public EObjectType	ObjType;
}
