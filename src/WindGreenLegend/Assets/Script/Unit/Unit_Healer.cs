using UnityEngine;
using System.Collections;

// 보조(힐) 유닛: 아군을 치료하고 (Heal), 치료할 아군이 없으면 적을 공격한다 (AIController_Healer).
public class Unit_Healer : Unit
{
	protected override void InitAIController()
	{
		AICtrl = gameObject.AddComponent(typeof(AIController_Healer)) as AIController;
	}

	// 체력 비율이 LowerHP 보다 낮은 아군 중 체력 비율이 가장 낮은 유닛.
	public override Unit FindHealTarget(float LowerHP)
	{
		Unit ret = null;
		float fMinRate = LowerHP;

		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if(ut.GetTeamIndex() != GetTeamIndex() || ut.bIsDied || ut.bCreature == false || ut.AreaIndex != AreaIndex)
				continue;

			float fRate = ut.GetHPRate();
			if(fRate < fMinRate)
			{
				fMinRate = fRate;
				ret = ut;
			}
		}

		return ret;
	}

	// 실제 공격: 대상이 아군이면 공격력만큼 치료한다 (여러 타로 나뉘는 공격이면 한 타 만큼).
	public override void Attack()
	{
		if(TargetUnit == null)
			return;

		if(TargetUnit.GetTeamIndex() != GetTeamIndex())
		{
			base.Attack();
			return;
		}

		if(IsInAttackRange(TargetUnit) == false || TargetUnit.bIsDied)
			return;

		if(Res_Creature.Sound_Attack != string.Empty)
			Singleton<SoundManager>.instance.Active(this.gameObject, Res_Creature.Sound_Attack);

		double fAmount = GetAttackLevel();
		bool bIsCritical = Utility.Math.IsInRandom(GetCriticalRate(), Utility.Math.rrrrrr);
		if(bIsCritical)
			fAmount *= GetCriticalDamageRate();
		if(Res_Creature.AtkFrequency > 1f)
			fAmount /= Res_Creature.AtkFrequency;

		if(TargetUnit.HealEffTime < Time.time)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(1014, TargetUnit.gameObject);
			eff.PlayEffect(TargetUnit.transform.localPosition);
			TargetUnit.HealEffTime = Time.time + 1.3f;
		}

		TargetUnit.HealHP(this, fAmount, bIsCritical, null);
	}
}
