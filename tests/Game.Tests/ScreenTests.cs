using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's screens opened the way their callers open them, on the engine stand-in and the NGUI replacement.
public class ScreenTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "screen-tests-" + Guid.NewGuid().ToString("N"));
	readonly string previousDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");

	public ScreenTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		PlayerLoop.Reset();
		UIButton.DisableAll = false;
	}

	public void Dispose()
	{
		SceneController.SetMapInfo(null, SceneController.EBattleMode.Normal);
		PlayerLoop.Reset();
		UIButton.DisableAll = false;
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		PlayerPrefs.DeleteKey("AutoSkillOptionFlag");
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", previousDataPath);
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Find<T>(Component root, string path) where T : Component
	{
		return root.transform.FindChild(path).GetComponent<T>();
	}

	// The game's tables as the title's patch step leaves them: the Gd_A bundle (its shipped data files) in
	// AssetBundleManager, read by ResouceManager.
	void LoadTables()
	{
		string dir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/Assets/Bundles/Gd_A"));
		string zip = Path.Combine(dataPath, "Gd_A.unity3d");
		Directory.CreateDirectory(dataPath);
		ZipFile.CreateFromDirectory(dir, zip);
		WWW www = new WWW(new Uri(zip).AbsoluteUri);
		while (!www.isDone)
			Thread.Sleep(5);
		AssetBundleManager.instance.AddAssetBundle("Gd_A", www.assetBundle);
		ResouceManager.ForceDelete();
		Assert.NotNull(ResouceManager.instance.GetRes(6));
	}

	static HeroInfo Hero(string uid, int resId, int level, float exp, int prevLevel, float prevExp)
	{
		HeroInfo h = new HeroInfo();
		h.UID = uid;
		h.ResID = resId;
		h.Grade = 3;
		h.Level = level;
		h.Exp = exp;
		h.PrevLevel = prevLevel;
		h.PrevExp = prevExp;
		return h;
	}

	// What a screen's buttons send to the object that opened a popup.
	class Receiver : MonoBehaviour
	{
		public string got = "";
		void OnClickContinue() { got += "OnClickContinue "; }
	}

	[Fact]
	public void MessageBoxShowsTheTextsItIsGivenAndConfirmAnswersTheCallbackOnce()
	{
		List<bool> answers = new List<bool>();
		PopupMessageBox box = Singleton_PrefabUI<PopupMessageBox>.instance;
		Assert.False(box.gameObject.activeSelf);             // Init leaves it closed

		box.MessageBox(MessageBoxType.MBT_Both, "Leave the guild?", answers.Add, "Guild", "Leave", "Stay");

		Assert.True(box.gameObject.activeSelf);
		Assert.Equal("Leave the guild?", Find<UILabel>(box, "Anchor_Center/Panel/Foreground/Label_Desc").text);
		Assert.Equal("Guild", Find<UILabel>(box, "Anchor_Center/Panel/Label_Title").text);
		Assert.Equal("Leave", Find<UILabel>(box, "Anchor_Center/Panel/Button_Confirm/LbConfirm").text);
		Assert.Equal("Stay", Find<UILabel>(box, "Anchor_Center/Panel/Button_Cancel/LbCancel").text);
		Assert.True(box.transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject.activeSelf);

		box.OnClick_Confirm();

		Assert.Equal(new[] { true }, answers);
		Assert.False(box.gameObject.activeSelf);
	}

	[Fact]
	public void ConfirmOnlyBoxHidesCancelAndTheBackKeyConfirms()
	{
		List<bool> answers = new List<bool>();
		PopupMessageBox box = Singleton_PrefabUI<PopupMessageBox>.instance;

		// A two-argument call, as the web protocols' error boxes make it: default title and button, no callback.
		box.MessageBox(MessageBoxType.MBT_Confirm, "NoSmeltMaterial");
		Assert.Equal(Localization.Get("NoticeWinTitle"), Find<UILabel>(box, "Anchor_Center/Panel/Label_Title").text);
		Assert.Equal(Localization.Get("Confirm"), Find<UILabel>(box, "Anchor_Center/Panel/Button_Confirm/LbConfirm").text);
		Assert.False(box.transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject.activeSelf);
		box.PressBackKey();
		Assert.False(box.gameObject.activeSelf);

		// A second box with a callback: the back key now cancels it, and the earlier box's absence of a callback stays.
		box.MessageBox(MessageBoxType.MBT_Both, "AskVideo", answers.Add);
		Assert.True(box.transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject.activeSelf);
		box.PressBackKey();
		Assert.Equal(new[] { false }, answers);
	}

	[Fact]
	public void FriendListFillsItsPoolAndRenumbersTheItemsBelowARemovedOne()
	{
		// The list as PopupUI_SimpleFriendList and FriendMng_FindUI use it: three rows of 100 show.
		GameObject panelGo = new GameObject("PnDragList");
		panelGo.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 300f);
		UIGrid grid = Child(panelGo, "GridList").AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		UIDraggablePanelEx list = panelGo.AddComponent<UIDraggablePanelEx>();
		list.ItemTemplatePrefab = new GameObject("FriendItem");

		List<string> friends = new List<string> { "Ari", "Bo", "Cy", "Di", "Ed", "Fa", "Gu" };
		int created = 0;
		list.Init(friends.Count, (item, index) => item.Target.name = friends[index], item => created++);

		// The pool: the rows that show and two more; the first five friends in order, a row apart.
		Assert.Equal(5, created);
		Assert.Equal(new[] { "Ari", "Bo", "Cy", "Di", "Ed" }, Names(list));
		Assert.Equal(-300f, list.FindListItem(3).Target.transform.localPosition.y);

		// A button on the row sends its GameObject; the row's UIScrollListItem gives the friend's number.
		GameObject pressed = list.FindListItem(1).Target;
		int removed = pressed.GetComponent<UIScrollListItem>().ListItem.nIndex;
		friends.RemoveAt(removed);
		list.RemoveItem(removed);

		Assert.Equal(new[] { "Ari", "Cy", "Di", "Ed", "Fa" }, Names(list));
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(i, list.FindListItem(i).nIndex);
			Assert.Equal(-100f * i, list.FindListItem(i).Target.transform.localPosition.y);
		}
		Assert.Equal(4, pressed.GetComponent<UIScrollListItem>().ListItem.nIndex);    // reused for the next friend

		// Then the first friend leaves: the rows after it move up along the list's links.
		friends.RemoveAt(0);
		list.RemoveItem(0);
		Assert.Equal(new[] { "Cy", "Di", "Ed", "Fa", "Gu" }, Names(list));
		Assert.Equal("Gu", list.FindListItem(4).Target.name);
	}

	static string[] Names(UIDraggablePanelEx list)
	{
		List<string> names = new List<string>();
		foreach (UIListItem item in list.ActiveItemList)
			names.Add(item.Target.name);
		return names.ToArray();
	}

	[Fact]
	public void BattleSceneStartsItsMapMusicAndTheBattleEndFadesItOut()
	{
		GameObject cameraGo = new GameObject("Main Camera");
		cameraGo.tag = "MainCamera";
		cameraGo.AddComponent<Camera>();
		AudioListener ears = cameraGo.AddComponent<AudioListener>();

		ResMap map = new ResMap();
		map.MusicName = "Music_Forest";
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Normal);
		new GameObject("Battle").AddComponent<SceneController>();
		PlayerLoop.Step(0.02f);                              // Start: the listener moves under the camera, the music starts
		PlayerLoop.Step(1.1f);                               // faded in over a second to the battle volume

		MusicManager music = Singleton<MusicManager>.instance;
		Assert.False(ears.enabled);
		Assert.Equal("Music_Forest", music.currentMusic);
		Assert.True(music.IsPlaying);
		Assert.Equal(0.5f, music.volume, 2);

		// GameController at the battle's end: StopMusic(map music, 1 s); another song's stop leaves it alone.
		music.StopMusic("Music_Lobby", 1f);
		music.StopMusic(SceneController.GetMapInfo().MusicName, 1f);
		PlayerLoop.Step(0.5f);
		Assert.True(music.IsPlaying);
		Assert.Equal(0.25f, music.volume, 2);               // half way down from the battle volume 0.5
		PlayerLoop.Step(0.6f);
		Assert.False(music.IsPlaying);
		Assert.Equal(string.Empty, music.currentMusic);
	}

	[Fact]
	public void MutedEffectsPlayNothingUntilTheOptionIsOnAgain()
	{
		// PopupUI_Configuration's sound option, kept in PlayerPrefs and handed to SetMute.
		PlayerPrefs.SetInt("UseEffectSound", 0);
		SoundManager sound = Singleton<SoundManager>.instance;
		Assert.True(sound.IsMute);

		sound.Active(null, "Sound_Ui_lobby_button_click");
		Assert.Equal(0, sound.transform.childCount);

		sound.SetMute(false);
		sound.Active(null, "Sound_Ui_lobby_button_click");
		Assert.Equal(1, sound.transform.childCount);
		PlayerPrefs.DeleteKey("UseEffectSound");
	}

	[Fact]
	public void DownloadedTextureFillsEveryTextureWaitingForItsUrlAndAFailedOneKeepsTheDefault()
	{
		string file = Path.Combine(dataPath, "guildmark.png");
		Directory.CreateDirectory(dataPath);
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		string url = new Uri(file).AbsoluteUri;

		Texture blank = new Texture2D();
		UIDownloadTexture first = new GameObject("Mark1").AddComponent<UIDownloadTexture>();
		UIDownloadTexture second = new GameObject("Mark2").AddComponent<UIDownloadTexture>();
		UIDownloadTexture missing = new GameObject("Mark3").AddComponent<UIDownloadTexture>();
		missing.mainTexture = blank;
		first.url = url;
		second.url = url;
		missing.url = new Uri(Path.Combine(dataPath, "none.png")).AbsoluteUri;

		for (int i = 0; i < 200 && (first.mainTexture == null || second.mainTexture == null); i++)
		{
			Thread.Sleep(10);
			PlayerLoop.Step(0.02f);
		}
		for (int i = 0; i < 20; i++)
		{
			Thread.Sleep(10);
			PlayerLoop.Step(0.02f);
		}

		Assert.NotNull(first.mainTexture);
		Assert.Equal(url, first.mainTexture.name);
		Assert.Same(first.mainTexture, second.mainTexture);  // one download for both
		Assert.Same(blank, missing.mainTexture);

		// A texture shown later with the same url gets the downloaded one at once.
		UIDownloadTexture later = new GameObject("Mark4").AddComponent<UIDownloadTexture>();
		later.url = url;
		Assert.Same(first.mainTexture, later.mainTexture);
	}

	[Fact]
	public void AutoSkillOptionShowsTheSavedChoiceAndSavesTheSlotsTheyArePickedFor()
	{
		LoadTables();
		// PlayerController in battle: its units' heroes (a mage from start slot 0, an archer from start slot 2),
		// two empty slots, then the saved option (the archer's slot, bit 2).
		PlayerPrefs.SetInt("AutoSkillOptionFlag", 1 << 2);
		PopupUI_InGameAutoSkillOption option = Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance;
		option.SetHeroInfo(0, Hero("h1", 6, 5, 0f, 5, 0f), 0);
		option.SetHeroInfo(1, Hero("h2", 4, 3, 0f, 3, 0f), 2);
		option.SetEmptyInfo(2);
		option.SetEmptyInfo(3);
		option.AutoSkillFlag = PlayerPrefs.GetInt("AutoSkillOptionFlag");
		for (int i = 0; i < 2; i++)
			option.SetAutoSkillSlot(i, option.IsAutoSkillSlot(i));

		Transform slots = option.transform.FindChild("Anchor_Center/Panel_Root/CharGroup");
		Func<int, bool> check = i => slots.FindChild("UIPartySlot0" + i + "/SpAutoSkillCheck").gameObject.activeSelf;
		Assert.False(check(1));
		Assert.True(check(2));
		Assert.Equal("Skill_Flamestrike", Find<UISprite>(slots, "UIPartySlot01/SpActiveSkill1").spriteName);
		Assert.False(slots.FindChild("UIPartySlot03/HeroInfo").gameObject.activeSelf);

		Receiver battle = new GameObject("PlayerController").AddComponent<Receiver>();
		List<bool> closed = new List<bool>();
		option.OpenWindow(battle.gameObject, closed.Add);

		option.OnClickAllSelectSkill();
		Assert.Equal((1 << 0) | (1 << 2), PlayerPrefs.GetInt("AutoSkillOptionFlag"));
		Assert.True(check(1) && check(2));
		Assert.False(check(3));

		option.OnClickAutoSkillSlot1();                      // the mage's again by hand: off
		option.OnClickAutoSkillSlot3();                      // an empty slot: nothing
		Assert.Equal(1 << 2, PlayerPrefs.GetInt("AutoSkillOptionFlag"));
		Assert.False(check(1));
		Assert.False(check(3));

		option.OnClickActiveSkill1_1();                      // the mage's first active skill
		Assert.Equal(ResouceManager.instance.GetResSkill(30014).Name, Find<UILabel>(option, "Anchor_Center/Panel_Root/Panel_SkillTooltip/Label_SkillName").text);

		option.OnClick_Close();
		Assert.Equal(1, option.ActiveAutoSkillCnt);
		Assert.Equal(new[] { true }, closed);
		Assert.Equal("OnClickContinue ", battle.got);
	}
}
