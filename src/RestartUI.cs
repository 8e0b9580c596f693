/*
 * Drives the end-of-game results screen. It first hides every label and both buttons, then one
 * coroutine may show a full-screen ad and counts up the monster, wave, combo, gold and total
 * values in that order, pausing fShowSpeed seconds between steps. Scores come from ScorePanelUI,
 * Stage.stageLevel and Musa.maxCombo. Gold and the high score are saved to PlayerPrefs, and a new
 * high score is also sent through Ranking. The restart and end buttons appear only after the last
 * count finishes, and OnRestart raises the retry counter that the ad check reads.
 */
using UnityEngine;
using System.Collections;

public class RestartUI : MonoBehaviour {

	public UILabel lbMonsterScore;	// 몬스터 점수
	public UILabel lbWaveScore;		// 몬스터 웨이브 점수
	public UILabel lbComboScore;	// 콤보 점수
	public UILabel lbTotalScore;	// 합산 총얌

	public UILabel lbMonsterCount;	// 몬스터 측정 수
	public UILabel lbWaveCount;		// 몬스터 웨이브 수
	public UILabel lbComboCount;	// 콤보 횟수
	public UILabel lbGoldPoint;
	public GameObject Btn_Restart_;
	public GameObject Btn_End_;

	private ScorePanelUI scorePanelUI;
	private Stage stage;
	private Musa musa;
	private UIMgrInGame uimgr;

	private int monsterScore;
	private int waveScore;
	private int comboScore;

	private float rewardWaveBasicGold = 10f;
	private float rewardWaveGoldValue = 5f;

	public float fScoreUpSpeed = 1.0f;
	public float fShowSpeed = 1.0f;

	void Start()
	{
		Debug.Log ("RestartUI Start");
		// Each lookup calls GetComponent on the object it finds. The tagged ScorePanel and the
		// objects named _MonsterManager, Player and UIMgrInGame therefore need to exist when this
		// screen starts.
		scorePanelUI = GameObject.FindGameObjectWithTag( "ScorePanel" ).GetComponent<ScorePanelUI>();
		stage = GameObject.Find ("_MonsterManager").GetComponent<Stage>();
		musa = GameObject.Find ("Player").GetComponent<Musa>();
		uimgr = GameObject.Find ("UIMgrInGame").GetComponent<UIMgrInGame>() ;
		OffAllLabels();
		StartCoroutine(ShowScoreStep());
	}

	void ShowScore()
	{		
		monsterScore = scorePanelUI.getScore();
		waveScore = stage.stageLevel * monsterScore/2;
		comboScore = musa.maxCombo * 300;

		lbMonsterCount.text = " X " + string.Format("{0:#,###0}", monsterScore/100);
		lbMonsterScore.text = string.Format("{0:#,###0}", monsterScore);

		lbWaveCount.text = " X " + string.Format("{0:#,###0}", stage.stageLevel);
		lbWaveScore.text = string.Format("{0:#,###0}", waveScore) ;

		lbComboCount.text = " X " + string.Format("{0:#,###0}" , musa.maxCombo);
		lbComboScore.text = string.Format("{0:#,###0}" , comboScore);

		lbTotalScore.text = string.Format("{0:#,###0}", (monsterScore + waveScore + comboScore));

		int points = PlayerPrefs.GetInt("ABILITY_POINT");
		points += (int)(rewardWaveBasicGold + stage.stageLevel * (stage.stageLevel - 1) * rewardWaveGoldValue + 0.9f) ;
		lbGoldPoint.text = string.Format("{0:#,###0}",  points) ;

		PlayerPrefs.SetInt("ABILITY_POINT", points );

		int highScore = PlayerPrefs.GetInt("HIGH_SCORE");

		int getScore = monsterScore + waveScore + comboScore;

		if ( getScore > highScore )
		{
			PlayerPrefs.SetInt("HIGH_SCORE", getScore );
			Ranking.GetInstance().ReportScore (null, getScore);
		}	

	}
	
	void OffAllLabels()
	{
		lbMonsterScore.enabled = false;
		lbWaveScore.enabled = false;
		lbComboScore.enabled = false;
		lbTotalScore.enabled = false;

		lbMonsterCount.enabled = false;
		lbWaveCount.enabled = false;
		lbComboCount.enabled = false;
		lbGoldPoint.enabled = false;

		Btn_Restart_.SetActive( false );
		Btn_End_.SetActive( false );
	}

	IEnumerator ShowScoreStep()
	{
		// Unless ads are removed, reaching this screen with three or more retries resets the
		// counter and shows a RevMob full-screen ad. If no RevMob session exists, one is started
		// first. OnRestart adds one to that counter on each restart.
		if( false == ETCInfoManager.Instance.IsRemoveAdd() )
		{
			if( ETCInfoManager.Instance.GetRetryCount() >= 3)
			{
				// 초기화
				ETCInfoManager.Instance.InitRetryCount();

				if (RevMobMgr.revmob != null)
				{
					RevMobMgr.revmob.ShowFullscreen();
				}
				else
				{
					RevMobMgr.revmob = RevMob.Start (RevMobMgr.REVMOB_APP_IDS, gameObject.name);

					if (RevMobMgr.revmob != null)
					{
						RevMobMgr.revmob.ShowFullscreen();
					}
				}
			}
		}

		// Real time is used so the count up and the pauses between steps still run when timeScale is 0.
		float fCurTime = Time.realtimeSinceStartup;
		
		monsterScore = scorePanelUI.getScore();
		// The integer math runs left to right. For example, level 3 with monsterScore 2550 gives
		// 3*2550 = 7650, halved to 3825. A maxCombo of 12 gives 3600 combo points.
		waveScore = stage.stageLevel * monsterScore/2;
		comboScore = musa.maxCombo * 300;

		lbMonsterScore.enabled = true;
		lbMonsterCount.enabled = true;

		while ( true )
		{
			float fTime = Time.realtimeSinceStartup - fCurTime;			
			// The shown value grows linearly with real time and reaches the final score after 1 /
			// fScoreUpSpeed seconds, which is one second at the default. A score of 0 ends on the
			// first pass. "{0:#,###0}" groups thousands, and a float such as 1234.6 is shown
			// rounded as 1,235.
			float upvalue = monsterScore * ( fTime * fScoreUpSpeed );
			
			if ( upvalue >= monsterScore )
			{
				// monsterScore/100 is integer division, so 2550 shows as " X 25".
				lbMonsterCount.text = " X " + string.Format("{0:#,###0}", monsterScore/100);
				lbMonsterScore.text = string.Format("{0:#,###0}", monsterScore);
				break;
			}	
			else
			{
				lbMonsterCount.text = " X " + string.Format("{0:#,###0}", upvalue * 0.01f);
				lbMonsterScore.text = string.Format("{0:#,###0}", upvalue);
			}
			
			yield return new WaitForEndOfFrame();
		}

		fCurTime = Time.realtimeSinceStartup;
		// Waits fShowSpeed real seconds before the next step is revealed.
		while ( Time.realtimeSinceStartup - fCurTime < fShowSpeed )
			yield return new WaitForEndOfFrame();

		fCurTime = Time.realtimeSinceStartup;

		lbWaveScore.enabled = true;
		lbWaveCount.enabled = true;
			
		while ( true )
		{
			float fTime = Time.realtimeSinceStartup - fCurTime;
			
			float upvalue = waveScore * ( fTime * fScoreUpSpeed );
			
			if ( upvalue >= waveScore )
			{
				lbWaveCount.text = " X " + string.Format("{0:#,###0}", stage.stageLevel);
				lbWaveScore.text = string.Format("{0:#,###0}", waveScore) ;
				break;
			}	
			else
			{
				lbWaveCount.text = " X " + string.Format("{0:#,###0}" , upvalue *0.01f);
				lbWaveScore.text = string.Format("{0:#,###0}" , upvalue);
			}
			
			yield return new WaitForEndOfFrame();
		}

		fCurTime = Time.realtimeSinceStartup;
		while ( Time.realtimeSinceStartup - fCurTime < fShowSpeed )
			yield return new WaitForEndOfFrame();

		fCurTime = Time.realtimeSinceStartup;
		
		lbComboScore.enabled = true;
		lbComboCount.enabled = true;

		while ( true )
		{
			float fTime = Time.realtimeSinceStartup - fCurTime;

			float upvalue = comboScore * ( fTime * fScoreUpSpeed );
			
			if ( upvalue >= comboScore )
			{
				lbComboCount.text = " X " + string.Format("{0:#,###0}" , musa.maxCombo);
				lbComboScore.text = string.Format("{0:#,###0}" , comboScore);
				break;
			}	
			else
			{
				lbComboCount.text = " X " + string.Format("{0:#,###0}" , upvalue * 0.01f);
				lbComboScore.text = string.Format("{0:#,###0}" , upvalue);				
			}
			
			yield return new WaitForEndOfFrame();
		}

		fCurTime = Time.realtimeSinceStartup;
		while ( Time.realtimeSinceStartup - fCurTime < fShowSpeed )
			yield return new WaitForEndOfFrame();

		fCurTime = Time.realtimeSinceStartup;
		
		lbGoldPoint.enabled = true;

		int totalPoints = PlayerPrefs.GetInt("ABILITY_POINT");
		// The gold reward is 10 + level*(level-1)*5, with 0.9 added before truncation. Level 1
		// gives 10; level 3 gives 10 + 30 = 40.
		int totalGetPoints = (int)(rewardWaveBasicGold + stage.stageLevel * (stage.stageLevel - 1) * rewardWaveGoldValue + 0.9f) ;
		// The reward is saved before its count-up starts, so the gold is kept even if the screen
		// is left during the animation.
		PlayerPrefs.SetInt("ABILITY_POINT", totalPoints + totalGetPoints);

		while ( true )
		{
			float fTime = Time.realtimeSinceStartup - fCurTime;
			
			float upvalue = totalGetPoints * ( fTime * fScoreUpSpeed );
			
			if ( upvalue >= totalGetPoints )
			{
				lbGoldPoint.text = string.Format("{0:#,###0}" , totalGetPoints);

				break;
			}	
			else
			{
				lbGoldPoint.text = string.Format("{0:#,###0}" , upvalue);
			}
			
			yield return new WaitForEndOfFrame();
		}

		fCurTime = Time.realtimeSinceStartup;
		while ( Time.realtimeSinceStartup - fCurTime < fShowSpeed )
			yield return new WaitForEndOfFrame();

		lbTotalScore.enabled = true;
		
		fCurTime = Time.realtimeSinceStartup;
		
		int totalscore = monsterScore + waveScore + comboScore ;
		
		int highScore = PlayerPrefs.GetInt("HIGH_SCORE");
		
		// The high score is stored and reported before the total count-up begins.
		// Ranking.ReportScore with a null id falls back to its own leaderboard id and does nothing
		// unless the local user is authenticated.
		if(totalscore > highScore)
		{
			PlayerPrefs.SetInt("HIGH_SCORE", totalscore);
			Ranking.GetInstance().ReportScore (null, totalscore);
		}

		while ( true )
		{
			float fTime = Time.realtimeSinceStartup - fCurTime;
			
			float upvalue = totalscore * ( fTime * fScoreUpSpeed );
			
			if ( upvalue >= totalscore )
			{
				lbTotalScore.text = string.Format("{0:#,###0}", totalscore);
				break;
			}	
			else
			{
				lbTotalScore.text = string.Format("{0:#,###0}", upvalue);
			}
			
			yield return new WaitForEndOfFrame();
		}

		// The buttons are reactivated only after the total count has finished.
		Btn_Restart_.SetActive( true );
		Btn_End_.SetActive( true );
	}

	public void OnRestart ()
	{
		Debug.Log ("OnRestart");
		ETCInfoManager.Instance.AddRetryCount();
		Application.LoadLevel ("NewPublicMain");
	}
}
