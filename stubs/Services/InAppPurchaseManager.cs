// Stand-in for the project's in-app billing wrapper (a billing service): nothing is bought. Every
// purchase answers unpaid, on the next frame as a store does; only a test's own call may set another
// answer.
using System;

public class InAppPurchaseManager
{
	internal static PurchaseStatus s_Answer = PurchaseStatus.Failure;

	static InAppPurchaseManager _Instance;

	public static InAppPurchaseManager Instance
	{
		get
		{
			if (_Instance == null)
				_Instance = new InAppPurchaseManager();
			return _Instance;
		}
	}

	public void RequestProductData()
	{
		Util.Log("[Billing] no product data: the store is a stand-in");
	}

	public void PurchaseProduct(string productId, Action<PurchaseStatus> callback)
	{
		NextFrame.Answer(delegate
		{
			Util.Log("[Billing] purchase of " + productId + ": " + s_Answer);
			callback(s_Answer);
		});
	}
}
