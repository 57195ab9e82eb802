/// <summary>
/// 전투 결과창. 모드마다 (일반, 영웅대전, 아레나, 타워디펜스, 무한의 탑, 요일던전, 유적) 하나씩 구현하고
/// UIBattleMsg_Base 가 모드에 맞는 것을 골라 GameController 에 넘긴다.
/// </summary>
public interface IUIBattleResult
{
	void InitUI(GameController InGC);

	// 획득한 영웅/아이템/기타 보상.
	void SetTakeHero(HeroInfo hInfo);
	void SetTakeItem(EquipmentInfo item);
	void SetTakeETC(string IconName, int amount);

	// 점수 (대전 점수, 타워 디펜스 시간/포인트, 아레나 처치 수).
	void SetTakeBattlePoint(int OldPoint, int NewPoint);
	void SetTowerTimeTitle(string time);
	void SetTowerPointTitle(double point);
	void SetArenaKillCount(int iIndex, int KillCount);

	void BattleEnd(bool bInWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0);
	void HideObject();

	// 뒤로가기 키를 처리했으면 true.
	bool PressBackKey();
}
