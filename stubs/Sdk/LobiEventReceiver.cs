// Stand-in for the Lobi SDK's LobiEventReceiver, the object that hands the SDK's events to the
// game's actions. It is made on first use when no scene or prefab made one.
using System;
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	public class LobiEventReceiver : MonoBehaviour
	{
		static LobiEventReceiver instance;

		public Action<bool> IsBoundWithLobiAccountAction;

		public static LobiEventReceiver Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject receiver = new GameObject("LobiEventReceiver");
					DontDestroyOnLoad(receiver);
					instance = receiver.AddComponent<LobiEventReceiver>();
				}
				return instance;
			}
		}
	}
}
