using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Lazily created singleton that wraps Google Play Games sign-in and leaderboard posting through
/// Social.
/// </summary>
public class Ranking : MonoBehaviour {

	private static string LEADERBOARD_ID 	= "YOUR_LEADERBOARD_ID";
	
	public static bool bInit = false;
	
	private static Ranking _instance = null;
	
	public static Ranking GetInstance () 
	{    
		if ( null == _instance )
		{
			_instance = new GameObject ("Ranking").AddComponent<Ranking>();
		}
		return _instance;
	}
	
	public void RankingInit ()
	{
		//GooglePlay Init Setting , 시작 해서 인증 여부를 본다
		if (!PlayGamesPlatform.Instance.IsAuthenticated ()) 
		{
			//구글 플레이 게임 활성화 
			PlayGamesPlatform.Activate(); 
			
			// 인증 여부
			Social.localUser.Authenticate (HandleAuthenticated);
		}
	}
	
	//인증처리 결과값으로 온다..
	void HandleAuthenticated (bool success)
	{
		if( success )
		{
			//Load Friends List 친구를 불러온다.
			Social.localUser.LoadFriends(HandleFriendsLoaded);
			
			//사용자 정보 찍기, log 확인 가능
			Debug.Log ("Username: " + Social.localUser.userName +  "\nUser ID: " + Social.localUser.id + "\nIsUnderage: " + Social.localUser.underage);
			
			// bInit is set only when sign-in succeeds; on failure nothing is retried.
			bInit = true;
		}
	}
	
	void HandleFriendsLoaded (bool success)
	{
		//친구 찍기
		
		Debug.Log ("HandleFriendsLoaded : " + success);
		for (int i = 0; i < Social.localUser.friends.Length; i++)
		{
			Debug.Log ("Friend = " + Social.localUser.friends[i].ToString());
		}
	}    
	
	//@param  leaboardid  null이면 우리가 만든거 스코어 업로드
	public void ReportScore ( string leaderboardid, long score)
	{
		if( Social.localUser.authenticated )
		{
			Debug.Log ("LeaderBoard Report : " + leaderboardid + ", Score : " + score);
			if ( null == leaderboardid )
			{
				leaderboardid = LEADERBOARD_ID;
			}
			Social.ReportScore(score, leaderboardid, HandleScoreReported); // score를 해당 leaderboard에 전송
		}
	}

	public void HandleScoreReported (bool success)
	{
		Debug.Log ("*** HandleScoreReported : " + success);
	}
	//ingame 에서 호출
	public void ShowLeaderboard()
	{
		if ( Social.localUser.authenticated )
		{
			Social.ShowLeaderboardUI();
		}
	}
	
}
