/*
 * Builds the arena pre-battle banner. InitUI fills the ally side from the account: level, nickname
 * and shared hero icon, plus the rank from WebProtocol_ArenaEnter except in Friend7vs7. It also
 * fills seven UIArenaPartyButton slots. The enemy side comes from WebProtocol_ArenaStart when that
 * protocol exists. PlayArenaBattleInfo then starts a coroutine that slides the panel in, holds it,
 * slides it out and posts a start message through BattleMsg, which must already be set by InitUI.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class UIBattleArenaStartInfo : MonoBehaviour
{
	GameController GC;

	UIBattleMsg_Base BattleMsg;

	StringBuilder sb = new StringBuilder();


	/// <summary>
	/// Seven slots per side, bound to children ArenaParty00 to ArenaParty06.
	/// </summary>
	UIArenaPartyButton[] AllyParty = new UIArenaPartyButton[7];
	UIArenaPartyButton[] EnemyParty = new UIArenaPartyButton[7];

	struct SBattleUnitInfo
	{
		public UISprite UserImg;
		public UILabel LbUserName;
		public UILabel LbUserRank;

		public SBattleUnitInfo(Transform TrParent)
		{
			LbUserName	= TrParent.FindChild("LbAllyName").GetComponent<UILabel>();
			LbUserRank	= TrParent.FindChild("LbRankPer").GetComponent<UILabel>();

			UserImg = TrParent.FindChild("SpAllyPhoto").GetComponent<UISprite>();
		}
	};

	SBattleUnitInfo AllyInfo;
	SBattleUnitInfo EnemyInfo;

	public void InitUI(GameController InGC, UIBattleMsg_Base InBattleMsg)
	{
		GC = InGC;
		BattleMsg = InBattleMsg;

		// [AllyInfo]
		AllyInfo = new SBattleUnitInfo( transform.FindChild("Panel_Party/AllyInfo") );
		
		// This produces text such as "LV12 Name".
		sb.AppendFormat("LV{0} {1}",
			Singleton<AccountInfo>.instance.Account.Level,
			Singleton<AccountInfo>.instance.Account.NickName);

		AllyInfo.LbUserName.text = sb.ToString();
		sb.Length = 0;

		ResCreature res_creature = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
		if (null != res_creature)
		{
			AllyInfo.UserImg.spriteName = res_creature.IconName;
		}
		else
		{
			AllyInfo.UserImg.spriteName = string.Empty;
		}

		// Friend7vs7 blanks the rank text but leaves the label active.
		if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
		AllyInfo.LbUserRank.text = string.Empty;
		else
		{
			WebProtocol_ArenaEnter res = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
			// The localized format receives Rank as {0} and RankPer as {1}.
			sb.AppendFormat(Localization.Get("HeroBattleUserRank"),
				res.Rank,
				res.RankPer);

			AllyInfo.LbUserRank.text = sb.ToString();
			sb.Length = 0;
		}

		for( int i=0; i<AllyParty.Length; ++i )
		{
			// The zero-padded, zero-based index yields ArenaParty00 for the first slot.
			sb.AppendFormat("Panel_Party/ArenaParty{0:D2}", i);
			AllyParty[i] = transform.FindChild( sb.ToString() ).GetComponent<UIArenaPartyButton>();
			sb.Length = 0;

			// This panel is passed as the parent that receives the buttons' SendMessage calls.
			AllyParty[i].InitUI( gameObject, i );

			HeroInfo inInfo = Singleton<AccountInfo>.instance.GetHero(4, i);
			AllyParty[i].SetHeroData(inInfo);
		}
		// [~AllyInfo]

		// [Enemy]
		WebProtocol_ArenaStart resEnemy = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
		// When the protocol is null, the enemy side is left as authored.
		if (null != resEnemy)
		{
			EnemyInfo = new SBattleUnitInfo( transform.FindChild("Panel_EnemyParty/EnemyInfo") );

			sb.AppendFormat("LV{0} {1}", resEnemy.EnemyLevel, resEnemy.EnemyNickName);
			EnemyInfo.LbUserName.text = sb.ToString();
			sb.Length = 0;

			res_creature = ResouceManager.instance.GetRes(resEnemy.EnemyURL);
			if (null != res_creature)
			{
				EnemyInfo.UserImg.spriteName = res_creature.IconName;
			}
			else
			{
				EnemyInfo.UserImg.spriteName = string.Empty;
			}

			if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
			{
				EnemyInfo.LbUserRank.text = string.Empty;
			}
			else
			{
				sb.AppendFormat(Localization.Get("HeroBattleUserRank"),
					resEnemy.EnemyRank,
					resEnemy.EnemyRankPer);

				EnemyInfo.LbUserRank.text = sb.ToString();
				sb.Length = 0;
			}

			for (int i = 0; i < EnemyParty.Length; ++i)
			{
				sb.AppendFormat("Panel_EnemyParty/ArenaParty{0:D2}", i);
				EnemyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
				sb.Length = 0;

				EnemyParty[i].InitUI(gameObject, i);

				// EnemyHerosInfo must hold at least seven entries; a null entry hides that slot's
				// icon through SetHeroData.
				HeroInfo inInfo = resEnemy.EnemyHerosInfo[i];
				EnemyParty[i].SetHeroData(inInfo);
			}
		}
		// [~Enemy]
	}

	public void PlayArenaBattleInfo( float MaxTime ,bool bIsFriendBattle)
	{
		StartCoroutine( AnimMsgRightToLeft( MaxTime, bIsFriendBattle ) );
	}

	/// <summary>
	/// If the panel starts at x of 5 or more, it slides in from 800 to 0 over MoveTime, holds for
	/// WaitTime, and then slides to -800 over MoveTime. With MaxTime 10, that is 1 s in, 9 s held
	/// and 1 s out. A start below 5 skips the slide-in.
	/// </summary>
	IEnumerator AnimMsgRightToLeft( float MaxTime, bool bIsFriendBattle )
	{
		bool bWait = false;
		Vector3 Pos = transform.localPosition;
		float StartTime = Time.time;
		float MoveTime = MaxTime * 0.1f;
		float WaitTime = MaxTime * 0.9f;
		gameObject.SetActive( true );

		while( true )
		{
			float time = Time.time - StartTime;
			// An x below 5 marks the end of the slide-in and switches to the hold-then-exit phase.
			if (Pos.x < 5)
			{
				if (false == bWait)
				{
					yield return new WaitForSeconds( WaitTime );

					bWait		= true;
					StartTime	= Time.time;
					// Resetting the clock makes the exit slide start from t = 0.
					time		= Time.time - StartTime;

					Pos.x		= 0;
					transform.localPosition = Pos;
				}

				// Mathf.Lerp clamps t to [0, 1], so x settles at exactly -800, which satisfies the
				// exit check.
				Pos.x = -1f * Mathf.Lerp( 0, 800, time / MoveTime );
			}
			else
			{
				Pos.x = Mathf.Lerp(800, 0, time / MoveTime);
			}

			transform.localPosition = Pos;

			if (Pos.x < -795f)
			{
				gameObject.SetActive(false);

				// Friend battles and arena battles use different start message keys.
				if(bIsFriendBattle)
				BattleMsg.WinMesssage(Localization.Get("FriendMode7Start"));
				else
				BattleMsg.WinMesssage(Localization.Get("ArenaModeStart"));
				break;
			}

			// Steps about every 0.02 s, roughly 50 updates per second.
			yield return new WaitForSeconds(0.02f);
		}
	}
}
