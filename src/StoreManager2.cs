/*
 * Handles the same remove-ads product through OpenIAB, which can choose among the Google, Amazon
 * and Yandex stores. Init subscribes the handlers to OpenIABEventManager events, and InitInApp
 * builds the store options and starts the service; billing support then queries inventory for
 * ItemArray_. Only the inventory-failure and already-owned purchase-failure paths change state:
 * they update the flag under this class's own BUY_STRING_ and refresh ETCInfoManager. The other
 * handlers only log.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using OnePF;
using Prime31 ;

public class StoreManager2 : BaseSingleton<StoreManager2>
{
	// 인앱 초기화가 끝났는가 
	public bool		FinishPrepareBuy_ = false ;
	int				status_ = 0 ;
	public string	StoreKey_ = string.Empty ;

	private string[]	ItemArray_ = new string[]
	{
		"remove_ad",
		"com.sh.remove_ad",
		"com.sh.remove_ad2"
	};

	/// <summary>
	/// Separate from StoreManager's key; ETCInfoManager sums both, so either store's flag removes
	/// ads.
	/// </summary>
	public static string BUY_STRING_ = "A_BUY_ADDREMOVE4" ;
	
	public void Init()
	{
		// Skips resubscribing once billing has been reported supported.
		if( FinishPrepareBuy_ == true )
			return;
		
		LinkEventHandler() ;
	}
	
	private void LinkEventHandler()
	{
		OpenIABEventManager.billingSupportedEvent			+= billingSupportedEvent ;
		OpenIABEventManager.billingNotSupportedEvent		+= billingNotSupportedEvent ;
		OpenIABEventManager.queryInventorySucceededEvent	+= queryInventorySucceededEvent ;
		OpenIABEventManager.queryInventoryFailedEvent		+= queryInventoryFailedEvent ;
		OpenIABEventManager.purchaseSucceededEvent			+= purchaseSucceededEvent ;
		OpenIABEventManager.purchaseFailedEvent				+= purchaseFailedEvent ;
		OpenIABEventManager.consumePurchaseSucceededEvent	+= consumePurchaseSucceededEvent ;
		OpenIABEventManager.consumePurchaseFailedEvent		+= consumePurchaseFailedEvent ;
	}
	
	/// <summary>
	/// Used when billing is unsupported: clears readiness and detaches all handlers.
	/// </summary>
	public void FinishInit() 
	{
		FinishPrepareBuy_ = false ;
		UnLinkEventHandler() ;
	}
	
	void UnLinkEventHandler() 
	{
		OpenIABEventManager.billingSupportedEvent			-= billingSupportedEvent ;
		OpenIABEventManager.billingNotSupportedEvent		-= billingNotSupportedEvent ;
		OpenIABEventManager.queryInventorySucceededEvent	-= queryInventorySucceededEvent ;
		OpenIABEventManager.queryInventoryFailedEvent		-= queryInventoryFailedEvent ;
		OpenIABEventManager.purchaseSucceededEvent			-= purchaseSucceededEvent ;
		OpenIABEventManager.purchaseFailedEvent				-= purchaseFailedEvent ;
		OpenIABEventManager.consumePurchaseSucceededEvent	-= consumePurchaseSucceededEvent ;
		OpenIABEventManager.consumePurchaseFailedEvent		-= consumePurchaseFailedEvent ;
	}
	
	
	
	void billingSupportedEvent() 
	{
		// Marks billing ready and requests inventory for ItemArray_.
		FinishPrepareBuy_ = true;
		Req_Skus_Inventory();
	}
	void billingNotSupportedEvent( string error ) 
	{
		FinishInit();
	}
	/// <summary>
	/// Only logs the inventory; unlike the failure path it neither loads the next level nor touches
	/// the purchase flag.
	/// </summary>
	void queryInventorySucceededEvent( Inventory inventory ) 
	{
		Debug.Log( "queryInventorySucceededEvent: " + inventory );
	}
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( string.Format( "queryInventoryFailedEvent {0}" , error) );
		// On failure, the flag is recomputed from stored PlayerPrefs and startup proceeds via
		// IntroManager.LoadNextLevel.
		FinishPrepareBuy_ = false ;
		ETCInfoManager.Instance.SetRemoveAdd();
		IntroManager.LoadNextLevel();
	}
	
	void purchaseCompleteAwaitingVerificationEvent( string signed_data , string signature ) 
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent" );
		Debug.Log( signature );
		Debug.Log( signed_data );
		
		Hashtable tResult = (Hashtable)Json.jsonDecode( signed_data );
		if (tResult.ContainsKey( "developerPayload" ) == false )
			return ;
		
	}
	
	
	void purchaseSucceededEvent( Purchase purchase ) 
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
	}
	
	void purchaseFailedEvent( int type , string error ) 
	{
		Debug.Log( string.Format( "purchaseFailedEvent : {0}/{1}" , type , error ) );
		// An already-owned error sets this store's flag once, while it is still 0, and hides the
		// banner; no points are granted here, unlike StoreManager.
		if( error.IndexOf( "7:Item Already Owned") > 0 )
		{
			if( PlayerPrefs.GetInt(BUY_STRING_) == 0)
			{
				PlayerPrefs.SetInt(BUY_STRING_,1);
				ETCInfoManager.Instance.SetRemoveAdd();
				if(RevMobMgr.revmob != null) {
					RevMobMgr.revmob.HideBanner();
				}
			}
		}
	}
	
	void consumePurchaseSucceededEvent( Purchase purchase ) 
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}
	
	void consumePurchaseFailedEvent( string error ) 
	{
		Debug.Log( string.Format( "consumePurchaseFailedEvent : {0}" , error ) );
	}	
	public void InitInApp()
	{	
		OpenIAB.mapSku( StoreKey_ , OpenIAB_Android.STORE_GOOGLE , "sku" );

		StoreKey_ = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		var base64EncodedPublicKey = StoreKey_;
		// Inventory check is off at init, with a 20000 ms inventory timeout and a 10000 ms
		// discovery timeout; stores are preferred in the order Google, Amazon, Yandex, and only
		// Google is given a public key.
		var options = new Options();
		options.checkInventoryTimeoutMs = 20000;
		options.discoveryTimeoutMs = 10000;
		options.checkInventory = false;
		options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		options.prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE, OpenIAB_Android.STORE_AMAZON, OpenIAB_Android.STORE_YANDEX};
		options.storeKeys = new Dictionary<string,string> { 
			{OpenIAB_Android.STORE_GOOGLE, base64EncodedPublicKey}
		};
		
		// Must follow Init so billingSupportedEvent reaches its handler.
		OpenIAB.init (options);


	}

	/// <summary>
	/// Clears state and unbinds; handlers remain attached until FinishInit runs.
	/// </summary>
	public void FinishInApp()
	{
		FinishPrepareBuy_ = false ;
		status_ = 0 ;
		StoreKey_ = string.Empty;
		OpenIAB.unbindService ();
	}
	
	public void Req_Skus_Inventory()
	{		
		OpenIAB.queryInventory (ItemArray_);	

	}
	
	public void Req_Purchse_Item ( string item, string szPayload )
	{
		// Null items are ignored; a null payload is sent as an empty string.
		if( item != null )
		{
			if( szPayload != null )
				OpenIAB.purchaseProduct ( item,szPayload );
			else
				OpenIAB.purchaseProduct ( item, string.Empty);	// dev vendor msg
		}
	}
	
	/// <summary>
	/// Consumption takes the Purchase object from OpenIAB rather than a product id.
	/// </summary>
	public void Req_Consume_Item ( Purchase item )
	{
		OpenIAB.consumeProduct ( item );
	}
	
	void _OnCompletedVerifyReceipt(string ResultText , string payload , string signed_data , string signature)
	{
		// 0 means verified and other values call TryBuyFailed; Convert.ToInt32 yields 0 for null
		// and throws FormatException on non-numeric text.
		int tVerifyResult = Convert.ToInt32(ResultText) ;
		
		// Google Verify Success
		if( tVerifyResult == 0 )
		{
			Hashtable ht = (Hashtable) Json.jsonDecode(signed_data);
			
			string orderId = ht["orderId"] as string;
			string productId = ht["productId"] as string;
			string developerPayload = ht["developerPayload"] as string;
			string purchaseToken = ht["purchaseToken"] as string;
			
			string purchaseTime = ht["purchaseTime"].ToString();
			long ticks = System.Convert.ToInt64(purchaseTime);
			
		}
		else
		{
			TryBuyFailed();
		}
	}
	
	public void SucceedBuy( string itemkey )
	{
	}
	
	public void TryBuyFailed()
	{
	}
	
	/// <summary>
	/// Buys ItemArray_[1] with an empty payload via Req_Purchse_Item; the lobby button calls
	/// StoreManager's version instead.
	/// </summary>
	public void TryBuyRemoveAdd()
	{
		Debug.Log("public void TryBuyRemoveAdd()");
		Req_Purchse_Item(ItemArray_[1],null) ;
	}
}
