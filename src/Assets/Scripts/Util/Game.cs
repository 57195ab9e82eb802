using System;
using System.Text;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// 게임 공용 값과 도움 함수.
    /// 서버가 정해 주는 값 (WebProtocol_StartLoadInfo / WebProtocol_ValueState 가 채운다), 화면 표시용 변환,
    /// 그리고 다른 파일의 partial 부분: 리소스 관련 (Game_Res.cs), 문자열 (Game_Text.cs), 전투 공식 (Game_Battle.cs).
    /// </summary>
    public partial class Game
    {
        public enum ELanguage
        {
            Jp,
        }

        // 아이템 능력치 종류 (서버의 stat1_type / stat2_type 값).
        public enum EItemStatus
        {
            Attack = 1,
            Defence,
            HP,
            HPRegen,
            AttackSpeed,
            Critical,
            CriticalRate,
            Dodge,
            BloodSuck,
            Fightback,
        }

        // 결제 종류 (서버에 purchase_type 으로 보낸다).
        public enum EPurcahseType
        {
            Normal,
            Package,
            Monthly,
        }

        public static StringBuilder stringBuilder = new StringBuilder();
        public static StringBuilder stringBuilder2 = new StringBuilder();

        public static ELanguage LanguageConfig = ELanguage.Jp;

        // 멘토/멘티 기능 사용.
        public static bool UseMentee = true;

        // 시간 없음 (친구 하트 보낸 시간 등).
        public static readonly DateTime DEFAULT_DATE_TIME = new DateTime(1, 1, 1, 12, 0, 0);

        public const int ITEM_ENCHANT_MAX = 7;

        // 길드 주간 점수는 점수 높은 길드원 이만큼의 합.
        public const int GUILD_RAID_SCORE_CAL_COUNT_MAX = 20;

        public const string DefaultRacialSkillIconName = "Racial_Skill";
        public const string DefaultHeroSkillIconName = "Hero_Skill";
        public const string DefaultHeroSkillIconName_LevelUP = "Hero_Skill_LevelUP";

        // 스토리 모드: 액트 하나에 맵 3개, 챕터 하나에 액트 7개.
        public const int MapNumPerAct = 3;
        public const int ActNumPerChapter = 7;

        #region 서버가 정해 주는 값
        public static int AutoRestartLevel = 0;
        public static int GuideLastStage = 0;
        public static int DefenceGold = 0;

        public static int BattleHeroMeleeRate = 0;
        public static int BattleHeroRangeRate = 0;
        public static int BattleHeroMeleeSeconds = 0;
        public static int BattleHeroRangeSeconds = 0;

        public static int ArenaHeroMeleeRate = 0;
        public static int ArenaHeroRangeRate = 0;
        public static int ArenaHeroMeleeSeconds = 0;
        public static int ArenaHeroRangeSeconds = 0;
        #endregion

        #region 표시
        // 로비 화면의 등급 별 스프라이트. 2차 전직은 따로.
        public static string GetSpNameByGradeInLobby(float fGrade, bool b2ndTranscend = false)
        {
            return string.Format(b2ndTranscend ? "HeroStar{0:D2}_T" : "HeroStar{0:D2}", (int)fGrade);
        }

        // 전투 화면의 등급 별 스프라이트.
        public static string GetSpNameByGradeInBattle(float fGrade, bool b2ndTranscend = false)
        {
            return string.Format(b2ndTranscend ? "BattleStar{0:D2}_T" : "BattleStar{0:D2}", (int)fGrade);
        }

        // 아이템 등급 바탕.
        public static string GetSpNameByItemGradeBG(int iGrade)
        {
            return string.Format("Hero_base0{0}", iGrade);
        }

        // 1234567 -> 1,234,567
        public static string GetNumberDisplayFormat(string strNumber)
        {
            long lNumber;
            if (long.TryParse(strNumber, out lNumber) == false)
                return strNumber;

            return lNumber.ToString("#,##0", System.Globalization.CultureInfo.InvariantCulture);
        }

        // 주기 iCycleSeconds 중 iPassedSeconds 가 지났을 때 남은 시간 "mm:ss".
        public static string GetRemainedTimeFormat(int iPassedSeconds, int iCycleSeconds)
        {
            int iRemained = Mathf.Max(0, iCycleSeconds - iPassedSeconds);
            return string.Format("{0:D2}:{1:D2}", iRemained / 60, iRemained % 60);
        }
        #endregion

        #region 스토리 모드
        // 맵 번호 (1부터) 의 액트 번호 (1부터).
        public static int GetActIndex(int iMapIndex)
        {
            return (iMapIndex - 1) / MapNumPerAct + 1;
        }

        // 맵 번호 (1부터) 의 챕터 번호 (0부터).
        public static int GetChapterIndex(int iMapIndex)
        {
            return (iMapIndex - 1) / (MapNumPerAct * ActNumPerChapter);
        }
        #endregion

        // 영웅 강화 최대치: 초월 전 5, 1차 초월 8, 2차 초월 5.
        public static int GetHeroMaxEnchant(int iTranscend)
        {
            if (iTranscend >= 2)
                return 5;
            if (iTranscend >= 1)
                return 8;
            return 5;
        }

        // 영문, 한글, 숫자로만 된 이름인지.
        public static bool FilterCharacter_EnKrNumber(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c >= 'a' && c <= 'z') continue;
                if (c >= 'A' && c <= 'Z') continue;
                if (c >= '0' && c <= '9') continue;
                if (c >= '\uAC00' && c <= '\uD7A3') continue;   // 한글 음절
                if (c >= '\u3131' && c <= '\u318E') continue;   // 한글 자모
                return false;
            }
            return true;
        }

        #region Transform
        // 자식 전체에서 이름으로 찾는다.
        public static Transform FindTransformRecursively(Transform parent, string name)
        {
            if (parent == null)
                return null;

            if (parent.name == name)
                return parent;

            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindTransformRecursively(parent.GetChild(i), name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void SetLayerRecursively(GameObject go, int layer)
        {
            if (go == null)
                return;

            go.layer = layer;

            Transform tr = go.transform;
            for (int i = 0; i < tr.childCount; i++)
                SetLayerRecursively(tr.GetChild(i).gameObject, layer);
        }
        #endregion
    }
}
