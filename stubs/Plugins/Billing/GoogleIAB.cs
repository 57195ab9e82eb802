// Stand-in for the Google Play in-app billing plugin (GoogleIAB, IABPurchase): the store answers every purchase unpaid; only a test's own call (AnswerPaidForTest) makes it answer paid.
using System;
using System.Collections.Generic;

// A paid purchase as the store reports it: the order, the payload the game sent and the token the server checks.
public class IABPurchase
{
	public string orderId;
	public string developerPayload;
	public string purchaseToken;
}

public static class GoogleIAB
{
	// Set only by tests (internal to this assembly and the test assembly): the store then answers paid.
	static bool answerPaid;
	static int orderCount;

	// Paid purchases not consumed yet, as the store keeps them.
	static readonly List<IABPurchase> owned = new List<IABPurchase>();

	internal static void AnswerPaidForTest(bool paid)
	{
		answerPaid = paid;
		if (!paid)
			owned.Clear();
	}

	// The purchase flow: the purchase, or null and why it was not paid.
	public static void PurchaseProduct(string productId, string developerPayload, Action<IABPurchase, string> onFinished)
	{
		if (!answerPaid)
		{
			onFinished(null, "not paid");
			return;
		}

		orderCount++;
		IABPurchase purchase = new IABPurchase();
		purchase.developerPayload = developerPayload;
		purchase.orderId = "TEST." + orderCount;
		purchase.purchaseToken = "test-token-" + orderCount;
		owned.Add(purchase);
		onFinished(purchase, null);
	}

	// The purchases paid and not consumed.
	public static void QueryInventory(Action<List<IABPurchase>> onFinished)
	{
		onFinished(new List<IABPurchase>(owned));
	}

	public static void ConsumeProduct(IABPurchase purchase, Action<bool> onFinished)
	{
		bool consumed = owned.Remove(purchase);
		if (onFinished != null)
			onFinished(consumed);
	}
}
