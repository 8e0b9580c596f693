// Stand-in for Prime31's Google in-app billing plug-in, not the real thing: no store is reached. Billing is
// supported, the inventory lists the asked products and holds no purchase, and a purchase fails, unless a
// test's own call (BillingTest) says otherwise. Its events are raised at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class GooglePurchase
{
	public string productId;

	public override string ToString() => "<GooglePurchase> productId: " + productId;
}

public class GoogleSkuInfo
{
	public string productId;

	public override string ToString() => "<GoogleSkuInfo> productId: " + productId;
}

public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

public static class GoogleIAB
{
	/// <summary>
	/// Ignores the key and raises billingSupportedEvent at once; the plug-in binds to the store
	/// service and reports support later.
	/// </summary>
	public static void init( string publicKey ) => GoogleIABManager.billingSupportedEvent?.Invoke();

	/// <summary>
	/// Does nothing here; the plug-in releases the store service.
	/// </summary>
	public static void unbindService() { }

	public static void queryInventory( string[] skus )
	{
		if( BillingTest.TakeInventoryFailure() )
			GoogleIABManager.queryInventoryFailedEvent?.Invoke( "Error refreshing inventory (querying owned items)." );
		else
			GoogleIABManager.queryInventorySucceededEvent?.Invoke( new List<GooglePurchase>(), skus.Select( s => new GoogleSkuInfo { productId = s } ).ToList() );
	}

	public static void purchaseProduct( string sku ) => purchaseProduct( sku, "" );

	public static void purchaseProduct( string sku, string developerPayload )
	{
		string next = BillingTest.TakePurchase();
		if( next == "bought" )
		{
			var json = JsonSerializer.Serialize( new Dictionary<string, object> { { "productId", sku }, { "developerPayload", developerPayload } } );
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke( json, "" );
			GoogleIABManager.purchaseSucceededEvent?.Invoke( new GooglePurchase { productId = sku } );
		}
		else if( next == "owned" )
			GoogleIABManager.purchaseFailedEvent?.Invoke( "Unable to buy item (response: 7:Item Already Owned)" );
		else
			GoogleIABManager.purchaseFailedEvent?.Invoke( "Unable to buy item (response: 1:User Canceled)" );
	}

	/// <summary>
	/// Always fails as not owned, since this stub keeps no purchase; the plug-in consumes an owned
	/// purchase and raises consumePurchaseSucceededEvent.
	/// </summary>
	public static void consumeProduct( string sku ) => GoogleIABManager.consumePurchaseFailedEvent?.Invoke( "Item not owned: " + sku );
}

namespace Prime31
{
	public static class Json
	{
		// A JSON object becomes a Hashtable, an array an ArrayList; null when the text is not JSON.
		public static object jsonDecode( string json )
		{
			try
			{
				using( var doc = JsonDocument.Parse( json ) )
					return Read( doc.RootElement );
			}
			catch( JsonException )
			{
				return null;
			}
		}

		static object Read( JsonElement e )
		{
			switch( e.ValueKind )
			{
				case JsonValueKind.Object:
					var table = new Hashtable();
					foreach( var p in e.EnumerateObject() )
						table[p.Name] = Read( p.Value );
					return table;
				case JsonValueKind.Array: return new ArrayList( e.EnumerateArray().Select( Read ).ToList() );
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64( out long l ) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
