using AdFresca;
using SimpleJSON;
using Xunit;

public class JsonTests
{
	// AdFresca's Purchase writes itself through LitJson's JsonMapper; reading it back through SimpleJSON
	// as the web protocols read the server's answers, an absent key and a null value read as empty.
	[Fact]
	public void PurchaseJson_CarriesTheBuiltValues_AndAbsentKeysReadEmpty()
	{
		Purchase purchase = new PurchaseBuilder(Purchase.Type.HARD_ITEM).WithItemId("crystal_100").WithItemName("Crystal x100").WithPrice(1.99);

		JSONNode node = JSON.Parse(purchase.ToString());

		Assert.Equal("crystal_100", node["ItemId"].Value);
		Assert.Equal("USD", node["CurrencyCode"].Value);
		Assert.Equal(1.99, node["Price"].AsDouble);
		Assert.Equal((int)Purchase.Type.HARD_ITEM, node["PurchaseType"].AsInt);

		Assert.True(node["ReceiptData"] == null);
		Assert.Equal("", node["ReceiptData"].Value);
		Assert.True(node["Quantity"] == null);
		Assert.Equal("", node["Quantity"].Value);
		Assert.Equal(0, node["Quantity"].AsInt);
		Assert.Equal(0, node["Quantity"]["count"].AsInt);
	}

	// The forms the web protocols read: numbers sent as strings or numbers, lists walked by Count and index,
	// a list that is not there walked zero times.
	[Fact]
	public void AnswerReading_NumbersEitherWay_ListsByCountAndIndex()
	{
		JSONNode ack = JSON.Parse("{\"gold\":\"1500\",\"exp\":2.5,\"user_quest\":[{\"quest_id\":7},{\"quest_id\":\"8\"}],\"map_exp\":null}");

		Assert.Equal(1500, ack["gold"].AsInt);
		Assert.Equal("2.5", ack["exp"].Value);
		Assert.Equal(2.5f, ack["exp"].AsFloat);

		JSONNode quests = ack["user_quest"];
		Assert.True(quests != null);
		Assert.Equal(2, quests.Count);
		Assert.Equal(7, quests[0]["quest_id"].AsInt);
		Assert.Equal("8", quests[1]["quest_id"].Value);
		Assert.True(quests[2] == null);

		Assert.True(ack["map_exp"] == null);
		Assert.Equal(0, ack["friend_info"].Count);
		Assert.Null(ack["friend_info"].AsObject);
	}
}
