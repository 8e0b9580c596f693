using UnityEngine;

public class ETCInfoManager : BaseSingleton< ETCInfoManager>
{
	private int 	RetryCount_ = 0 ;
	private bool	RemoveAd_ = false ;
	private int		InLobbyCount_ = 0 ;
	private float	ShowTime_ = 0.0f ;

	//Reset RetryCount
	public void InitRetryCount()
	{
		RetryCount_ = 0 ;
	}

	// Add Retry Count
	public void AddRetryCount()
	{
		RetryCount_++ ;
	}

	// Get RetryCount
	public int GetRetryCount()
	{
		return RetryCount_;
	}

	public void SetRemoveAdd()
	{
		// Ads count as removed if either store's flag is set. A missing key reads as 0, so both
		// unset gives 0, meaning not bought.
		int tBuyState = PlayerPrefs.GetInt( StoreManager.BUY_STRING_ ) + PlayerPrefs.GetInt( StoreManager2.BUY_STRING_ );
		if( tBuyState > 0 )
			RemoveAd_ = true ; 
		else
			RemoveAd_ = false ; 
	}

	// get Remove add buy
	public bool IsRemoveAdd()
	{
		return RemoveAd_;
	}
	
	// add InFirstLobby 
	// call UiMgr startFunc
	public void AddFirstLobby()
	{
		// Held only in memory, so the count starts at 0 on each launch.
		InLobbyCount_++;
	}

	// get Is FirstLobby by InLobby Count_
	public int GetIsFirstLobby()
	{
		return InLobbyCount_;
	}
	
	// set ShowTime
	public void SetShowTime( float showtime)
	{
		ShowTime_ = showtime;
	}

	// get LastShowTime 
	public float GetLastShowTime()
	{
		return ShowTime_;
	}
}
