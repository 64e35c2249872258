// Stand-in for the Lobi SDK's LobiCoreAPIBridge (sign-up and user name). The Lobi servers are not
// reachable from this machine: each call answers at once, through the message named by the
// caller on the object named by the caller, with a JSON text giving the network-error status
// and an error text.
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	public static class LobiCoreAPIBridge
	{
		public static void SignupWithBaseName(string gameObjectName, string callbackMethodName, string baseName)
		{
			Answer(gameObjectName, callbackMethodName);
		}

		public static void SignupWithBaseName(string gameObjectName, string callbackMethodName, string baseName, string encryptedExId, string iv)
		{
			Answer(gameObjectName, callbackMethodName);
		}

		public static void UpdateUserName(string gameObjectName, string callbackMethodName, string name)
		{
			Answer(gameObjectName, callbackMethodName);
		}

		static void Answer(string gameObjectName, string callbackMethodName)
		{
			GameObject receiver = GameObject.Find(gameObjectName);
			if (receiver != null)
			{
				string message = "{\"status_code\":" + (int)APIStatusCode.NetworkError + ",\"error\":\"Lobi is not reachable\"}";
				receiver.SendMessage(callbackMethodName, message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
