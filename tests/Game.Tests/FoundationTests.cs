using System;
using System.IO;
using UnityEngine;
using Utility;
using Xunit;

public class FoundationTests : IDisposable
{
	public FoundationTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "found-tests-" + Guid.NewGuid().ToString("N")));
		PlayerLoop.Reset();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	// InputTimeChecker keeps itself across levels (its Awake); the title's reset deletes it (ForceDelete).
	[Fact]
	public void Singleton_IsOneInstanceMadeOnFirstUse_KeptAcrossLoadLevelByItsAwake_AndRemadeAfterForceDelete()
	{
		PlayerLoop.RegisterScene(0, "Title", typeof(UIButtonTabIndex));
		PlayerLoop.RegisterScene(1, "Lobby", typeof(UIButtonTabIndex));
		PlayerLoop.LoadFirstScene();

		InputTimeChecker checker = Singleton<InputTimeChecker>.instance;
		Assert.Same(checker, InputTimeChecker.instance);

		Application.LoadLevel("Lobby");
		PlayerLoop.Step(0.016f);
		Assert.True(checker != null);
		Assert.Same(checker, Singleton<InputTimeChecker>.instance);

		InputTimeChecker.ForceDelete();
		Assert.True(checker == null);
		Assert.NotSame(checker, Singleton<InputTimeChecker>.instance);
	}

	// A table row is written the way the data tool writes it (Utility.AES with the row's keys)
	// and read back through the row's own properties.
	// Popups from their prefabs: one window per class; the back key goes to the last opened popup on the list,
	// the chat ticker (which overrides OnEnable/OnDisable) stays off the list.
	[Fact]
	public void PrefabPopup_IsOneWindow_AndTheBackKeyClosesTheLastOpenedWithFalse()
	{
		bool? languageResult = null;
		PopupUI_LanguageSet language = Singleton_PrefabUI<PopupUI_LanguageSet>.instance;
		language.OpenWindow(delegate(bool bResult) { languageResult = bResult; });

		PopupMessageBox_MonthlyCard card = Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance;
		card.OpenMessageBox(new DateTime(2015, 7, 31));
		Assert.Same(card, Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PopupMessageBox_MonthlyCard)));

		Singleton_PrefabUI<PopupUI_ChatTop>.instance.InMessage("hello");

		Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
		Assert.False(card.gameObject.activeSelf);
		Assert.True(language.gameObject.activeSelf);
		Assert.Null(languageResult);

		Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
		Assert.False(language.gameObject.activeSelf);
		Assert.False(languageResult.Value);
		Assert.False(Singleton_PrefabUI_Count.IsExistPopupObject);
		Assert.True(Singleton_PrefabUI<PopupUI_ChatTop>.instance.gameObject.activeSelf);
	}

	// The title registers Game.LogCallback_Exception: a detected hack shows PopupMessageBox_LogException once,
	// stops the game, and its confirm quits; an ordinary exception shows nothing.
	[Fact]
	public void LogCallback_ShowsTheHackPopupOnce_AndItsConfirmQuits()
	{
		HackException.bAlready = false;
		Application.RegisterLogCallback(Game.LogCallback_Exception);

		Debug.LogException(new InvalidOperationException("not a hack"));
		Assert.False(Singleton_PrefabUI_Count.IsExistPopupObject);

		Debug.LogException(new HackException("SpeedHack"));
		PopupMessageBox_LogException popup = Singleton_PrefabUI<PopupMessageBox_LogException>.instance;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		UILabel desc = popup.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		Assert.Contains("SpeedHack", desc.text);

		Debug.LogException(new MHException("Unit_AtkLevel"));
		Assert.DoesNotContain("Unit_AtkLevel", desc.text);

		popup.OnClick_Confirm();
		PlayerLoop.Step(0.016f);
		Assert.True(PlayerLoop.HasQuit);
	}

	[Fact]
	public void CreatureRow_ReadsItsEncryptedValues_UnderTheDefaultAndTheRowKey()
	{
		ResCreature row = new ResCreature();
		row.encryptedIndex = AES.AESEncrypt128("10021");
		row.encryptedHP = AES.AESEncrypt128("850.5", ResCreature.key + row.encryptedIndex + ResCreature.key1);

		Assert.Equal(10021, row.Index);
		Assert.Equal(850.5f, row.HP);
	}

	[Fact]
	public void GlobalBuffRow_DoesNotReadAValueEncryptedForAnotherRow()
	{
		ResGlobalBuff other = new ResGlobalBuff();
		other.encryptedIndex = AES.AESEncrypt128("50002", ResGlobalBuff.Key);

		ResGlobalBuff row = new ResGlobalBuff();
		row.encryptedIndex = AES.AESEncrypt128("50001", ResGlobalBuff.Key);
		row.encryptedValue1 = AES.AESEncrypt128("1.5", other.encryptedIndex);

		Assert.Equal(50001, row.Index);
		Assert.ThrowsAny<Exception>(() => row.Value1);
	}
}
