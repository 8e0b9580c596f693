/*
 * Runs the lobby: menu buttons, the ability-upgrade panel, the remove-ads and review buttons, and
 * RevMob ads. Awake seeds PlayerPrefs defaults on the first run and sets button visibility; Start
 * counts the lobby entry, starts ranking and shows an ad. The upgrade fields cache PlayerPrefs
 * values: onUpgradeClicked loads them, the plus buttons change and save them, and Update redraws
 * every label from them each frame.
 */
using UnityEngine;

public class UiMgr : MonoBehaviour
{
	/// <summary>
	/// Cached values for the upgrade panel; all stay 0 until onUpgradeClicked loads them, so Update
	/// shows zeros before that.
	/// </summary>
	private int healthPoint;
	private int powerPoint;
	private int upgradePoint;
	private int healthAddPoint;
	private int powerAddPoint;
	private int hpLevel;
	private int powerLevel;
	private int hpRequireGold;
	private int powerRequireGold;
	/// <summary>
	/// Set by OnClickReview and consumed by OnApplicationFocus to grant the review reward once.
	/// </summary>
	private bool bClickReview_ = false ;

	public GameObject ACMenuMain;
	public GameObject ACMenuUpgrade;

	public UILabel lbHealthLevel;
	public UILabel lbPowerLevel;
	public UILabel lbHealthPoint;
	public UILabel lbPowerPoint;
	public UILabel lbPoints;
	public UILabel lbHealthAddPoint;
	public UILabel lbPowerAddPoint;
	public UILabel lbHealthCost;
	public UILabel lbPowerCost;
	public UISprite bgHealthBuyDisable;
	public UISprite bgPowerBuyDisable;

	public UILabel lbHighScore;
	public GameObject iOSPanel;
	public GameObject Button_RemoveAd_;
	public GameObject CheatButton;

	public GameObject ReviewButton_ ;
	public GameObject Button_Quit_;

	public GameObject PopupExit_ ;

	void Awake()
	{

		// A missing key reads as 0, so the review button shows until the reward has been granted.
		if( PlayerPrefs.GetInt("REVIEW_COMPLETE") == 0 )
		{
			ReviewButton_.SetActive (true) ;
		}
		else
		{
			ReviewButton_.SetActive(false);
		}

		// First run only: seeds 100 health, power and points with both levels at 1, so level-1
		// table lookups start at row 0.
		if( PlayerPrefs.GetInt("ABILITY_INIT") == 0 )
		{
			PlayerPrefs.SetInt("ABILITY_INIT",1);
			PlayerPrefs.SetInt("ABILITY_HEALTH", 100 );
			PlayerPrefs.SetInt("ABILITY_POWER", 100 );
			PlayerPrefs.SetInt("ABILITY_POINT", 100 );	
			PlayerPrefs.SetInt("ABILITY_HEALTH_LEVEL", 1 );	
			PlayerPrefs.SetInt("ABILITY_POWER_LEVEL", 1 );
			PlayerPrefs.SetInt("HIGH_SCORE",0);
		}

		Button_Quit_.SetActive(true);
		iOSPanel.SetActive(false);

		if(ETCInfoManager.Instance.IsRemoveAdd())
		{
			Button_RemoveAd_.SetActive(false);
		}
		else
		{
			Button_RemoveAd_.SetActive(true);
		}
		CheatButton.SetActive(false);
	}

	void Start ()
	{
		ETCInfoManager.Instance.AddFirstLobby();

		Ranking.GetInstance().RankingInit () ;

		GameObject.Find("UIMgr").GetComponent<UiMgr>().showBanner();
	}

	void Update ()
	{
		lbHealthLevel.text = "LV." + hpLevel;
		// The #,###0 format groups thousands and keeps at least one digit, e.g. 20100 shows as
		// 20,100 and 0 as 0.
		lbHealthPoint.text = string.Format("{0:#,###0}", healthPoint);;
		lbPowerLevel.text = "LV." + powerLevel;
		lbPowerPoint.text = string.Format("{0:#,###0}", powerPoint);;
		lbPoints.text = string.Format("{0:#,###0}", upgradePoint);
		lbHealthAddPoint.text = "+" + string.Format("{0:#,###0}", healthAddPoint);;
		lbPowerAddPoint.text = "+" + string.Format("{0:#,###0}", powerAddPoint);;
		lbHealthCost.text = string.Format("{0:#,###0}", hpRequireGold);;
		lbPowerCost.text = string.Format("{0:#,###0}", powerRequireGold);
		
		// A half-opaque overlay marks an upgrade the points can't pay for, e.g. 100 points against
		// a cost of 150.
		if (upgradePoint < hpRequireGold)
		{
			bgHealthBuyDisable.alpha = 0.5f;
		}
		else
		{
			bgHealthBuyDisable.alpha = 0.0f;
		}

		if (upgradePoint < powerRequireGold)
		{
			bgPowerBuyDisable.alpha = 0.5f;
		}
		else
		{
			bgPowerBuyDisable.alpha = 0.0f;
		}

		lbHighScore.text = string.Format( "{0:#,###0}", PlayerPrefs.GetInt("HIGH_SCORE") );

		CheckAndRemoveButton();
	}

	private float Elapsed_Check_Time_ = 0.0f ;
	/// <summary>
	/// Time accumulates only while the button is visible; after more than 1.0 s the flag is checked
	/// and the timer restarts, so the check runs about once a second.
	/// </summary>
	private void CheckAndRemoveButton()
	{
		if (Button_RemoveAd_.activeSelf)
		{
			Elapsed_Check_Time_ += Time.deltaTime ;
			if( Elapsed_Check_Time_ > 1.0f )
			{
				if(ETCInfoManager.Instance.IsRemoveAdd())
				{
					Button_RemoveAd_.SetActive(false);
				}
				Elapsed_Check_Time_ = 0.0f ;
			}
		}
	}

	public void showBanner()
	{
		if(ETCInfoManager.Instance.IsRemoveAdd())
		{ 
			return;
		}
		
		if(RevMobMgr.revmob == null) { 
			RevMobMgr.revmob = RevMob.Start(RevMobMgr.REVMOB_APP_IDS, this.gameObject.name);
		}
		
		if(RevMobMgr.revmob != null) {
			int iScreenWidth = Screen.width;
			int iScreenHeight = Screen.height ;
			
			// The ad is 1/10 of the screen height and 7 times as wide, centred: on 1920x1080 that
			// is 756x108 at x 582, values that are only logged.
			int iAdHeight = iScreenHeight/10;
			int iAdWidth = iAdHeight *7;
			
			int posx = iScreenWidth/2 -(iAdWidth/2);
			
			Debug.Log(string.Format("{0}/{1}/{2}/{3}", posx,iScreenHeight,iAdWidth,iAdHeight));

			RevMobMgr.revmob.ShowFullscreen();
		}
	}

	public void removeAds()
	{
		// Needs both a session and a banner; clearing revmob lets showBanner start a new session
		// next time.
		if(RevMobMgr.revmob == null || RevMobMgr.banner == null) {
			return;
		}
		
		RevMobMgr.banner.Hide();
		RevMobMgr.banner.Release();
		RevMobMgr.revmob = null;
	}

	public void SessionIsStarted()
	{
		Debug.Log("Session started.");
	}

	public void SessionNotStarted(string revMobAdType)
	{
		Debug.Log("Session not started.");
	}

	public void AdDidReceive(string revMobAdType)
	{
		Debug.Log("LOBBY] Ad did receive. " + Application.loadedLevel);
	}

	public void AdDidFail(string revMobAdType)
	{
		Debug.Log("Ad did fail.");
	}

	public void AdDisplayed(string revMobAdType)
	{
		Debug.Log("LOBBY] Ad displayed." + Application.loadedLevel);
	}

	public void UserClickedInTheAd(string revMobAdType)
	{
		Debug.Log("Ad clicked.");
	}

	public void UserClosedTheAd(string revMobAdType)
	{
		Debug.Log("Ad closed.");
	}

	public void InstallDidReceive(string message)
	{
		Debug.Log("Install received");
	}

	public void InstallDidFail(string message)
	{
		Debug.Log("Install not received");
	}

	public void onStartClicked ()
	{
		ETCInfoManager.Instance.InitRetryCount();
		Application.LoadLevel("newPublicMain");
	}
	
	/// <summary>
	/// Initialises ranking if bInit is still false, then shows the leaderboard.
	/// </summary>
	public void onRankClicked ()
	{
		Debug.Log("Rank Clicked") ;

		// Rank Google
		if( Ranking.bInit == false )
		{
			Ranking.GetInstance().RankingInit() ;
		}
		Ranking.GetInstance().ShowLeaderboard() ;

	}
	
	public void onExitClicked ()
	{
		if( PopupExit_.activeSelf == false )
		{
			PopupExit_.SetActive( true ) ;
		}
	}

	public void onUpgradeClicked ()
	{
		// Opening reloads stats from PlayerPrefs, so points granted elsewhere since the last open
		// appear; closing just hides the panel.
		if (ACMenuUpgrade.activeSelf == false)
		{
			ACMenuUpgrade.SetActive(true);
			healthPoint = PlayerPrefs.GetInt("ABILITY_HEALTH");
			powerPoint = PlayerPrefs.GetInt("ABILITY_POWER");
			upgradePoint = PlayerPrefs.GetInt("ABILITY_POINT");
			hpLevel = PlayerPrefs.GetInt("ABILITY_HEALTH_LEVEL");
			powerLevel = PlayerPrefs.GetInt("ABILITY_POWER_LEVEL");
			// Row is level minus 1; column 2 is health's increment, column 1 power's, column 3 the
			// cost, e.g. level 3 reads row 2.
			healthAddPoint = Upgrade.UPGRADE_DATA[hpLevel-1, 2];
			powerAddPoint = Upgrade.UPGRADE_DATA[powerLevel-1, 1];
			hpRequireGold = Upgrade.UPGRADE_DATA[hpLevel-1, 3];
			powerRequireGold = Upgrade.UPGRADE_DATA[powerLevel-1, 3];
		}
		else
		{
			ACMenuUpgrade.SetActive(false);
		}
	}

	public void onRemoveAdsClicked()
	{
		Debug.Log("Remove Ads");
		StoreManager.Instance.TryBuyRemoveAdd();
	}

	public void onRestoreAdsClicked()
	{
		Debug.Log("Restore Ads");
	}

	public void onHealthPlusClicked ()
	{
		// With 10 table rows, a level-10 stat cannot rise, while level 9 becomes 10 and reads row
		// 9, the last.
		if (upgradePoint < hpRequireGold || hpLevel >= Upgrade.UPGRADE_DATA.GetLength(0))
			return;
		
		hpLevel = hpLevel + 1;
		upgradePoint = upgradePoint - hpRequireGold;
		// The increment from the old level's row is applied before the row is replaced below.
		healthPoint = healthPoint +  healthAddPoint;
		
		hpRequireGold = Upgrade.UPGRADE_DATA[hpLevel-1, 3];
		healthAddPoint = Upgrade.UPGRADE_DATA[hpLevel-1, 2];
		
		PlayerPrefs.SetInt("ABILITY_HEALTH_LEVEL",hpLevel);
		PlayerPrefs.SetInt("ABILITY_HEALTH",healthPoint);
		PlayerPrefs.SetInt("ABILITY_POINT",upgradePoint);
	}
	
	public void onPowerPlusClicked ()
	{
		if (upgradePoint < powerRequireGold || powerLevel >= Upgrade.UPGRADE_DATA.GetLength(0))
			return;
		
		powerLevel = powerLevel + 1;
		upgradePoint = upgradePoint - powerRequireGold;
		powerPoint = powerPoint +  powerAddPoint;
		
		powerRequireGold = Upgrade.UPGRADE_DATA[powerLevel-1, 3];
		powerAddPoint = Upgrade.UPGRADE_DATA[powerLevel-1, 1];
		
		PlayerPrefs.SetInt("ABILITY_POWER_LEVEL",powerLevel);
		PlayerPrefs.SetInt("ABILITY_POWER",powerPoint);
		PlayerPrefs.SetInt("ABILITY_POINT",upgradePoint);
	}

	public void onSaveClicked ()
	{
		ACMenuUpgrade.SetActive(false);
	}

	public void onCheatToggle()
	{
		// Changes only the cached points; they reach PlayerPrefs only when a later upgrade writes
		// ABILITY_POINT.
		upgradePoint = upgradePoint + 10000;
	}


	public void OnClickReview()
	{
		bClickReview_ = true ;
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.trash.shadowhunter2&reviewId=0") ;
	}
	
	private void OnApplicationFocus()
	{ 
		// Runs on focus change after the review click; setting REVIEW_COMPLETE first limits the
		// 2000-point reward to once, and the cached upgradePoint is not updated.
		if( bClickReview_ == true )
		{
			if( PlayerPrefs.GetInt("REVIEW_COMPLETE") == 0)
			{
				PlayerPrefs.SetInt("REVIEW_COMPLETE" , 1);
				int tHave_Gold = PlayerPrefs.GetInt("ABILITY_POINT");
				tHave_Gold = tHave_Gold + 2000;
				PlayerPrefs.SetInt("ABILITY_POINT", tHave_Gold);
				ReviewButton_.SetActive(false);
			}
			bClickReview_ = false ;
		}
	}
}
