/*
 * Runs Google Play billing for the remove-ads item through the Prime31 GoogleIAB plugin. Init
 * subscribes the handlers to GoogleIABManager events, InitInApp starts the service, and billing
 * support triggers an inventory query for ItemArray_. Inventory and purchase results store 1 under
 * BUY_STRING_ in PlayerPrefs and have ETCInfoManager recompute its ad flag, which UiMgr reads.
 * Both inventory outcomes end in IntroManager.LoadNextLevel, so startup continues either way.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31 ;

public class StoreManager : BaseSingleton<StoreManager>
{
	// 인앱 초기화가 끝났는가 
	public bool		FinishPrepareBuy_ = false ;
	int				status_ = 0 ;
	public string	StoreKey_ = string.Empty ;


	/// <summary>
	/// Products queried for inventory; only index 1 is matched against purchases and bought by
	/// TryBuyRemoveAdd.
	/// </summary>
	private string[]	ItemArray_ = new string[]
	{
		"remove_ad",
		"com.sh.remove_ad",
		"com.sh.remove_ad2"
	};

	/// <summary>
	/// PlayerPrefs key for this store's purchase flag; ETCInfoManager.SetRemoveAdd adds it to
	/// StoreManager2's key, so a nonzero value in either removes ads.
	/// </summary>
	public static string BUY_STRING_ = "A_BUY_ADDREMOVE5" ;

	public void Init()
	{
		// Once billing has been reported supported the handlers are already attached, so
		// subscribing again is skipped.
		if( FinishPrepareBuy_ == true )
			return;

		LinkEventHandler() ;
	}

	private void LinkEventHandler()
	{
		// Must run before InitInApp so the billing results reach these handlers.
		GoogleIABManager.billingSupportedEvent			+= billingSupportedEvent ;
		GoogleIABManager.billingNotSupportedEvent		+= billingNotSupportedEvent ;
		GoogleIABManager.queryInventorySucceededEvent	+= queryInventorySucceededEvent ;
		GoogleIABManager.queryInventoryFailedEvent		+= queryInventoryFailedEvent ;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent  += purchaseCompleteAwaitingVerificationEvent ;
		GoogleIABManager.purchaseSucceededEvent			+= purchaseSucceededEvent ;
		GoogleIABManager.purchaseFailedEvent			+= purchaseFailedEvent ;
		GoogleIABManager.consumePurchaseSucceededEvent	+= consumePurchaseSucceededEvent ;
		GoogleIABManager.consumePurchaseFailedEvent		+= consumePurchaseFailedEvent ;
	}

	/// <summary>
	/// Called when billing is unsupported; clears the ready flag and detaches every handler so
	/// later plugin events are ignored.
	/// </summary>
	public void FinishInit() 
	{
		FinishPrepareBuy_ = false ;
		UnLinkEventHandler() ;
	}

	void UnLinkEventHandler() 
	{
		GoogleIABManager.billingSupportedEvent			-= billingSupportedEvent ;
		GoogleIABManager.billingNotSupportedEvent		-= billingNotSupportedEvent ;
		GoogleIABManager.queryInventorySucceededEvent	-= queryInventorySucceededEvent ;
		GoogleIABManager.queryInventoryFailedEvent		-= queryInventoryFailedEvent ;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent  -= purchaseCompleteAwaitingVerificationEvent ;
		GoogleIABManager.purchaseSucceededEvent			-= purchaseSucceededEvent ;
		GoogleIABManager.purchaseFailedEvent			-= purchaseFailedEvent ;
		GoogleIABManager.consumePurchaseSucceededEvent	-= consumePurchaseSucceededEvent ;
		GoogleIABManager.consumePurchaseFailedEvent		-= consumePurchaseFailedEvent ;
	}



	void billingSupportedEvent() 
	{
		StoreKey_ = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		// Marks billing ready, then asks for inventory, whose result arrives in one of the two
		// handlers below.
		FinishPrepareBuy_ = true;
		Req_Skus_Inventory();
	}
	void billingNotSupportedEvent( string error ) 
	{
		FinishInit();
	}
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) 
	{
		Debug.Log( "queryInventorySucceededEvent" );
		// A matching product means the item was bought earlier, so the flag is written back into
		// PlayerPrefs even if it was missing there.
		foreach (GooglePurchase tPurchase in purchases)
		{
			if( string.Compare( tPurchase.productId , ItemArray_[1] ) == 0 )
			{
				Debug.Log( string.Format("did Buy {0}" , tPurchase) );
				PlayerPrefs.SetInt(BUY_STRING_,1);
				ETCInfoManager.Instance.SetRemoveAdd();
			}
		}

		foreach (GoogleSkuInfo tSkuinfo in skus)
		{
			Debug.Log( string.Format("GoogleSkuInfo {0}" , tSkuinfo) );
		}
		IntroManager.LoadNextLevel();
	}

	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( string.Format( "queryInventoryFailedEvent {0}" , error) );
		FinishPrepareBuy_ = false ;
		// Recomputes the ad flag from whatever PlayerPrefs already hold, then continues startup.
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


	void purchaseSucceededEvent( GooglePurchase purchase ) 
	{
		Debug.Log( string.Format( "purchaseSucceededEvent: {0}",purchase) );
		// A successful purchase of the remove-ads product also grants 20000 ABILITY_POINT, e.g.
		// 150 becomes 20150, and hides the current banner.
		if( string.Compare( purchase.productId , ItemArray_[1] ) == 0 )
		{
			int tHave_Gold = PlayerPrefs.GetInt("ABILITY_POINT");
			tHave_Gold = tHave_Gold + 20000;
			PlayerPrefs.SetInt("ABILITY_POINT",tHave_Gold);
			PlayerPrefs.SetInt(BUY_STRING_,1);
			ETCInfoManager.Instance.SetRemoveAdd();
			if(RevMobMgr.revmob != null) {
				RevMobMgr.revmob.HideBanner();
			}
		}
	}
	
	void purchaseFailedEvent( string error ) 
	{
		// An already-owned error is treated as a purchase; the BUY_STRING_ check makes the flag
		// and the 20000-point grant happen only while the flag is still 0.
		if( error.IndexOf( "7:Item Already Owned") > 0 )
		{
			if( PlayerPrefs.GetInt(BUY_STRING_) == 0)
			{
				PlayerPrefs.SetInt(BUY_STRING_,1);
				ETCInfoManager.Instance.SetRemoveAdd();

				int tHave_Gold = PlayerPrefs.GetInt("ABILITY_POINT");
				tHave_Gold = tHave_Gold + 20000;
				PlayerPrefs.SetInt("ABILITY_POINT",tHave_Gold);

				if(RevMobMgr.revmob != null) {
					RevMobMgr.revmob.HideBanner();
				}				
			}
		}
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase ) 
	{
		Debug.Log( string.Format( "consumePurchaseSucceededEvent : {0}" , purchase ) );
	}
	
	void consumePurchaseFailedEvent( string error ) 
	{
		Debug.Log( string.Format( "consumePurchaseFailedEvent : {0}" , error ) );
	}	
	public void InitInApp()
	{	
		GoogleIAB.init ( StoreKey_ );
	}

	/// <summary>
	/// Resets state and unbinds the service; handlers stay subscribed until FinishInit runs.
	/// </summary>
	public void FinishInApp()
	{
		FinishPrepareBuy_ = false ;
		status_ = 0 ;
		StoreKey_ = string.Empty;
		GoogleIAB.unbindService ();
	}
	
	public void Req_Skus_Inventory()
	{		
		GoogleIAB.queryInventory (ItemArray_);
	}

	public void Req_Purchse_Item ( string item, string szPayload )
	{
		// A null item is ignored; a null payload uses the purchase call without a payload.
		if( item != null )
		{
			if( szPayload != null )
				GoogleIAB.purchaseProduct ( item,szPayload );
			else
				GoogleIAB.purchaseProduct ( item);
		}
	}

	public void Req_Consume_Item ( string item )
	{
		GoogleIAB.consumeProduct ( item );
	}

	void _OnCompletedVerifyReceipt(string ResultText , string payload , string signed_data , string signature)
	{
		// A result of 0 means verified and any other value calls TryBuyFailed; Convert.ToInt32
		// returns 0 for null and throws on non-numeric text.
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
	/// Entry point for the lobby's remove-ads button: buys ItemArray_[1] with no payload.
	/// </summary>
	public void TryBuyRemoveAdd()
	{
		Debug.Log("public void TryBuyRemoveAdd()");
		Req_Purchse_Item(ItemArray_[1],null) ;
	}
}
