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
