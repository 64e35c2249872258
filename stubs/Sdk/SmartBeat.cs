// Stand-in for the SmartBeat crash-reporting SDK's static SmartBeat class. No report is sent from
// here, so init, the screenshot and log switches and onPause have nothing to act on; the extra data
// that a report would carry is kept.
using System.Collections.Generic;

namespace SmartBeat
{
	public static class SmartBeat
	{
		static readonly Dictionary<string, string> extraData = new Dictionary<string, string>();

		public static void init(string appKey, bool enabled)
		{
		}

		public static void enableScreenshot()
		{
		}

		public static void enableLog()
		{
		}

		/// <summary>
		/// A null value takes the key out of the extra data.
		/// </summary>
		public static void addExtraData(string key, string value)
		{
			if (value == null)
			{
				extraData.Remove(key);
			}
			else
			{
				extraData[key] = value;
			}
		}

		public static void onPause(bool pauseStatus)
		{
		}
	}
}
