/*
 * Store tests steer the billing through BillingTest, setting a failed inventory query or the
 * outcome of the next purchase before acting. They check that startup reaches the lobby either way
 * and that remove-ads grants its points and flag only once.
 */
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	[Fact]
	public void StartFindsNoPurchaseAndLoadsTheLobby()
	{
		string output = Lobby();
		Assert.Contains( "[log] GoogleSkuInfo <GoogleSkuInfo> productId: com.sh.remove_ad\n", output );
		Assert.DoesNotContain( "did Buy", output );
		Assert.Contains( "[level] Lobby", output );
		Assert.True( StoreManager.Instance.FinishPrepareBuy_ );
		Assert.False( ETCInfoManager.Instance.IsRemoveAdd() );
	}

	[Fact]
	public void FailedInventoryReadsRemoveAdsFromPrefsAndStillLoadsTheLobby()
	{
		PlayerPrefs.SetInt( "A_BUY_ADDREMOVE5", 1 );
		// Set before the first launch, so the failed query happens at startup and remove-ads is
		// read from the stored flag.
		BillingTest.FailNextInventory = true;
		string output = Lobby();
		Assert.Contains( "[log] queryInventoryFailedEvent", output );
		Assert.Contains( "[level] Lobby", output );
		Assert.True( ETCInfoManager.Instance.IsRemoveAdd() );
		Assert.DoesNotContain( "Button_RemoveAd", output );
		Assert.DoesNotContain( "[ad]", output );
	}

	[Fact]
	public void UnpaidRemoveAdsGrantsNothing()
	{
		Lobby();
		// With no purchase outcome set, buying fails: no points, flag or button change after 1.1
		// s.
		Run( "send UIMgr onRemoveAdsClicked", "wait 1.1" );
		Assert.Equal( 100, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
		Assert.Equal( 0, PlayerPrefs.GetInt( "A_BUY_ADDREMOVE5" ) );
		Assert.False( ETCInfoManager.Instance.IsRemoveAdd() );
		Assert.NotNull( GameObject.Find( "Button_RemoveAd" ) );
	}

	[Theory]
	[InlineData( "bought" )]
	[InlineData( "owned" )]
	public void PaidRemoveAdsGrantsPointsOnceAndHidesTheButton( string outcome )
	{
		Lobby();
		// Both a new purchase and an already owned item count as bought.
		BillingTest.NextPurchase = outcome;
		Assert.Contains( "[ad] banner hidden", Run( "send UIMgr onRemoveAdsClicked" ) );
		// The 100 starting points plus 20,000 for the purchase.
		Assert.Equal( 20100, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
		Assert.Equal( 1, PlayerPrefs.GetInt( "A_BUY_ADDREMOVE5" ) );
		Assert.True( ETCInfoManager.Instance.IsRemoveAdd() );
		Assert.Contains( "Button_RemoveAd hidden", Run( "wait 1" ) );

		BillingTest.NextPurchase = "owned";
		// Already granted, a further owned result adds no points.
		Run( "send UIMgr onRemoveAdsClicked" );
		Assert.Equal( 20100, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
	}

	[Fact]
	public void StoreManager2WorksWhenCalled()
	{
		Lobby();
		// StoreManager2 is set up by hand; its inventory result prints after a wait of 0.1 s.
		StoreManager2.Instance.Init();
		StoreManager2.Instance.InitInApp();
		Assert.True( StoreManager2.Instance.FinishPrepareBuy_ );
		Assert.Contains( "queryInventorySucceededEvent: {purchases: 0, skus: remove_ad,com.sh.remove_ad,com.sh.remove_ad2}", Run( "wait 0.1" ) );

		// With no outcome set the purchase grants nothing, while an owned result sets
		// StoreManager2's own flag key.
		StoreManager2.Instance.TryBuyRemoveAdd();
		Assert.Equal( 0, PlayerPrefs.GetInt( "A_BUY_ADDREMOVE4" ) );
		Assert.False( ETCInfoManager.Instance.IsRemoveAdd() );

		BillingTest.NextPurchase = "owned";
		StoreManager2.Instance.TryBuyRemoveAdd();
		Assert.Equal( 1, PlayerPrefs.GetInt( "A_BUY_ADDREMOVE4" ) );
		Assert.True( ETCInfoManager.Instance.IsRemoveAdd() );
	}
}
