// Stand-in for the OpenIAB billing plug-in, not the real thing: no store is reached. Billing is supported,
// the inventory holds no purchase, and a purchase fails, unless a test's own call (BillingTest) says
// otherwise. Its events are raised at once.
using System;
using System.Collections.Generic;

namespace OnePF
{
	public class Purchase
	{
		public string Sku;

		public override string ToString() => "SKU:" + Sku;
	}

	public class Inventory
	{
		public List<string> Skus = new List<string>();
		public List<Purchase> Purchases = new List<Purchase>();

		public override string ToString() => string.Format( "{{purchases: {0}, skus: {1}}}", Purchases.Count, string.Join( ",", Skus ) );
	}

	public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames;
		public Dictionary<string, string> storeKeys;
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
		public const string STORE_YANDEX = "com.yandex.store";
	}

	public static class OpenIABEventManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<Inventory> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<Purchase> purchaseSucceededEvent;
		public static Action<int, string> purchaseFailedEvent;
		public static Action<Purchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;
	}

	public static class OpenIAB
	{
		/// <summary>
		/// Ignores its arguments here; OpenIAB maps the sku to the given store's own sku.
		/// </summary>
		public static void mapSku( string sku, string storeName, string storeSku ) { }

		public static void init( Options options ) => OpenIABEventManager.billingSupportedEvent?.Invoke();

		/// <summary>
		/// Does nothing here; OpenIAB releases the billing service.
		/// </summary>
		public static void unbindService() { }

		public static void queryInventory( string[] skus )
		{
			if( BillingTest.TakeInventoryFailure() )
				OpenIABEventManager.queryInventoryFailedEvent?.Invoke( "Error refreshing inventory (querying owned items)." );
			else
				OpenIABEventManager.queryInventorySucceededEvent?.Invoke( new Inventory { Skus = new List<string>( skus ) } );
		}

		public static void purchaseProduct( string sku, string developerPayload )
		{
			string next = BillingTest.TakePurchase();
			if( next == "bought" )
				OpenIABEventManager.purchaseSucceededEvent?.Invoke( new Purchase { Sku = sku } );
			else if( next == "owned" )
				OpenIABEventManager.purchaseFailedEvent?.Invoke( 7, "Unable to buy item (response: 7:Item Already Owned)" );
			else
				OpenIABEventManager.purchaseFailedEvent?.Invoke( 1, "Unable to buy item (response: 1:User Canceled)" );
		}

		/// <summary>
		/// Always fails as not owned, since no purchase is kept; OpenIAB consumes an owned purchase
		/// and raises consumePurchaseSucceededEvent.
		/// </summary>
		public static void consumeProduct( Purchase purchase ) => OpenIABEventManager.consumePurchaseFailedEvent?.Invoke( "Item not owned: " + purchase.Sku );
	}
}
