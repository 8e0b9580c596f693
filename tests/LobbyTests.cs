/*
 * Lobby tests check the first-launch defaults in PlayerPrefs, the upgrade panel with its costs,
 * refusals and level cap, and the rank, exit, review and start buttons. Each test begins from a
 * fresh launch, so prefs set before a Run act on that launch only.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
	[Fact]
	public void FirstLaunchStoresStartingAbilitiesAndShowsTheLobby()
	{
		string output = Lobby();
		var keys = new[] { "ABILITY_HEALTH", "ABILITY_POWER", "ABILITY_POINT", "ABILITY_HEALTH_LEVEL", "ABILITY_POWER_LEVEL", "HIGH_SCORE" };
		// The stored defaults: health and power 100 at level 1, 100 points to spend, high score 0.
		Assert.Equal( new[] { 100, 100, 100, 1, 1, 0 }, keys.Select( PlayerPrefs.GetInt ) );
		Assert.Contains( "ReviewButton shown", output );
		Assert.Contains( "Button_RemoveAd shown", output );
		Assert.Contains( "Button_Quit shown", output );
		Assert.DoesNotContain( "iOSPanel", output );
		Assert.DoesNotContain( "CheatButton", output );
		Assert.Equal( 1, ETCInfoManager.Instance.GetIsFirstLobby() );
		Assert.True( PlayGamesPlatform.Instance.IsAuthenticated() );
		Assert.Contains( "[ad] full-screen ad shown", output );
	}

	[Fact]
	public void UpgradeRaisesLevelsByTheTable()
	{
		Lobby();
		PlayerPrefs.SetInt( "ABILITY_POINT", 400 );
		// At level 1 each upgrade costs 100 and adds 20 health or 10 power.
		string panel = Run( "send UIMgr onUpgradeClicked" );
		foreach( string shown in new[] { "lbHealthLevel: LV.1", "lbPowerPoint: 100", "lbPoints: 400", "lbHealthAddPoint: +20", "lbPowerAddPoint: +10", "lbHealthCost: 100", "lbPowerCost: 100" } )
			Assert.Contains( shown, panel );

		// 400 points minus two costs of 100 leaves 200; health becomes 100 + 20 = 120 and power
		// 100 + 10 = 110.
		Run( "send UIMgr onHealthPlusClicked", "send UIMgr onPowerPlusClicked" );
		var keys = new[] { "ABILITY_HEALTH_LEVEL", "ABILITY_HEALTH", "ABILITY_POWER_LEVEL", "ABILITY_POWER", "ABILITY_POINT" };
		Assert.Equal( new[] { 2, 120, 2, 110, 200 }, keys.Select( PlayerPrefs.GetInt ) );

		// The cheat toggle shows 10,200, which is 10,000 above the 200 left.
		Assert.Contains( "lbPoints: 10,200", Run( "send UIMgr onCheatToggle" ) );
		Assert.Contains( "ACMenuUpgrade hidden", Run( "send UIMgr onSaveClicked" ) );
		Run( "send UIMgr onUpgradeClicked" );
		// The upgrade button toggles the panel, so a second click closes it.
		Assert.Contains( "ACMenuUpgrade hidden", Run( "send UIMgr onUpgradeClicked" ) );
	}

	[Fact]
	public void UpgradeIsRefusedWhenPointsAreShort()
	{
		Lobby();
		PlayerPrefs.SetInt( "ABILITY_POINT", 50 );
		// 50 points is under the cost of 100, so both buys are refused and both buttons are dimmed
		// to alpha 0.5.
		string panel = Run( "send UIMgr onUpgradeClicked", "send UIMgr onHealthPlusClicked", "send UIMgr onPowerPlusClicked" );
		Assert.Equal( new[] { 1, 1, 50 }, new[] { "ABILITY_HEALTH_LEVEL", "ABILITY_POWER_LEVEL", "ABILITY_POINT" }.Select( PlayerPrefs.GetInt ) );
		Assert.Contains( "bgHealthBuyDisable: alpha 0.5", panel );
		Assert.Contains( "bgPowerBuyDisable: alpha 0.5", panel );
	}

	[Fact]
	public void UpgradeStopsAtTheLastLevelOfTheTable()
	{
		Lobby();
		PlayerPrefs.SetInt( "ABILITY_HEALTH_LEVEL", 30 );
		PlayerPrefs.SetInt( "ABILITY_POWER_LEVEL", 30 );
		PlayerPrefs.SetInt( "ABILITY_POINT", 100000 );
		// Level 30 is the last the table allows: even with points to spare neither buy goes
		// through and nothing is spent.
		Run( "send UIMgr onUpgradeClicked", "send UIMgr onHealthPlusClicked", "send UIMgr onPowerPlusClicked" );
		Assert.Equal( new[] { 30, 30, 100000 }, new[] { "ABILITY_HEALTH_LEVEL", "ABILITY_POWER_LEVEL", "ABILITY_POINT" }.Select( PlayerPrefs.GetInt ) );
	}

	[Fact]
	public void RankShowsTheLeaderboard()
	{
		Lobby();
		// The reported 500 is the score the leaderboard then lists.
		Ranking.GetInstance().ReportScore( null, 500 );
		Assert.Contains( "[leaderboard] YOUR_LEADERBOARD_ID: 500", Run( "send UIMgr onRankClicked" ) );
	}

	[Fact]
	public void ExitOpensThePopup()
	{
		Lobby();
		Assert.Contains( "PopupExit shown", Run( "send UIMgr onExitClicked" ) );
	}

	[Fact]
	public void ReviewIsRewardedOnceWhenTheAppComesBack()
	{
		Lobby();
		// Coming back without having opened the store page grants nothing.
		Run( "focus" );
		Assert.Equal( 100, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
		Assert.Contains( "[url] https://play.google.com/store/apps/details?id=", Run( "send UIMgr OnClickReview" ) );
		Assert.Contains( "ReviewButton hidden", Run( "focus" ) );
		// The 2,000-point reward is paid only for the first return after opening the store page; a
		// second round adds nothing, ending at 2,100.
		Run( "send UIMgr OnClickReview", "focus" );
		Assert.Equal( 2100, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
	}

	[Fact]
	public void StartResetsRetriesAndLoadsTheFight()
	{
		Lobby();
		ETCInfoManager.Instance.AddRetryCount();
		// Start clears the retry count and loads the newPublicMain level.
		Assert.Contains( "[level] newPublicMain", Run( "send UIMgr onStartClicked" ) );
		Assert.Equal( 0, ETCInfoManager.Instance.GetRetryCount() );
	}
}
