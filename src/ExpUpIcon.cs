/*
 * Shows a countdown badge for the current experience bonus. It reads the remaining seconds from
 * DataManager's navigation data in Initialize and again every frame in Update, and hides itself
 * once the time runs out. Initialize must run before a tap, since the tap sends "ShowExpUpWindow"
 * to the parent object that Initialize stores.
 */
using UnityEngine;

public class ExpUpIcon : MonoBehaviour
{
	public UILabel _txtTime;
	public UILabel _txtDay;

	private GameObject _parentObj;
	private UIButton _buttonIcon;

    void Awake()
	{
		_buttonIcon = gameObject.GetComponent<UIButton>();
	}

	void Update()
	{
		// A negative remaining time deactivates the whole object, so Update stops running until
		// something activates the object again.
		int diffTime = DataManager.navigation.data.exp_bonus.diffTime;
		if (diffTime < 0) {
			gameObject.SetActive(false);
			return;
		}
		if (DataManager.navigation.data.exp_bonus != null && DataManager.navigation.data.exp_bonus.isValid())
		{
			int displayTime = DataManager.navigation.data.exp_bonus.diffTime;
			// Only the largest nonzero unit is shown, with its suffix in _txtDay. Hours need no
			// modulo because days are checked first. Example: 5000 seconds gives 0 days and 1
			// hour, so the label shows "1" with the hour suffix; 125 seconds gives 0 hours and 2
			// minutes.
			int dispDay = displayTime / 86400;
			int dispHour = displayTime / 3600;
			int dispMinute = (displayTime % 3600) / 60;
			int dispSecond = (displayTime % 60);
			if (dispDay > 0) {
				_txtTime.text = dispDay.ToString();
				_txtDay.text = "日";
			}else if (dispHour > 0) {
				_txtTime.text = dispHour.ToString();
				_txtDay.text = "時間";
			}else if (dispMinute > 0) {
				_txtTime.text = dispMinute.ToString();
				_txtDay.text = "分";
			}else if (dispSecond > 0) {
				_txtTime.text = dispSecond.ToString();
				_txtDay.text = "秒";
			} else {
				ShowButton(false);
			}
		}
	}

	public void Initialize(GameObject parent)
	{
		_parentObj = parent;

		if (DataManager.navigation.data.exp_bonus != null && DataManager.navigation.data.exp_bonus.isValid())
		{
			int displayTime = DataManager.navigation.data.exp_bonus.diffTime;
			int dispDay = displayTime / 86400;
			int dispHour = displayTime / 3600;
			int dispMinute = (displayTime % 3600) / 60;
			int dispSecond = (displayTime % 60);
			if (dispDay > 0) {
				_txtTime.text = dispDay.ToString();
				_txtDay.text = "日";
			}else if (dispHour > 0) {
				_txtTime.text = dispHour.ToString();
				_txtDay.text = "時間";
			}else if (dispMinute > 0) {
				_txtTime.text = dispMinute.ToString();
				_txtDay.text = "分";
			}else if (dispSecond > 0) {
				_txtTime.text = dispSecond.ToString();
				_txtDay.text = "秒";
			} else {
				ShowButton(false);
			}
			if(_buttonIcon != null){
				_buttonIcon.isEnabled = true;
			}
		}
	}

	public void SetButtonActive(bool active)
	{
		if( !gameObject.activeSelf ){
			return;
		}
		if (_buttonIcon.isEnabled == active) {
			return;
		}
		_buttonIcon.isEnabled = active;
		return;
	}

	public void ShowButton(bool show){
		if (gameObject.activeSelf == show) {
			return;
		}
		gameObject.SetActive(show);
		return;
	}

	private void OnTapInfo()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// DontRequireReceiver keeps the send from logging an error when the parent has no matching
		// method.
		_parentObj.SendMessage("ShowExpUpWindow", SendMessageOptions.DontRequireReceiver);
	}
}
