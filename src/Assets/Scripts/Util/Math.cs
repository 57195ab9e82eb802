using UnityEngine;

namespace Utility
{
    /// <summary>
    /// 게임 수치 계산: 확률, 능력치 성장, 데미지 공식의 상수, 베지어 곡선.
    /// </summary>
    public class Math
    {
        // 확률은 천분율 (IsInRandom 의 기본 범위).
        public static int rrrrrr = 1000;

        // 방어 레벨 보정: 공격이 방어보다 높으면 (공격 - 방어) + 방어 / fffffff.
        public static float fffffff = 19f;

        // 데미지 편차 범위 (최소, 최대 배율).
        public static float fmmmmn = 0.9f;
        public static float fmmmma = 1.1f;

        // 공격 타입이 방어 타입에 유리할 때 / 불리할 때의 배율.
        public static float fuu = 1.25f;
        public static float fdd = 0.75f;

        // 능력치 성장: 레벨당 기본치의 10%, 강화 1당 3% (장비 강화와 같은 비율), 2차 전직은 20%.
        public const float LevelGrowRate = 0.1f;
        public const float EnchantGrowRate = 1.03f;
        public const float Transcend2ndRate = 1.2f;

        private static System.Random random = new System.Random();

        public static void Init()
        {
            random = new System.Random();
        }

        /// <summary>
        /// fRate / iMax 의 확률로 true.
        /// </summary>
        public static bool IsInRandom(float fRate, int iMax = 1000)
        {
            if (fRate <= 0f)
                return false;

            return random.Next(0, iMax) < fRate;
        }

        /// <summary>
        /// 레벨, 강화, 2차 전직을 반영한 능력치.
        /// </summary>
        public static float GetCalcStat(float fStat, float fLevel, float fEnchant = 0f, bool b2ndTranscend = false)
        {
            float fResult = fStat * (1f + (Mathf.Max(1f, fLevel) - 1f) * LevelGrowRate);

            if (fEnchant > 0f)
                fResult *= Mathf.Pow(EnchantGrowRate, fEnchant);

            if (b2ndTranscend)
                fResult *= Transcend2ndRate;

            return fResult;
        }

        /// <summary>
        /// 3차 베지어 곡선 (시작점, 제어점 2개, 끝점) 위의 t 위치.
        /// </summary>
        public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1f - t;

            return p0 * (u * u * u)
                + p1 * (3f * u * u * t)
                + p2 * (3f * u * t * t)
                + p3 * (t * t * t);
        }

        /// <summary>
        /// 유닉스 시간 (초).
        /// </summary>
        public static long ConvertToTimestamp(System.DateTime value)
        {
            System.TimeSpan span = value.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return (long)span.TotalSeconds;
        }
    }
}
