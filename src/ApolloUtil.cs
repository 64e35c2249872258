/*
 * Reports platform and device values: PlatformID is a constant, NoahID reads an ID from the Noah
 * SDK with a string fallback, and DeviceID maps the Unity device model string to an integer code.
 * Each property is static and recomputed on every get.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// アポロ向けのプラットフォーム情報
/// </summary>
public class ApolloUtil
{
	private static Dictionary<string, int> awa;

	/// <summary>
	/// プラットフォームのIDを取得
	/// </summary>
	public static int PlatformID
	{
		//1：Android　2：iOS
		get { return 2; }
	}

	/// <summary>
	/// 開発用：アドネットワークからNoahIDを受け取る
	/// </summary>
	public static string NoahID {
		get { 
			//SelfMade	null
			//Dev			NM-0000-I-A-00000000-00000-00000-00000
			string noahid = NoahUnity.Noah.Instance.GetNoahID();
			// A null ID from the SDK becomes the string "0", so callers never receive null.
			return (noahid != null) ? noahid : "0";
		}
	}

	/// <summary>
	/// 開発用：デバイス種類識別
	/// </summary>
	public static int DeviceID
	{
		get 
		{
			// Matches the exact model string. Several models share a code (iPhone3,1 and iPhone3,3
			// both give 4), and any model not listed gives 0.
			switch(UnityEngine.SystemInfo.deviceModel) 
			{
				//iPhone
				case("iPhone1,1"):
					return 1;
				case("iPhone1,2"):
					return 2;
				case("iPhone2,1"):
					return 3;
				case("iPhone3,1"):
					return 4;
				case("iPhone3,3"):
					return 4;
				case("iPhone4,1"):
					return 5;
				case("iPhone5,1"):
					return 6;
				case("iPhone5,2"):
					return 6;
				//iPod
				case("iPod1,1"):
					return 7;
				case("iPod2,1"):
					return 8;
				case("iPod3,1"):
					return 9;
				case("iPod4,1"):
					return 10;
				case("iPod5,1"):
					return 11;
				//iPad
				case("iPad1,1"):
					return 12;
				case("iPad2,1"):
					return 13;
				case("iPad2,2"):
					return 13;
				case("iPad2,3"):
					return 13;
				case("iPad2,4"):
					return 13;
				case("iPad2,5"):
					// Codes do not follow case order: iPad2,5 to iPad2,7 give 15, while iPad3,1
					// gives 14.
					return 15;
				case("iPad2,6"):
					return 15;
				case("iPad2,7"):
					return 15;
				case("iPad3,1"):
					return 14;
				case("iPad3,2"):
					return 14;
				case("iPad3,3"):
					return 14;
				case("iPad3,4"):
					return 16;
				case("iPad3,5"):
					return 16;
				case("iPad3,6"):
					return 16;
				
				//Android
				default:
					return 0;	// Android	
			}	
		}
	}
}
