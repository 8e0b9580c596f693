/*
 * Result-screen tests kill the hero with one large blow, wait out the death delay and the screen's
 * count-up, then check each score part, the points awarded, the stored and reported high score,
 * the retry count and when an ad appears.
 */
using UnityEngine;
using Xunit;

public class ResultTests : GameTest
{
	const string Die = "send Player OnDamaged 1000";

	[Fact]
	public void ResultCountsUpEachPartInTurnAndAwardsPoints()
	{
		Lobby();
		Fight( false );
		// Fixed combo, stage and monster score make every part of the result known in advance.
		Get<Musa>( "Player" ).maxCombo = 4;
		Get<Stage>( "_MonsterManager" ).stageLevel = 3;
		Get<ScorePanelUI>( "ScorePanel" ).AddScore( 300 );
		Assert.Contains( "GameResult shown", Run( Die, "wait 3.1" ) );

		// The monster score comes first; 1.5 s later the wave lines have not started counting.
		string monsters = Run( "wait 1.5" );
		Assert.Contains( "lbMonsterScore: 300", monsters );
		Assert.Contains( "lbMonsterCount:  X 3", monsters );
		Assert.DoesNotContain( "lbWave", monsters );

		string rest = Run( "wait 10" );
		// The total is 300 monster + 450 wave + 1,200 combo = 1,950, and the 40 gold is added to
		// the 100 points already held, giving 140.
		foreach( string shown in new[] { "lbWaveScore: 450", "lbWaveCount:  X 3", "lbComboScore: 1,200", "lbComboCount:  X 4", "lbGoldPoint: 40", "lbTotalScore: 1,950", "Btn_Restart shown", "Btn_End shown" } )
			Assert.Contains( shown, rest );
		Assert.Equal( 140, PlayerPrefs.GetInt( "ABILITY_POINT" ) );
	}

	[Fact]
	public void ResultRunsOnRealTimeWhileTheGameIsPaused()
	{
		Lobby();
		Fight( false );
		Assert.Contains( "GameResult shown", Run( Die, "wait 3.1" ) );
		// With time stopped, the count-up still finishes within 5 s of host frames.
		Time.timeScale = 0;
		Assert.Contains( "Btn_Restart shown", Run( "wait 5" ) );
	}

	[Fact]
	public void OnlyAHigherTotalIsStoredAndReported()
	{
		Lobby();
		PlayerPrefs.SetInt( "HIGH_SCORE", 1000 );
		Fight( false );
		Get<ScorePanelUI>( "ScorePanel" ).AddScore( 1000 );
		// The 1,000 from monsters plus the other parts totals 1,500, above the stored 1,000, so it
		// is stored and reported.
		Assert.Contains( "HandleScoreReported : True", Run( Die, "wait 12" ) );
		Assert.Equal( 1500, PlayerPrefs.GetInt( "HIGH_SCORE" ) );

		Fight( false, "send GameResult OnRestart" );
		// The restarted run scores less, so nothing is reported and 1,500 stays.
		Assert.DoesNotContain( "LeaderBoard Report", Run( Die, "wait 12" ) );
		Assert.Equal( 1500, PlayerPrefs.GetInt( "HIGH_SCORE" ) );
		Ranking.GetInstance().ShowLeaderboard();
		Assert.Contains( "[leaderboard] YOUR_LEADERBOARD_ID: 1500\n", Run( "wait 0" ) );
	}

	[Fact]
	public void RestartCountsTheRetryAndReloadsTheFight()
	{
		Lobby();
		Fight( false );
		Run( Die, "wait 3.2" );
		Assert.Contains( "[level] newPublicMain", Run( "send GameResult OnRestart" ) );
		Assert.Equal( 1, ETCInfoManager.Instance.GetRetryCount() );
	}

	[Fact]
	public void ThreeRetriesBringAnAdUnlessAdsAreRemoved()
	{
		Lobby();
		Fight( false );
		// Each restart counts one retry, and three deaths pass with no ad.
		for( int retry = 1; retry <= 3; retry++ )
		{
			Assert.DoesNotContain( "[ad]", Run( Die, "wait 3.2" ) );
			Fight( false, "send GameResult OnRestart" );
		}
		// Cleared so that the ad on the fourth death shows it was created anew.
		RevMobMgr.revmob = null;
		Assert.Contains( "[ad] full-screen ad shown", Run( Die, "wait 3.2" ) );
		Assert.NotNull( RevMobMgr.revmob );
		Assert.Equal( 0, ETCInfoManager.Instance.GetRetryCount() );

		// With ads removed, retries climb to 3, and the death shows no ad and leaves the count as
		// it is.
		PlayerPrefs.SetInt( "A_BUY_ADDREMOVE5", 1 );
		ETCInfoManager.Instance.SetRemoveAdd();
		ETCInfoManager.Instance.AddRetryCount();
		ETCInfoManager.Instance.AddRetryCount();
		Fight( false, "send GameResult OnRestart" );
		Assert.DoesNotContain( "[ad]", Run( Die, "wait 3.2" ) );
		Assert.Equal( 3, ETCInfoManager.Instance.GetRetryCount() );
	}
}
