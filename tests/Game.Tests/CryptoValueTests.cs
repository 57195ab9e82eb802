using Utility;
using Xunit;

public class CryptoValueTests
{
	[Fact]
	public void CryptoFloat_KeepsItsValue_AndCatchesATamperedCopy()
	{
		CryptoFloat hp = new CryptoFloat("hp");
		hp.value = 1234.5f;
		Assert.Equal(1234.5f, hp.value);

		hp.realValue = 99999f;
		MHException e = Assert.Throws<MHException>(() => hp.value);
		Assert.Equal("hp", e.Message);
	}

	[Fact]
	public void CryptoFloatWithString_CatchesATamperedString()
	{
		CryptoFloatWithString gold = new CryptoFloatWithString("gold");
		gold.value = 500f;
		Assert.Equal(500f, gold.value);

		gold.realString = "100000";
		Assert.Throws<MHException>(() => gold.value);
	}
}
