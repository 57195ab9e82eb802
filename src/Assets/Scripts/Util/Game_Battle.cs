using UnityEngine;

namespace Utility
{
    /// <summary>
    /// 전투 공식: 기본 데미지 (GetBasicD), 공격 (AAA), 피격 (TTT), 회복 (HHH).
    /// 공격과 회복의 최대/최소값은 해킹 검사 (Unit.CheckDamagePoint) 와 전투 결과 전송 (max_our_damaged, max_our_healed) 에 쓴다.
    /// </summary>
    public partial class Game
    {
        /// <summary>
        /// 공격자가 대상에게 주는 기본 데미지: 공격 레벨과 (관통을 뺀) 방어 레벨, 편차, 공격/방어 타입 상성.
        /// </summary>
        public static float GetBasicD(Unit Attacker, Unit Victim)
        {
            float fDefLevel = Victim.GetDefLevel();
            fDefLevel = Mathf.Max(1.0f, fDefLevel - fDefLevel * Attacker.GetTargetDefLevelRate());

            float fDamage = Attacker.GetAttackLevel();
            if (fDamage > fDefLevel)
            {
                // 평균 데미지가 공격 레벨에 치우치지 않도록
                fDamage = (fDamage - fDefLevel) + (fDefLevel / Math.fffffff);
            }
            else
            {
                float fProbability = fDamage / fDefLevel;
                fDamage = Mathf.Pow(fDefLevel / Math.fffffff, fProbability);
            }

            fDamage *= Random.Range(Math.fmmmmn, Math.fmmmma);

            // 공격 타입과 방어 타입의 상성
            if (Attacker.AttackType == ResCreature.eAttackType.Melee && Victim.ArmorType == ResCreature.eArmorType.Light ||
                Attacker.AttackType == ResCreature.eAttackType.Piercing && Victim.ArmorType == ResCreature.eArmorType.Medium ||
                Attacker.AttackType == ResCreature.eAttackType.Magic && Victim.ArmorType == ResCreature.eArmorType.Heavy)
            {
                fDamage *= Math.fuu;
            }
            else if (Attacker.AttackType == ResCreature.eAttackType.Melee && Victim.ArmorType == ResCreature.eArmorType.Medium ||
                     Attacker.AttackType == ResCreature.eAttackType.Piercing && Victim.ArmorType == ResCreature.eArmorType.Heavy ||
                     Attacker.AttackType == ResCreature.eAttackType.Magic && Victim.ArmorType == ResCreature.eArmorType.Light)
            {
                fDamage *= Math.fdd;
            }

            return fDamage;
        }

        /// <summary>
        /// 공격: 기본 데미지에 스킬 데미지, 치명타를 더해 한 타 (fFrequency 타 중 하나) 의 데미지를 대상에게 준다.
        /// 대상이 실제로 받은 데미지를 돌려준다.
        /// </summary>
        public static float AAA(GameController GC, Unit Attacker, Unit Victim, Skill sk, float fFrequency)
        {
            if (Attacker == null || Victim == null || Victim.bIsDied)
                return 0f;

            float fDamage = GetBasicD(Attacker, Victim);
            bool IsCritical = false;

            if (sk != null)
                sk.CalcSkillDamage(Attacker, Victim, ref fDamage, ref IsCritical);

            if (IsCritical == false)
                IsCritical = Math.IsInRandom(Attacker.GetCriticalRate(), Math.rrrrrr);

            if (IsCritical)
                fDamage *= Attacker.GetCriticalDamageRate();

            if (fFrequency > 1f)
                fDamage /= fFrequency;

            Attacker.PreAttack(Victim, ref fDamage, ref IsCritical, sk);

            if (fDamage > 0f)
            {
                if (Attacker.MaxDmgPoint.value < fDamage)
                    Attacker.MaxDmgPoint.value = fDamage;
                if (Attacker.MinDmgPoint.value < 0f || Attacker.MinDmgPoint.value > fDamage)
                    Attacker.MinDmgPoint.value = fDamage;

                if (Attacker.GetTeamIndex() == 0 && GameController.MaxDmgPoint < fDamage)
                    GameController.MaxDmgPoint = fDamage;
            }

            Victim.TakeDamage(Attacker, ref fDamage, ref IsCritical, sk);

            if (fDamage > 0f)
                Attacker.PostAttack(Victim, ref fDamage, ref IsCritical, sk);

            return fDamage;
        }

        /// <summary>
        /// 피격: 대상의 버프가 데미지를 바꾸고, 회피와 무적이면 0, 체력을 깎아 0 이하면 죽는다.
        /// 반격 (bFightBack) 으로 받은 데미지는 다시 반격하지 않는다.
        /// </summary>
        public static void TTT(GameController GC, Unit Victim, Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk, bool bFightBack)
        {
            if (Victim.bIsDied)
            {
                fDamage = 0f;
                return;
            }

            Victim.TakeDamage_Buffer(Attacker, ref fDamage, ref bIsCritical, sk);

            // 일반 공격은 피할 수 있다.
            if (sk == null && bFightBack == false && Math.IsInRandom(Victim.GetDodgeRate(), Math.rrrrrr))
                fDamage = 0f;

            if (Victim.bIsInvincible || fDamage < 0f)
                fDamage = 0f;

            double fHP = Victim.fHP - fDamage;
            Victim.fHP = (fHP > 0) ? fHP : 0;

            Singleton<UnitDamageHUDManager>.instance.Active(Victim, fDamage,
                (Victim.GetTeamIndex() == 0) ? UnitDamageHUDManager.UDH_Type.Damage : UnitDamageHUDManager.UDH_Type.Attack,
                bIsCritical);

            if (fHP <= 0)
            {
                Victim.Died();
                if (GC != null)
                    GC.DiedCallback(Attacker, Victim);
                return;
            }

            if (bFightBack == false)
                Victim.PostTakeDamage(Attacker, ref fDamage, ref bIsCritical, sk);
        }

        /// <summary>
        /// 회복: 버프가 양을 바꾸고, 최대 체력까지 채운다.
        /// </summary>
        public static void HHH(GameController GC, Unit Target, Unit Helper, double fAmount, bool bIsCritical, Skill sk)
        {
            if (Target.bIsDied)
                return;

            if (Helper != null)
                Helper.PreHealOwner(Target, ref fAmount, bIsCritical, sk);
            Target.PreHeal(Helper, ref fAmount, bIsCritical, sk);

            if (fAmount <= 0)
                return;

            double fMaxHP = Target.GetMaxHP();
            double fHP = Target.fHP + fAmount;
            Target.fHP = (fHP < fMaxHP) ? fHP : fMaxHP;

            if (Helper != null && Helper.GetTeamIndex() == 0)
            {
                GameController.TotHealCount += 1;
                if (GameController.MaxHealPoint < fAmount)
                    GameController.MaxHealPoint = fAmount;
            }

            Singleton<UnitDamageHUDManager>.instance.Active(Target, (float)fAmount, UnitDamageHUDManager.UDH_Type.Heal, bIsCritical);

            Target.PostHeal(Helper, ref fAmount, bIsCritical, sk);
        }

        /// <summary>
        /// 전투 씬을 떠나기 전에 이펙트와 발사체 풀을 비운다.
        /// </summary>
        public static void PoolClear()
        {
            Singleton<EffectPool>.instance.Clear();
            Singleton<ProjectilePool>.instance.Clear();
        }
    }
}
