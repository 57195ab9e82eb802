using System;
using Utility;
using Xunit;

public class FoundationTests
{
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
