using System.Collections.Generic;

/// <summary>
/// The ad SDK session and banner shared by the lobby, the store and the result screen.
/// </summary>
public class RevMobMgr
{
	public static RevMob revmob;
	public static RevMobBanner banner;

	public static Dictionary<string, string> REVMOB_APP_IDS = new Dictionary<string, string>()
	{
		{ "Android", "YOUR_REVMOB_ANDROID_APP_ID" },
		{ "IOS", "YOUR_REVMOB_IOS_APP_ID" }
	};
}
