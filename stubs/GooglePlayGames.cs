// Stand-in for the Google Play Games plug-in, not the real thing: no server is reached. Sign-in succeeds with
// a local player who has no friends; reported scores are kept per leaderboard, and the leaderboard UI prints them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance = new PlayGamesPlatform();

		bool signedIn;
		Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public bool IsAuthenticated() => signedIn;

		public ILocalUser localUser => this;

		public void Authenticate( Action<bool> callback )
		{
			signedIn = true;
			callback( true );
		}

		public void LoadFriends( Action<bool> callback ) => callback( signedIn );

		public IUserProfile[] friends => new IUserProfile[0];

		public bool authenticated => signedIn;

		public bool underage => false;

		public string userName => "Player";

		public string id => "local";

		public void ReportScore( long score, string board, Action<bool> callback )
		{
			if( signedIn )
			{
				if( !scores.ContainsKey( board ) )
					scores[board] = new List<long>();
				scores[board].Add( score );
			}
			callback( signedIn );
		}

		public void ShowLeaderboardUI()
		{
			Engine.Print( "[leaderboard] " + ( scores.Count == 0 ? "no scores" : string.Join( "; ", scores.Select( b => b.Key + ": " + string.Join( ", ", b.Value.OrderByDescending( s => s ) ) ) ) ) );
		}
	}
}
