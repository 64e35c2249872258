// Stand-in for the F.O.X ad-tracking SDK's FoxPlugin. Nothing is sent from here: the parameters
// added for the next LTV send are kept until that send takes them.
using System.Collections.Generic;

public static class FoxPlugin
{
	static readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public static void sendConversion(string url)
	{
	}

	public static void sendLtv(int cvId, string adId = null)
	{
		parameters.Clear();
	}

	public static void addParameter(string key, string value)
	{
		parameters[key] = value;
	}
}
