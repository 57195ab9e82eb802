/*
 * Serializable record types for game resource tables: effects, projectiles, maps, map tips and
 * experience, enchant rules, skills, creatures, transcend links, chapters, friend rewards and
 * items. Many values are stored as encrypted strings and exposed through properties that decrypt
 * and parse them with Utility.AES.AESDecrypt128. Some use the one-argument form, and others use a
 * key built from a static class key and the record's own encryptedIndex. These properties decrypt
 * again on every read, except the two skill cooldowns, which cache their value in a CryptoFloat.
 * Bad text surfaces as an exception from Int32, Single or Byte Parse.
 */
using UnityEngine;

/// <summary>
/// Pairs an effect index with its resource path; both constructors leave the path empty, and the
/// default one also sets Index to 0.
/// </summary>
[System.Serializable]
public class EffectResData
{
    public int Index;
    public string ResEffectPath;

    public EffectResData()
    {
        Reset();
    }

    public EffectResData(int InIndex)
    {
        Index = InIndex;
        ResEffectPath = string.Empty;
    }

    public void Reset()
    {
        Index = 0;
        ResEffectPath = string.Empty;
    }
}

[System.Serializable]
public class ResProj
{
	/// <summary>
	/// Projectile_Throw checks for MissileThrow to switch to homing flight; every other value
	/// follows the fixed arc there.
	/// </summary>
	public enum eProjType
	{
		Missile,
		Gun,
		Grenade,
		MissileThrow,
		Skyfall,
		Max,
	}
	
	public int				iIndex;
	/// <summary>
	/// The ID fields are effect pool IDs; the projectile classes treat zero or below as no effect
	/// and skip it.
	/// </summary>
	public int				iResourceID;
	
	public int				iResLaunchID;
	public int				iResExpID;
	public int				iResLightID;
	public int				iResTickID;
	
	public eProjType		ProjType;
	
	/// <summary>
	/// Added to the target's radius to form the hit distance for homing throws.
	/// </summary>
	public float			fImpactRadius;
	public float			fProjSpeed;
	/// <summary>
	/// The radius passed to GC.AttackRadius when a non-homing throw lands.
	/// </summary>
	public float			fExplosionRadius;
	/// <summary>
	/// Given in degrees; Projectile_Throw.Init converts it to radians.
	/// </summary>
	public float			fProjThrowAngle;
	/// <summary>
	/// Name of a child transform on the owner's model that Projectile_Bullet uses as the start
	/// point; an empty string makes it start from the given position instead.
	/// </summary>
	public string			FireBoneName;
	public string			Sound_Destroyed;
}

[System.Serializable]
public class ResMapTip
{
	public int			TipID;
	public int			Frequence;
	public string		Description;
};

[System.Serializable]
public class ResMapExp
{
	public int NeedExp;
	public int GoldUpBuff;
	public int DropUpBuff;
};
 
[System.Serializable]
public class ResMap
{
    public string sindex;
    /// <summary>
    /// Parsed from the plain sindex string on every read, with no decryption; non-numeric text
    /// throws FormatException.
    /// </summary>
    public int Index { get { return System.Int32.Parse(sindex); } }
    public int ActIdx;
	public string	MapName;
    public string encryptedSceneName;
    /// <summary>
    /// Decrypted with the one-argument overload on every read; nothing is cached.
    /// </summary>
    public string SceneName { get { return Utility.AES.AESDecrypt128(encryptedSceneName); } }

    #region 복호화
    public string encryptedSpawnIndex;
    public int SpawnIndex { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSpawnIndex)); } }
    #endregion
    
	public int		FirstDropItem;
    public int   RankDrop2;
    public int RankDrop3;
    public int RankDrop4;
    public int RankDrop5;
    public int LinkMap;
	
	public float 	Area1Exp;
	public float 	Area2Exp;
	public float 	Area3Exp;
	public float	AccountExp;
	
	public float 	Area1GoldMin;
	public float 	Area1GoldMax;
	
	public float 	Area2GoldMin;
	public float 	Area2GoldMax;
	
	public float 	Area3GoldMin;
	public float 	Area3GoldMax;

	public int		Area3ItemGroup;

	public float		KeyDecline;
	public float		StaminaDecline;
	
	public string	LoadingImg;
	
	public int 		TipID;
	
	public string MusicName;

    public int NPC_Index;	//게스트 npc
    public int MapEXP;	//던전 클리어시 경험치
};

[System.Serializable]
public class ResHeroEnchantRule
{ 
	public int TargetGrade;
	public int MaterialGrade;
	public int MaterialType;
	public int Rate;
	public int Point;
};

[System.Serializable]
public class ResSkillPrice
{
	public int RelicPrice;
	public int PowderPrice;
	public int EnchantRate;
}

[System.Serializable]
public class ResAntiqueSkill
{
	public ResCreature.eClassType type;
    public string encryptedSkillIndex01;
    public string encryptedSkillIndex02;
    public string encryptedSkillIndex03;
    public string encryptedSkillIndex04;
    public string encryptedSkillIndex05;
    public string encryptedSkillIndex06;

    /// <summary>
    /// There is no empty check here, unlike the ResSkill params, so every slot must decrypt to an
    /// integer.
    /// </summary>
    public int SkillIndex01 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex01)); } }
    public int SkillIndex02 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex02)); } }
    public int SkillIndex03 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex03)); } }
    public int SkillIndex04 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex04)); } }
    public int SkillIndex05 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex05)); } }
    public int SkillIndex06 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex06)); } }
}

[System.Serializable]
public class ResSkillTree
{
    public string encryptedHeroIndex;
    /// <summary>
    /// HeroIndex and the skill slots use the one-argument decrypt, with no per-record key.
    /// </summary>
    public int HeroIndex { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedHeroIndex)); } }
	public int SkillLevel;
    public string encryptedSkillIndex01;
    public string encryptedSkillIndex02;
    public string encryptedSkillIndex03;
    public string encryptedSkillIndex04;
    public string encryptedSkillIndex05;

    public int SkillIndex01 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex01)); } }
    public int SkillIndex02 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex02)); } }
    public int SkillIndex03 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex03)); } }
    public int SkillIndex04 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex04)); } }
    public int SkillIndex05 { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex05)); } }
}

[System.Serializable]
public class ResSkill
{
	public enum eActionType
	{
		Action,
		Summon,
		Stay,
		Auto,
		Race_Stay,
		Boss,
	};

	// ResCreature.GetSkill 의 칸
	public enum eSlotTypes
	{
		Passive,
		Passive_Race,
		Active01,
		Active02,
	};
	
	public enum eBuffType
	{
		None,
		Buff,
		Debuff,
	};

    public string encryptedIndex;
    public int Index { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedIndex)); } }
	public int BulletResID;
	public eBuffType BuffType;
	public string Name;
	public string Sound_Take;
	public string Desc;

    public static string key = "SKILL_KEY_PLACEHOLDER";
    public string encryptedClassName;
    /// <summary>
    /// The key is the class key followed by the record's encryptedIndex text (not the decrypted
    /// Index), so the key for these fields changes with each record's encryptedIndex string.
    /// </summary>
    public string ClassName { get { return Utility.AES.AESDecrypt128(encryptedClassName, ResSkill.key + encryptedIndex); } }
	public eActionType Type;
	public string Sound_Active;

    public string encryptedParam_1;
    /// <summary>
    /// An empty or null field reads as 0 without decrypting; otherwise the text is decrypted and
    /// parsed as a float on each read.
    /// </summary>
    public float Param_1 { get { if (string.IsNullOrEmpty(encryptedParam_1)) return 0.0f; return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedParam_1, ResSkill.key + encryptedIndex)); } }

    public string encryptedParam_2;
    public float Param_2 { get { if (string.IsNullOrEmpty(encryptedParam_2)) return 0.0f; return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedParam_2, ResSkill.key + encryptedIndex)); } }

    public string encryptedParam_3;
    public float Param_3 { get { if (string.IsNullOrEmpty(encryptedParam_3)) return 0.0f; return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedParam_3, ResSkill.key + encryptedIndex)); } }

    public string encryptedParam_4;
    public float Param_4 { get { if (string.IsNullOrEmpty(encryptedParam_4)) return 0.0f; return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedParam_4, ResSkill.key + encryptedIndex)); } }

	public string Sound_EnterBuffer;

    public string encryptedParam_5;
    public float Param_5 { get { if (string.IsNullOrEmpty(encryptedParam_5)) return 0.0f; return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedParam_5, ResSkill.key + encryptedIndex)); } }

    /// <summary>
    /// Cache for the decrypted cooldown, kept out of serialization, so a deserialized record starts
    /// with null here and decrypts on its first read.
    /// </summary>
    [System.NonSerialized]
    private CryptoFloat CryptoCoolTime = null;
    public string encryptedCoolTime;
    public float CoolTime 
    {
        // The first read of a non-empty field decrypts once into CryptoCoolTime; later reads skip
        // decryption and call ReassignValue on the cached object. Changing encryptedCoolTime after
        // that first read therefore does not change the result. An empty field returns 0 and never
        // creates the cache.
        get 
        {
            if (string.IsNullOrEmpty(encryptedCoolTime)) return 0.0f;
            if (CryptoCoolTime == null)
            {
                CryptoCoolTime = new CryptoFloat("Skill_CoolTime");
                CryptoCoolTime.value = System.Single.Parse(Utility.AES.AESDecrypt128(encryptedCoolTime, ResSkill.key + encryptedIndex));
            }
            else
                CryptoCoolTime.ReassignValue();

            return CryptoCoolTime.value; 
        } 
    }
    [System.NonSerialized]
    private CryptoFloat CryptoGlobal_CoolTime = null;
    public string encryptedGlobal_CoolTime;
    public float Global_CoolTime
    {
        // Follows the same caching scheme as CoolTime, with its own CryptoFloat.
        get 
        {
            if (string.IsNullOrEmpty(encryptedGlobal_CoolTime)) return 0.0f;
            if (CryptoGlobal_CoolTime == null)
            {
                CryptoGlobal_CoolTime = new CryptoFloat("Skill_GlobalCoolTime");
                CryptoGlobal_CoolTime.value = System.Single.Parse(Utility.AES.AESDecrypt128(encryptedGlobal_CoolTime, ResSkill.key + encryptedIndex));
            }
            else
                CryptoGlobal_CoolTime.ReassignValue();

            return CryptoGlobal_CoolTime.value; 
        }
    }

    public string IconName;
};

[System.Serializable]
public class ResCreature
{
	public enum eClassType
	{
		/// <summary>
		/// Members carry explicit numbers, with None at -1; serialized records hold these integers,
		/// so changing a number changes what stored data means.
		/// </summary>
		None = -1,
		Melee_Raid = 0,
		Melee_Deal = 1,
		Defense = 2,
		Summon = 3,
		Ranged_Magic = 4,
		Ranged_Piercing = 5,
		Ranged_Explosion = 6,
		Support_Mix = 7,
		Support_Heal = 8,
		Summon_Object = 9,
	};

	public enum eCharacterType
	{
		Character,
		Boss,
		Summon_Object,
		Minion,
		Ward,
		Monster,
		Tower,
		Normal,
		Material,
		TDBoss,
		TDTower,
		Hide,
		EventMaterial,
		EventCharacter,
		StageBoss,
		Chinacharacter,
	};

	public enum eArmorType
	{
		Normal,
		Light,
		Medium,
		Heavy,
		Boss,
	};

	public enum eAttackType
	{
		Normal,
		Melee,
		Piercing,
		Magic,
		Boss,
	};

    /// <summary>
    /// Returns SecondsName once Transcend reaches 2.0 and Name otherwise; e.g. 1.9 gives Name and
    /// 2.0 gives SecondsName.
    /// </summary>
    public string GetHeroName(float Transcend = 0.0f)
    {
		if(Transcend >= 2.0f) {
			return SecondsName;
		}
		return Name;
    }

	public int Area;
	public eCharacterType CharType;
	public string Name;
	public string SecondsName;
	public float Scale;

    public static string key = "CREATURE_KEY_PLACEHOLDER";
    public static string key1 = "CREATURE_KEY1_PLACEHOLDER";
    public string encryptedIndex;
    /// <summary>
    /// Index and GroudID use the one-argument decrypt; the stats below use key + encryptedIndex +
    /// key1.
    /// </summary>
    public int Index { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedIndex)); } }
    #region 복호화
    public string encryptedGroudID;
    public int GroudID { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedGroudID)); } }
    #endregion
    public string ClassName;
	public eClassType Class;
    public string encryptedLevel;
    /// <summary>
    /// Byte.Parse limits Level, Grade and Enchant to 0..255; a larger decrypted number throws
    /// OverflowException.
    /// </summary>
    public byte Level { get { return System.Byte.Parse(Utility.AES.AESDecrypt128(encryptedLevel, key + encryptedIndex + key1)); } }
    public string encyptedGrade;
    public byte Grade { get { return System.Byte.Parse(Utility.AES.AESDecrypt128(encyptedGrade, key + encryptedIndex + key1)); } }

    public string encryptedEnchant;
    public byte Enchant { get { return System.Byte.Parse(Utility.AES.AESDecrypt128(encryptedEnchant, key + encryptedIndex + key1)); } }
    public string encryptedResModelPath;
    public string ResModelPath { get { return Utility.AES.AESDecrypt128(encryptedResModelPath, key + encryptedIndex + key1); } }
    public string encryptedResMtrlPath;
    public string ResMtrlPath { get { return Utility.AES.AESDecrypt128(encryptedResMtrlPath, key + encryptedIndex + key1); } }
	public string Sound_Attack;
    public string encryptedHP;
    public float HP { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedHP, key + encryptedIndex + key1)); } }
    public string encryptedCritcalMultiple;
    public float CritcalMultiple { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedCritcalMultiple, key + encryptedIndex + key1)); } }
	public string Sound_Die;
    public string encryptedCriticalRate;
    public float CriticalRate { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedCriticalRate, key + encryptedIndex + key1)); } }
    public string encryptedAtkSpd;
    public float AtkSpd { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedAtkSpd, key + encryptedIndex + key1)); } }

    public string encryptedAtkFrequency;
    public float AtkFrequency { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedAtkFrequency, key + encryptedIndex + key1)); } }
    public string encryptedMoveSpd;
    public float MoveSpd { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedMoveSpd, key + encryptedIndex + key1)); } }
    public string encryptedAtk;
    public float Atk { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedAtk, key + encryptedIndex + key1)); } }
    public string encryptedBattleMoveSpd;
    public float BattleMoveSpd { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedBattleMoveSpd, key + encryptedIndex + key1)); } }
    public string encryptedSightRange;
    public float SightRange { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedSightRange, key + encryptedIndex + key1)); } }
    public eArmorType ArmorType;
    public string encryptedSightAngle;
    public float SightAngle { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedSightAngle, key + encryptedIndex + key1)); } }
    public eAttackType AtkType;
	public string Sound_Take;
    public string encryptedAtkRange;
    public float AtkRange { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedAtkRange, key + encryptedIndex + key1)); } }
	
    /// <summary>
    /// Reset fills this with five empty names.
    /// </summary>
    public string[] SkillAnims;
    
    public string encryptedDef;
    public float Def { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedDef, key + encryptedIndex + key1)); } }
    public string encryptedAtkAngle;
    public float AtkAngle { get { return System.Single.Parse(Utility.AES.AESDecrypt128(encryptedAtkAngle, key + encryptedIndex + key1)); } }

    public byte AIType;
    public string encryptedProjectileID;
    public int ProjectileID { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedProjectileID, key + encryptedIndex + key1)); } }

    public int Attr;
    public string[] encryptedSkills;
    /// <summary>
    /// An empty or null slot gives -1; otherwise the slot is decrypted with the record key and
    /// parsed. An aIndex outside the array throws IndexOutOfRangeException, and Reset creates five
    /// slots, 0..4.
    /// </summary>
    public int GetSkill(int aIndex)
    { 
        if (string.IsNullOrEmpty(encryptedSkills[aIndex])) return -1;
        else return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkills[aIndex], key + encryptedIndex + key1)); 
    }
    public string IconName;

    /// <summary>
    /// Clears only the fields listed here, so encryptedGroudID, encryptedLevel, encyptedGrade,
    /// encryptedEnchant, Name and the other plain fields keep their values; Class becomes
    /// Melee_Raid and Attr becomes -1.
    /// </summary>
    public void Reset()
    {
        encryptedIndex = string.Empty;
        encryptedResModelPath = string.Empty;
        encryptedResMtrlPath = string.Empty;
        Class = eClassType.Melee_Raid;
        encryptedAtk = string.Empty;
        encryptedDef = string.Empty;
        encryptedHP = string.Empty;
        encryptedCriticalRate = string.Empty;
        encryptedAtkSpd = string.Empty;
        encryptedMoveSpd = string.Empty;
        encryptedBattleMoveSpd = string.Empty;
        encryptedSightRange = string.Empty;
        encryptedAtkRange = string.Empty;
        Attr = -1;
        encryptedSkills = new string[] { string.Empty, string.Empty, string.Empty , string.Empty , string.Empty };

        SkillAnims = new string[5];
        for (int i = 0; i < SkillAnims.Length; ++i) SkillAnims[i] = string.Empty;
    }
};

[System.Serializable]
public class ResHero2ndTranscend
{
	/// <summary>
	/// A single static key with no per-record part, unlike ResSkill and ResCreature.
	/// </summary>
	public static string key = "TRANSCEND_KEY_PLACEHOLDER";
	
    public string encryptedResTargetId;
	public int ResTargetId { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedResTargetId, key)); } }

    public string encryptedResMaterialId;
	public int ResMaterialId { get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encryptedResMaterialId, key)); } }
}


[System.Serializable]
public class ResChapter
{
	public int 	iIndex;
	public int 	iStartAct;
	public int 	iEndAct;
	public string	strDesc;
	public string	strTitle;
}

[System.Serializable]
public class ResFriendReward
{
	public int Type; 
	public int Count; 
	public int MsgType;
};

[System.Serializable]
public class ItemRes
{
	/// <summary>
	/// Each member's value is its position, and serialized records hold those numbers, so inserting
	/// a member shifts the meaning of every later one.
	/// </summary>
	public enum EItemType 
	{
		Weapon,				//무기
		Armor,				//갑옷
		Acces,				//악세서리 
		Hero,				//영웅카드
		Heart,				//영웅쪼가리
		Crystal,			//보석, 캐시아이탬
		Lottery,			//복권
		Magicpowder,		//공략가루
		MessageboxAncientrelic,	//고대유물메세지상자
		Gold,				//골드
		Guildheart,			//길드하트
		Key,				//열쇠
		GlobalBuff,			//버프
		ChangeAccountname,	//닉네임
        ChangeGuildname,	//길드명
        Stamina,			//스태미나
		Hammer,				//강화망치
		DefStone,			//방어속성석
		MeleeStone,			//근거리돌격속성석
		RangedStone,		//원거리공격속성석
		HealStone,			//지원속성석
		RelicTicket,		//고대유물소환
		ExchangeTicket,		//장비교환권
		ChooseStone,		//골라받는강화서
		MedicineAtk,		//공격력강화물약
		MedicineDef,		//방어력강화물약
		MedicineHp,			//생명력강화물약
		Badge,				//명예의뱃지
		CombinePoint,		//조합포인트
		Costume,			//코스튬(의상)
		GuildCoin,			//길드코인
	};

	public enum EShopTab
	{
		Item,
		Cash,
		Gold,
		Stamina,
		Gacha,
		Heart,
	};

    public string sItemID;
    /// <summary>
    /// Parsed from the plain sItemID string on every read, with no decryption.
    /// </summary>
    public int ItemID { get { return System.Int32.Parse(sItemID); } }
	public string ItemName;
	public int RefID;
	public EShopTab ShopTab;
	public EItemType ItemType;
	public float ItemGrade;
	public float Enchant;
	public string ItemIconName;
	public int ShopPriority; //재료아이템 정렬 우선순위
    public int InvenPriority; //인벤토리 정렬 우선순위
	public int Amount;
}
