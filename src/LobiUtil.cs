using UnityEngine;

/// <summary>
/// Lobi helpers of the friend screen: the game's community page opens in the browser.
/// </summary>
public static class LobiUtil
{
	private const string CommunityURL = "https://web.lobi.co/";

	public static void OpenLobiCommunity()
	{
		Application.OpenURL(CommunityURL);
	}
}
