/// <summary>
/// The game's F.O.X ad-tracking events: each is one LTV point sent through FoxPlugin. A stone
/// purchase is sent on the shop item's own F.O.X id with its price in yen.
/// </summary>
public static class FoxSupport
{
	private const int LtvCreateAccount = 1;
	private const int LtvTutorialStart = 2;
	private const int LtvProceedStory = 3;

	public static void CreateAccount()
	{
		FoxPlugin.sendLtv(LtvCreateAccount);
	}

	public static void TutorialStart()
	{
		FoxPlugin.sendLtv(LtvTutorialStart);
	}

	public static void ProceedStory(int story)
	{
		FoxPlugin.addParameter("story", story.ToString());
		FoxPlugin.sendLtv(LtvProceedStory);
	}

	public static void PurchaseStone(int foxid, string price)
	{
		FoxPlugin.addParameter("_price", price);
		FoxPlugin.addParameter("_currency", "JPY");
		FoxPlugin.sendLtv(foxid);
	}
}
