// Test hooks of the billing stand-ins (GoogleIAB and OpenIAB), part of neither plug-in. Without a test's own
// call both answer unpaid: a purchase fails.
public static class BillingTest
{
	// "bought": the next purchase succeeds; "owned": it fails as already owned.
	public static string NextPurchase;
	public static bool FailNextInventory;

	internal static string TakePurchase()
	{
		string next = NextPurchase;
		NextPurchase = null;
		return next;
	}

	internal static bool TakeInventoryFailure()
	{
		bool fail = FailNextInventory;
		FailNextInventory = false;
		return fail;
	}
}
