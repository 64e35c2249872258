/*
 * Starts the SmartBeat reporting SDK when the component wakes, then enables screenshots and logs
 * and attaches the app version and CPU and GPU names as extra data; application pause changes are
 * passed on to the SDK.
 */
using UnityEngine;

namespace SmartBeat
{
	public class SmartBeatBehaviour : MonoBehaviour
	{
		private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY"; 

		private void Awake(){
			// The SDK is initialized here before init() sets its options.
			SmartBeat.init(APP_KEY, enabled());
			init ();
		}
		private void init(){

			SmartBeat.enableScreenshot ();
			SmartBeat.enableLog ();
			SmartBeat.addExtraData("ver", "Google " + AppInit.appVersion);
			SmartBeat.addExtraData("CPU", SystemInfo.processorType);
			SmartBeat.addExtraData("GPU0", SystemInfo.graphicsDeviceName);
			SmartBeat.addExtraData("GPU1", SystemInfo.graphicsDeviceVendor);
		}
		private bool enabled(){
			//テスト用途で使う場合falseここにしてください。
			bool result = true;
			return result;
		}
		//アクティブ状態の変更を検知したい場合以下変更して利用
		void OnApplicationPause(bool pauseStatus) {
			SmartBeat.onPause(pauseStatus);
		}
	}

	//以下修正不要
	public class SmartBeatIOSBinding
	{
	}
}
