using UnityEngine;

// 보유 용병 한 명의 정보 (서버의 hero 정보)
public class HeroInfo
{
	public string	UID				= string.Empty;
	public string	OwnerAccountID	= string.Empty;
	public int		ResID;

	// 0: 일반, 1: 강화 전용(Material), 2: 이벤트 용병(EventCharacter), 3: 이벤트 강화 전용(EventMaterial)
	public string	Type			= "0";

	public float	Level;
	public float	Exp;
	public float	Grade;
	public float	Enchant;
	public float	EnchantPoint;
	public int		EnchantScore;
	public float	Transcend;

	// 결과 화면용 이전 값
	public float	PrevLevel;
	public float	PrevExp;
	public float	PrevEnchant;

	public string	WeaponID		= string.Empty;
	public string	ArmorID			= string.Empty;
	public string	AccessoryID		= string.Empty;
	public string	MakeTime		= string.Empty;

	public float	TreeSkillIndex;
	public int		TreeSkillPoint;
	public int		RebirthCount;

	public bool		bIsNew;

	// 2차 초월 용병 (ResCreature.GetHeroName 과 같은 기준)
	public bool Is2ndTranscend
	{
		get { return Transcend >= 2.0f; }
	}

	// 강화 재료로만 쓰는 용병
	public bool IsOnlyEnchant
	{
		get { return Type == "1" || Type == "3"; }
	}
}
