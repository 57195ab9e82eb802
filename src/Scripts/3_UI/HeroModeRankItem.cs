/*
 * A ranking row for one player, showing their profile icon, name with level, rank, points and an
 * optional grade mark. InitUI finds the child widgets and stores the parent screen. SetData or
 * SetDataValue then fills the row. SetData also decides whether the visit button shows, and
 * OnClickVisitUser passes the stored UID to whichever of the two rank screens the parent holds.
 */
using UnityEngine;

public class HeroModeRankItem : MonoBehaviour
{
	private string UID;
	private UILabel LbRank;
	private UILabel LbPoint;
	private UILabel LbName;
	private UISprite SpGradeMark;
	private GameObject BtVisit;

	private GameObject ParentUI;

	private UISprite ProfileImg;

	/// <summary>
	/// SpGradeMark is optional: rows without that child leave it null, and SetData then skips the
	/// grade sprite.
	/// </summary>
	public void InitUI(GameObject InParent = null)
	{
		ParentUI = InParent;
		LbName = transform.FindChild("LB_HeroLvName").GetComponent<UILabel>();
		LbRank = transform.FindChild("LB_HeroModeRank").GetComponent<UILabel>();
		LbPoint = transform.FindChild("LB_HeroModeScore").GetComponent<UILabel>();

		Transform tf = transform.FindChild("SpGradeMark");
		if (tf != null)
		{
			SpGradeMark = tf.GetComponent<UISprite>();
		}

		BtVisit = transform.FindChild("BT_InviteFriend").gameObject;
		ProfileImg = transform.FindChild("SP_RankBG").GetComponent<UISprite>();
	}
	
	/// <summary>
	/// URL is used directly as the sprite name of the profile image.
	/// </summary>
	public void SetDataValue(string InUID, string URL, string NickName, int Level, int Rank, int Point)
	{
		UID = InUID;
		ProfileImg.spriteName = URL;
		LbName.text = string.Format(Localization.Get("SharedHeroDisplay"), Level, NickName);
		LbRank.text = string.Format(Localization.Get("HeroModeItemRank"), Rank);
		LbPoint.text = string.Format(Localization.Get("HeroModeItemPoint"), Point);
	}

	public void SetData(UserRankInfo InInfo, int Rank, bool bMyInfo)
	{
		UID = InInfo.UID;
		// The rank passed in is written back into the caller's UserRankInfo before any display
		// text is built from it.
		InInfo.Rank = Rank;

		if (bMyInfo)
		{
			// The player's own row takes its icon from the account's shared hero rather than from
			// the entry's ResIndex.
			ResCreature res = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
			if (res != null)
			{
				ProfileImg.spriteName = res.IconName;
			}
			else
			{
				ProfileImg.spriteName = string.Empty;
			}

			string NickName = string.Format(Localization.Get("SharedHeroDisplay"), InInfo.Level, InInfo.NickName);

			// The player's own row shows "-" for any rank of zero or less, and otherwise shows
			// both the rank and RankPer.
			if (InInfo.Rank <= 0)
			{
				LbRank.text = "-";
			}
			else
			{
				LbRank.text = string.Format(Localization.Get("HeroModeRankPointAndPer"), InInfo.Rank, InInfo.RankPer);
			}

			LbName.text = NickName;
			LbPoint.text = string.Format(Localization.Get("HeroModeItemPoint"), InInfo.Point);
		}
		else
		{
			ResCreature res = ResouceManager.instance.GetRes(InInfo.ResIndex);
			if (res != null)
			{
				ProfileImg.spriteName = res.IconName;
			}
			else
			{
				ProfileImg.spriteName = string.Empty;
			}

			LbName.text = string.Format(Localization.Get("SharedHeroDisplay"), InInfo.Level, InInfo.NickName);
			// Other rows show "-" only when the rank is exactly zero.
			if(InInfo.Rank == 0)
			{
				LbRank.text = "-";
			}
			else
			{
				LbRank.text = string.Format(Localization.Get("HeroModeItemRank"), InInfo.Rank);
			}
			
			LbPoint.text = string.Format(Localization.Get("HeroModeItemPoint"), InInfo.Point);
		}

		if (SpGradeMark != null)
		{
			// D2 pads the grade to two digits, so grade 3 becomes "Icon_03_class".
			SpGradeMark.spriteName = string.Format("Icon_{0:D2}_class", InInfo.ArenaGrade);
		}

		// The visit button appears only on rows that are neither a guild entry nor the player's
		// own row.
		if (InInfo.bIsGuild)
		{
			BtVisit.SetActive(false);
		}
		else if (bMyInfo)
		{
			BtVisit.SetActive(false);
		}
		else
		{
			BtVisit.SetActive(true);
		}
	}

	public void OnClickVisitUser()
	{
		// ModeHeroUI is tried first, then ModeArenaUI; the displayed name label text is sent along
		// with the UID.
		ModeHeroUI ModeHero = ParentUI.GetComponent<ModeHeroUI>();

		if(ModeHero != null)
		{
			ModeHero.OnClickVisitFriend(UID, LbName.text);
		}
		else
		{
			ModeArenaUI ModeArena = ParentUI.GetComponent<ModeArenaUI>();
			if(ModeArena != null)
			{
				ModeArena.OnClickVisitFriend(UID, LbName.text);
			}
		}
	}

	/// <summary>
	/// Rank 1 maps to 1, ranks 2 to 10 map to 2, and ranks 11 to 50 map to 3. Past rank 50 the
	/// bucket comes from RankPer.
	/// </summary>
	private int GetRankRange(int RankPer, int Rank)
	{
		// Medal 디자인 상 리스트 range
		if (Rank == 1)
		{
			return 1;
		}
		else if (Rank > 1 && Rank <= 10)
		{
			return 2;
		}
		else if (Rank > 10 && Rank <= 50)
		{
			return 3;
		}
		else
		{
			// 0.1% 이나 확률 계산 시 0으로 떨어지므로 분리.
			if(RankPer == 0 || RankPer == 1)
			{
				return 4;
			}
			else if( RankPer > 1 && RankPer <= 5)
			{
				return 5;
			}
			else if( RankPer > 5 && RankPer <= 10)
			{
				return 6;
			}
			else
			{
				int Rate = 10;
				// Each step checks a band ten wide. RankPer 37 fails (10,20] and (20,30], then
				// matches (30,40] at i = 9.
				for (int i = 7; i < 16; ++i)
				{
					if (RankPer > Rate && RankPer <= Rate + 10)
					{
						return i;
					}
					Rate += 10;
				}

				// Reached for RankPer above 100 and for negative values.
				return 16;
			}
		}
	}
}
