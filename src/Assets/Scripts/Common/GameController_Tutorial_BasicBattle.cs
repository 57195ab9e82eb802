using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 튜토리얼 기본 전투. 적은 맵의 스폰 데이터에서 웨이브 (Wave) 별로 무리를 이루고,
/// 첫 무리 (0) 는 구역과 함께 나오고, 다음 무리는 튜토리얼 단계 (TutorialStep_DragTargetAttack, ...) 가
/// 부를 때 무리 번호 (EnemyIndex) 로 나온다.
/// </summary>
public class GameController_Tutorial_BasicBattle : GameController
{
	protected override void Init()
	{
		base.Init();

		PopupUI_Tutorial.SetGameController(this);
	}

	protected override IEnumerator BattleBegin()
	{
		if (CurrentArea == 1 && PopupUI_Tutorial.IsTutorial()
			&& Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Summon)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}

		yield return StartCoroutine(base.BattleBegin());
	}

	// 나와 있는 적만 전투 구역으로 보낸다. 다음 무리는 튜토리얼 단계가 부른다 (SpawnEnemy).
	protected override void UpdateCurrentAreaEnemies(AreaTrigger at)
	{
		if (at == null)
		{
			return;
		}

		for (int i = 0; i < Enemies.Count; i++)
		{
			Unit ut = Enemies[i];
			if (ut.AreaIndex != CurrentArea || ut.IsSpawned == false || ut.bIsDied)
			{
				continue;
			}

			if (ut.AICtrl.bActiveState == true && ut.AICtrl.state == AIController.State.Wait)
			{
				Vector3 pos = at.transform.position;
				pos.y = ut.GetFeetPosition().y;

				ut.SetDestination(pos);
				ut.AICtrl.ChangeState(AIController.State.MoveToBattleArea, false);
			}
		}
	}

	bool IsTutorialEnemy(Unit ut, int iEnemyIndex)
	{
		return ut.AreaIndex == CurrentArea && ut.Wave == iEnemyIndex;
	}

	// 무리를 내보낸다.
	public void SpawnEnemy(int iEnemyIndex)
	{
		CurrentWave = iEnemyIndex;
		CurrentWaveStartTime = Time.time;

		for (int i = 0; i < Enemies.Count; i++)
		{
			Unit ut = Enemies[i];
			if (IsTutorialEnemy(ut, iEnemyIndex) == false || ut.IsSpawned || ut.bIsDied)
			{
				continue;
			}

			ut.Spawn(true);
			AddUnitCurrentArea(ut);
		}
	}

	// 무리 중 살아 있는 적 (모두 죽었으면 첫 적).
	public Unit GetEnemyTutorial(int iEnemyIndex)
	{
		Unit first = null;
		for (int i = 0; i < Enemies.Count; i++)
		{
			Unit ut = Enemies[i];
			if (IsTutorialEnemy(ut, iEnemyIndex) == false)
			{
				continue;
			}

			if (ut.IsSpawned && ut.bIsDied == false)
			{
				return ut;
			}

			if (first == null)
			{
				first = ut;
			}
		}

		return first;
	}

	// 무리 중 나온 적이 내 유닛의 시야 안에 들어왔는가.
	public bool IsEnterBattleArea(int iEnemyIndex)
	{
		for (int i = 0; i < Enemies.Count; i++)
		{
			Unit enemy = Enemies[i];
			if (IsTutorialEnemy(enemy, iEnemyIndex) == false || enemy.IsSpawned == false || enemy.bIsDied)
			{
				continue;
			}

			for (int j = 0; j < MyUnits.Count; j++)
			{
				if (MyUnits[j].bIsDied == false && MyUnits[j].IsInSiteRange(enemy))
				{
					return true;
				}
			}
		}

		return false;
	}

	// 무리가 모두 죽었는가.
	public bool CheckAllDied(int iEnemyIndex)
	{
		for (int i = 0; i < Enemies.Count; i++)
		{
			if (IsTutorialEnemy(Enemies[i], iEnemyIndex) && Enemies[i].bIsDied == false)
			{
				return false;
			}
		}

		return true;
	}
}
