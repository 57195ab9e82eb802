/*
 * Shows one friend entry in a gift list. InitUI caches the name label, the hero sprite and the
 * photo texture. SetData then fills them from a FriendInfo.
 */
using UnityEngine;

public class UIGiftFriendItem : MonoBehaviour
{
	private UILabel LBFriendName;
	private UISprite SP_FriendHero;
	private UIDownloadTexture Profile_Photo;
	private FriendInfo fInfo;

	public void InitUI()
	{
		this.LBFriendName = base.transform.FindChild("LBFriendName").GetComponent<UILabel>();
		this.SP_FriendHero = base.transform.FindChild("SP_FriendHero").GetComponent<UISprite>();
		this.Profile_Photo = base.transform.FindChild("SP_FriendPhoto").GetComponent<UIDownloadTexture>();
	}

	public void SetData(FriendInfo InfInfo)
	{
		this.fInfo = InfInfo;
		ResCreature res = ResouceManager.instance.GetRes(this.fInfo.HeroResIdx);
		if (res != null)
		{
			this.SP_FriendHero.spriteName = res.IconName;
		}
		else
		{
			// A missing hero resource falls back to a fixed skeleton soldier icon.
			this.SP_FriendHero.spriteName = "Icon_SkeletonSoldier_A3";
		}
		this.LBFriendName.text = this.fInfo.NickName;
		// Sets the photo texture's url to an empty string.
		this.Profile_Photo.url = string.Empty;
	}

	public void OnClickGiftFriend()
	{
	}
}
