// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java
// here: the classes and members the game reaches are answered by the class's simple name with
// plain values of this machine (network up, free disk space, the runtime's memory, a clipboard
// kept in memory, a launch intent with no link). Any other member throws.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static string clipboard = string.Empty;
		static AndroidJavaObject mainActivity;
		static AndroidJavaObject currentActivity;

		readonly string className;
		AndroidJavaObject intent;
		string action;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className.Substring(className.LastIndexOf('.') + 1);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)Answer(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)Answer(methodName, args);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return (FieldType)Answer(fieldName, new object[0]);
		}

		public void Dispose()
		{
		}

		object Answer(string member, object[] args)
		{
			switch (className + "." + member)
			{
			case "Utils.GetSystemMemorySize":
				return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
			case "Utils.GetStorageFreeKB_":
				return StorageFreeKB((string)args[0]);
			case "Utils.IsConnectNetwork":
				// The game server is on this machine, so the loopback interface counts.
				return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);
			case "Utils.IsMannerMode":
				return false;
			case "Utils.HMACSHA1":
				using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes((string)args[0])))
				{
					return hmac.ComputeHash(Encoding.UTF8.GetBytes((string)args[1]));
				}
			case "Utils.GetClipBoard":
				return clipboard;
			case "Utils.SetClipBoard":
				clipboard = (string)args[0];
				return null;
			case "Utils.ShowAlert":
			case "Utils.ShowAlert2":
				// No one is here to press a button, so the alert is only written out.
				Console.WriteLine("[alert] " + args[0] + ": " + args[1]);
				return null;
			case "Utils.AvoidIdleTimer":
				return null;
			case "MainActivity.instance":
				return mainActivity ?? (mainActivity = new AndroidJavaObject("MainActivity"));
			case "MainActivity.GetGCMRegistrationId":
				// No push service registers this machine.
				return string.Empty;
			case "MainActivity.SetUuid":
			case "MainActivity.SendMessageCounter":
				return null;
			case "UnityPlayer.currentActivity":
				return currentActivity ?? (currentActivity = new AndroidJavaObject("android.app.Activity"));
			case "Activity.getIntent":
				return intent ?? (intent = new AndroidJavaObject("android.content.Intent") { action = "android.intent.action.MAIN" });
			case "Intent.getAction":
				return action;
			case "Intent.setAction":
				action = (string)args[0];
				return this;
			case "Intent.getData":
				// The program is started plainly, not from a link.
				return null;
			case "NakamapBridge.NakamapSetAccountBaseName":
			case "NakamapBridge.NakamapChatView":
				return null;
			}
			throw new NotSupportedException("No Java member " + className + "." + member + " on this machine");
		}

		/// <summary>
		/// Free space in KB of the disk holding the path, or its nearest folder that exists here.
		/// </summary>
		static int StorageFreeKB(string path)
		{
			DirectoryInfo folder = new DirectoryInfo(path);
			while (!folder.Exists && folder.Parent != null)
			{
				folder = folder.Parent;
			}
			return (int)Math.Min(new DriveInfo(folder.FullName).AvailableFreeSpace / 1024, int.MaxValue);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
