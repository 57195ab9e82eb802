/*
 * Builds the hero-battle pre-battle banner with four slots per side. Each slot is cached as an
 * SPartyElement of sprites and labels rather than a button component. The ally side comes from the
 * account, WebProtocol_HeroBattleEnter and GC.MyUnits. The enemy side comes from
 * WebProtocol_HeroBattleStart and GC.Enemies. In FriendVS mode both rank labels are hidden, and
 * the enemy name and icon come from the friend list instead. PlayHeroBattleInfo runs the same
 * slide-in, hold, slide-out animation and then posts a mode-specific start message through
 * BattleMsg set in InitUI.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class UIBattleHeroStartInfo : MonoBehaviour
{
	GameController GC;

	UIBattleMsg_Base BattleMsg;

	StringBuilder sb = new StringBuilder ();

	/// <summary>
	/// Four slots per side, bound to children Party1 to Party4.
	/// </summary>
	SPartyElement[] AllyParty = new SPartyElement[ 4 ];
	SPartyElement[] EnemyParty = new SPartyElement[4];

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

	struct SPartyElement
	{
		public GameObject	parent;
		public UISprite		UnitImage;
		public UISprite		UnitClass;
		public UISprite		SpGrade;
		public UILabel		LbEnchant;
		public UILabel		LbLevel;

		/// <summary>
		/// Requires all five named children under the slot; a missing one throws when GetComponent
		/// is called on null.
		/// </summary>
		public SPartyElement( Transform TrParent )
		{
			parent			= TrParent.gameObject;
			UnitImage		= TrParent.FindChild("Icon_Unit").GetComponent<UISprite>();
			UnitClass		= TrParent.FindChild("Icon_Class").GetComponent<UISprite>();
			LbEnchant		= TrParent.FindChild("Label_Enchant").GetComponent<UILabel>();
			LbLevel			= TrParent.FindChild("Label_Level").GetComponent<UILabel>();
			SpGrade			= TrParent.FindChild("Icon_Grade").GetComponent<UISprite>();
		}
	};

	SBattleUnitInfo AllyInfo;
	SBattleUnitInfo EnemyInfo;

	public void InitUI(GameController InGC, UIBattleMsg_Base InBattleMsg)
	{
		GC = InGC;
		BattleMsg = InBattleMsg;

		// Its battleInfo is read only outside FriendVS mode.
		WebProtocol_HeroBattleEnter res =
			(WebProtocol_HeroBattleEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter));

		// [AllyInfo]
		AllyInfo = new SBattleUnitInfo( transform.FindChild("Panel_Party/AllyInfo") );
		
		sb.AppendFormat("LV{0} {1}",
			Singleton<AccountInfo>.instance.Account.Level,
			Singleton<AccountInfo>.instance.Account.NickName);
		AllyInfo.LbUserName.text = sb.ToString();
		sb.Length = 0;

		// FriendVS deactivates the rank label entirely rather than blanking its text.
		if (SceneController.Mode == SceneController.EBattleMode.FriendVS)
		{
			AllyInfo.LbUserRank.gameObject.SetActive(false);
		}
		else
		{
			sb.AppendFormat(Localization.Get("HeroBattleUserRank"),
				res.battleInfo.Rank,
				res.battleInfo.RankPer);

			AllyInfo.LbUserRank.text = sb.ToString();
			sb.Length = 0;
		}

		ResCreature res_creature = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
		if (null != res_creature)
		{
			AllyInfo.UserImg.spriteName = res_creature.IconName;
		}
		else
		{
			AllyInfo.UserImg.spriteName = string.Empty;
		}

		for( int i=0; i<AllyParty.Length; ++i )
		{
			// The index is unpadded and one-based, so slots are named Party1 to Party4.
			sb.AppendFormat("Panel_Party/Party{0}", (i + 1));
			Transform child = transform.FindChild( sb.ToString() );
			SPartyElement partyEle= new SPartyElement(child);
			sb.Length = 0;

			AllyParty[i] = partyEle;

			// Every slot starts hidden and is shown only when a unit fills it, so missing or null
			// units leave their slot hidden.
			child.gameObject.SetActive(false);
			// When fewer units exist than slots, the remaining slots stay hidden.
			if (GC.MyUnits.Count <= i)
			{
				continue;
			}

			Unit unit = GC.MyUnits [i];
			if( null == unit )
			{
				continue;
			}


			{
				AllyParty [i].parent.SetActive (true);

				AllyParty [i].UnitImage.spriteName = unit.Res_Creature.IconName;
				AllyParty [i].UnitClass.spriteName = Utility.Game.GetClassIconName(unit.Res_Creature.Class);

				// Enchant and level render as text such as "+3" and "LV10".
				sb.AppendFormat("+{0}", unit.Enchant);
				AllyParty [i].LbEnchant.text = sb.ToString();
				sb.Length = 0;

				sb.AppendFormat("LV{0}", unit.Level);
				AllyParty [i].LbLevel.text = sb.ToString();
				sb.Length = 0;

				// Uses the battle variant of the grade sprite name; the arena party button uses
				// the lobby variant.
				AllyParty [i].SpGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle((int)unit.Grade, unit.Is2ndTranscend());
			}
		}
		// 파티 정보
		// [~AllyInfo]

		// [EnemyInfo]
		WebProtocol_HeroBattleStart resEnemy = (WebProtocol_HeroBattleStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart));

		// Stays 0 if FriendVS finds no matching friend, and the enemy name label then keeps its
		// authored text.
		int imageIndex = 0;
		EnemyInfo = new SBattleUnitInfo( transform.FindChild("Panel_EnemyParty/EnemyInfo") );
		if(SceneController.Mode == SceneController.EBattleMode.FriendVS)
		{
			EnemyInfo.LbUserRank.gameObject.SetActive(false);
			// The enemy is looked up in the account's friend list by enemyUserUID.
			FriendInfo find = Singleton<AccountInfo>.instance.FindFriend( resEnemy.enemyUserUID );
			if( null != find )
			{
				imageIndex = find.HeroResIdx;
				sb.AppendFormat("LV{0} {1}", find.Level, find.NickName);
				EnemyInfo.LbUserName.text = sb.ToString();
				sb.Length = 0;
			}
		}
		else
		{
			sb.AppendFormat("LV{0} {1}",
				resEnemy.EnemyLevel,
				resEnemy.EnemyNickName);
			EnemyInfo.LbUserName.text = sb.ToString();
			sb.Length = 0;
			// EnemyURL is used as a creature resource index for the icon.
			imageIndex = resEnemy.EnemyURL;

			sb.AppendFormat(Localization.Get("HeroBattleUserRank"),
				resEnemy.EnemyRank,
				resEnemy.EnemyRankPer);
			EnemyInfo.LbUserRank.text = sb.ToString();
			sb.Length = 0;
		}

		// A single icon lookup serves both branches; a missing resource clears the sprite name.
		res_creature = ResouceManager.instance.GetRes(imageIndex);
		if (null != res_creature)
		{
			EnemyInfo.UserImg.spriteName = res_creature.IconName;
		}
		else
		{
			EnemyInfo.UserImg.spriteName = string.Empty;
		}

		for( int i=0; i<EnemyParty.Length; ++i )
		{
			sb.AppendFormat("Panel_EnemyParty/Party{0}", (i + 1));
			Transform Child = transform.FindChild( sb.ToString() );
			SPartyElement partyEle = new SPartyElement(Child);
			sb.Length = 0;
			EnemyParty [i] = partyEle;
			Child.gameObject.SetActive (false);

			// Enemy slots beyond GC.Enemies.Count stay hidden.
			if (GC.Enemies.Count <= i)
				continue;

			Unit unit = GC.Enemies[i];
			if( null == unit )
			{
				continue;
			}
			
			{
				EnemyParty [i].UnitImage.spriteName = unit.Res_Creature.IconName;
				EnemyParty [i].UnitClass.spriteName = Utility.Game.GetClassIconName(unit.Res_Creature.Class);

				sb.AppendFormat("+{0}", unit.Enchant);
				EnemyParty [i].LbEnchant.text = sb.ToString();
				sb.Length = 0;

				sb.AppendFormat("LV{0}", unit.Level);
				EnemyParty [i].LbLevel.text = sb.ToString();
				sb.Length = 0;

				EnemyParty [i].SpGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle((int)unit.Grade,unit.Is2ndTranscend());
				// The enemy slot is activated only after all its fields are set.
				EnemyParty [i].parent.SetActive (true);
			}
		}
		// 파티 정보
		// [~EnemyInfo]
	}

	public void PlayHeroBattleInfo(float MaxTime, bool bIsFriend)
	{
		StartCoroutine( AnimMsgRightToLeft( MaxTime, bIsFriend ) );
	}

	/// <summary>
	/// Same timing as the arena version: with MaxTime 5, the panel slides for 0.5 s and holds for
	/// 4.5 s.
	/// </summary>
	IEnumerator AnimMsgRightToLeft( float MaxTime, bool bIsFriend )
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
			// An x below 5 means the slide-in has finished.
			if (Pos.x < 5)
			{
				if (false == bWait)
				{
					yield return new WaitForSeconds( WaitTime );

					bWait		= true;
					StartTime	= Time.time;
					// Restarts the clock so the exit slide begins at t = 0.
					time		= Time.time - StartTime;

					Pos.x		= 0;
					transform.localPosition = Pos;
				}

				// The clamped Lerp ends at -800, which crosses the -795 threshold below.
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
				// Friend battles and hero battles use different start message keys.
				if(bIsFriend)
				BattleMsg.WinMesssage(Localization.Get("FriendModeStart"));
				else
				BattleMsg.WinMesssage(Localization.Get("HeroModeStart"));
				break;
			}

			// About 50 position updates per second.
			yield return new WaitForSeconds(0.02f);
		}
	}
}
