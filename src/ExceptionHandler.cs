/*
 * Fills two labels under Panel with the stored exception message and stack trace, but only when
 * both labels are found.
 */
using UnityEngine;

public class ExceptionHandler : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		GameObject logObj = GameObject.Find("Panel/ExceptionLabel");
		UILabel logLabel = null;
		if (logObj) {
			logLabel = logObj.GetComponent<UILabel>();
		}

		GameObject stackObj = GameObject.Find("Panel/ExceptionStack");
		UILabel stackLabel = null;
		if (stackObj) {
			stackLabel = stackObj.GetComponent<UILabel>();
		}
		if (logLabel && stackLabel) {
			logLabel.text = AppInit.logMsg;
			Vector3 pos = logObj.transform.position;
			// The offset scales with the message label's relative height, so a longer message
			// pushes the stack label lower.
			pos.y -= logLabel.relativeSize.y * 50.0f / 640.0f;
			stackObj.transform.position = pos;
			stackLabel.text = AppInit.stackMsg;
		}
	}
}
