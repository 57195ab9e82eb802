using UnityEngine;

/// <summary>
/// PopupUI_SimpleFriendList 의 친구 한 칸: 닉네임, 레벨, 공유 용병 얼굴. 누르면 그 친구를 방문한다.
/// </summary>
public class UISimpleFriendItem : MonoBehaviour
{
	UILabel LbNickName;
	UILabel LbLevel;
	UISprite SpHero;

	FriendInfo fInfo;

	public void InitUI()
	{
		LbNickName = transform.FindChild("LbNickName").GetComponent<UILabel>();
		LbLevel = transform.FindChild("LbLevel").GetComponent<UILabel>();
		SpHero = transform.FindChild("SpHero").GetComponent<UISprite>();

		UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].target = gameObject;
		}
	}

	public void SetData(FriendInfo InInfo)
	{
		fInfo = InInfo;

		LbNickName.text = fInfo.NickName;
		LbLevel.text = string.Format(Localization.Get("Level"), fInfo.Level);

		ResCreature res = ResouceManager.instance.GetRes(fInfo.HeroResIdx);
		SpHero.spriteName = (res != null) ? res.IconName : string.Empty;
	}

	public void OnClickVisit()
	{
		if (fInfo != null)
			Singleton_PrefabUI<PopupUI_SimpleFriendList>.instance.OnClickVisitFriend(fInfo);
	}
}
