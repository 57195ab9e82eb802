using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 무한의 탑 한 층. 층 번호와 층 그림, 그 층에 있는 친구 수를 보여준다.
/// 아직 깨지 않은 층(지금 층)을 누르면 출전 창(PopupUI_InfiniteTowerStart)을 열고, 확인하면 입장 요청 뒤 로딩으로 간다.
/// 친구 표시를 누르면 그 층의 친구 목록(PopupUI_SimpleFriendList)을 연다.
/// </summary>
public class UITowerLayerItem : MonoBehaviour
{
	// 이 층에 있는 친구들의 UID.
	public List<string> FriendList = new List<string>();

	InfiniteTowerUI ParentUI;

	UILabel LbLayer;
	UISprite SpLayer;
	UISprite SpDeco;
	GameObject GoLock;
	GameObject GoFriend;
	UILabel LbFriendCount;

	int Layer;
	bool bNotCleared;

	public void InitUI(InfiniteTowerUI InParent, MainLobbyController InMainCtrl)
	{
		ParentUI = InParent;

		LbLayer = transform.FindChild("LbLayer").GetComponent<UILabel>();
		SpLayer = transform.FindChild("SpLayer").GetComponent<UISprite>();
		SpDeco = transform.FindChild("SpDeco").GetComponent<UISprite>();
		GoLock = transform.FindChild("SpLock").gameObject;
		GoFriend = transform.FindChild("BtFriend").gameObject;
		LbFriendCount = GoFriend.transform.FindChild("LbFriendCount").GetComponent<UILabel>();

		UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].target = gameObject;
		}
	}

	// 층 번호와 층 그림.
	public void SetDefaultData(int InLayer)
	{
		Layer = InLayer;

		LbLayer.text = string.Format(Localization.Get("LayerCount"), Layer);
		SpLayer.spriteName = ParentUI.GetImage(Layer);

		string deco = ParentUI.GetDecoImage(Layer);
		SpDeco.spriteName = deco;
		if (SpDeco.gameObject.activeSelf == string.IsNullOrEmpty(deco))
			SpDeco.gameObject.SetActive(!string.IsNullOrEmpty(deco));
	}

	// bInNotCleared: 아직 깨지 않은 층 (지금 층과 그 위).
	public void SetData(bool bInNotCleared)
	{
		bNotCleared = bInNotCleared;

		if (GoLock.activeSelf != bNotCleared)
			GoLock.SetActive(bNotCleared);

		bool bHasFriend = FriendList.Count > 0;
		if (GoFriend.activeSelf != bHasFriend)
			GoFriend.SetActive(bHasFriend);
		LbFriendCount.text = FriendList.Count.ToString();
	}

	public void OnClickLayer()
	{
		if (bNotCleared == false)
			return;

		// 지금 올라갈 층만 들어간다.
		if (Singleton<WebClientController>.instance.IsUsable && Layer != Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor)
			return;

		Singleton_PrefabUI<PopupUI_InfiniteTowerStart>.instance.OpenWindow(Layer, Callback_TowerStart);
	}

	public void OnClickFriend()
	{
		if (FriendList.Count == 0)
			return;

		for (int i = 0; i < FriendList.Count; i++)
		{
			Singleton_PrefabUI<PopupUI_SimpleFriendList>.instance.AddFriendUID(FriendList[i]);
		}
		Singleton_PrefabUI<PopupUI_SimpleFriendList>.instance.OpenWindow(Layer);
	}

	void Callback_TowerStart(bool bResult)
	{
		if (bResult == false)
			return;

		WebProtocol_InfiniteTowerEnter protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnter)) as WebProtocol_InfiniteTowerEnter;
		if (protocol != null)
		{
			protocol.mapIndex = Layer.ToString();
			protocol.Request(AckTowerEnter, null);
		}
	}

	void AckTowerEnter(int iErrorCode)
	{
		if (iErrorCode != 0)
			return;

		ResInfinite tower = ResouceManager.instance.GetResInfinite(Layer);
		if (tower == null)
			return;

		ResMap map = ResouceManager.instance.GetResMap(tower.MapIndex);
		if (map == null)
			return;

		Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
		SceneController.SetMapInfo(map, SceneController.EBattleMode.InfiniteTower);
		LoadingController.SetLoadSceneInfo(map);

		Application.LoadLevel("Loading");
	}
}
