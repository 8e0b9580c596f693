// Stand-in for the RevMob ad SDK, not the real thing: no ad network is reached. A session sends the SDK's
// callbacks to the object named at its start by SendMessage; an ad shown is printed.
using System.Collections.Generic;
using UnityEngine;

public class RevMob
{
	string objectName;

	public static RevMob Start( Dictionary<string, string> appIds, string gameObjectName )
	{
		var session = new RevMob { objectName = gameObjectName };
		session.Send( "SessionIsStarted" );
		return session;
	}

	void Send( string method, string adType = null )
	{
		GameObject go = GameObject.Find( objectName );
		if( go != null && adType == null )
			go.SendMessage( method );
		else if( go != null )
			go.SendMessage( method, adType );
	}

	public void ShowFullscreen()
	{
		Send( "AdDidReceive", "Fullscreen" );
		Engine.Print( "[ad] full-screen ad shown" );
		Send( "AdDisplayed", "Fullscreen" );
	}

	public void HideBanner() => Engine.Print( "[ad] banner hidden" );
}

public class RevMobBanner
{
	public void Hide() => Engine.Print( "[ad] banner hidden" );

	public void Release() { }
}
