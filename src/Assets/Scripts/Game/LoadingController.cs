using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 로딩 씬("Loading")의 루트. 씬을 옮기기 전에 SetLoadSceneInfo 로 갈 맵을 받아 두고,
/// 로딩 씬에서 그 맵의 로딩 그림과 팁을 보여준 뒤 맵의 전투 씬(ResMap.SceneName)으로 간다.
/// 맵이 없으면 (전투를 마쳤거나 타이틀에서 들어올 때) 로비로 간다.
/// </summary>
public class LoadingController : MonoBehaviour
{
	public const string LoadingImagePath = "Textures/Loading/";

	// 로딩 화면을 이만큼은 보여준다 (초).
	public float MinShowTime = 0.5f;

	static ResMap LoadMapInfo = null;

	UITexture TxLoadingImg;
	UILabel LbTip;

	public static void SetLoadSceneInfo(ResMap InMapInfo)
	{
		LoadMapInfo = InMapInfo;
	}

	void Start()
	{
		TxLoadingImg = transform.FindChild("Anchor_Center/TxLoadingImg").GetComponent<UITexture>();
		LbTip = transform.FindChild("Anchor_Bottom/LbTip").GetComponent<UILabel>();

		if (LoadMapInfo != null)
		{
			if (string.IsNullOrEmpty(LoadMapInfo.LoadingImg) == false)
				TxLoadingImg.mainTexture = Resources.Load(LoadingImagePath + LoadMapInfo.LoadingImg, typeof(Texture)) as Texture;

			// 팁은 표(ResouceManager)를 읽은 뒤에만 있다.
			ResMapTip tip = ResouceManager.IsInit ? PickTip(ResouceManager.instance.GetMapTip(LoadMapInfo.TipID)) : null;
			LbTip.text = (tip != null) ? tip.Description : string.Empty;
		}
		else
		{
			LbTip.text = string.Empty;
		}

		StartCoroutine(LoadNextScene());
	}

	// 팁은 Frequence 를 가중치로 하나 고른다.
	static ResMapTip PickTip(List<ResMapTip> tips)
	{
		if (tips == null || tips.Count == 0)
			return null;

		int total = 0;
		for (int i = 0; i < tips.Count; i++)
			total += Mathf.Max(0, tips[i].Frequence);
		if (total <= 0)
			return tips[Random.Range(0, tips.Count)];

		int pick = Random.Range(0, total);
		for (int i = 0; i < tips.Count; i++)
		{
			pick -= Mathf.Max(0, tips[i].Frequence);
			if (pick < 0)
				return tips[i];
		}
		return tips[tips.Count - 1];
	}

	IEnumerator LoadNextScene()
	{
		yield return new WaitForSeconds(MinShowTime);

		// 앞 씬이 쓰던 에셋을 놓는다.
		Resources.UnloadUnusedAssets();

		ResMap map = LoadMapInfo;
		LoadMapInfo = null;

		if (map != null)
			Application.LoadLevel(map.SceneName);
		else
			Application.LoadLevel((int)SceneManagerInGame.eLevel.Lobby);
	}
}
