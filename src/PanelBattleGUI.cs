/*
 * The pause button opens a settings dialog as a child of this panel and hands it OnResume.
 * OnResume destroys that dialog and lifts the pause.
 */
using UnityEngine;

//! バトル画面のボタン(ポーズ、倍速、オート、スキル範囲、スキル)
public class PanelBattleGUI : MonoBehaviour
{
	public UIButton _pauseButton;
	public UIButton _fastButton;
	public UIButton _autoButton;
	public UIButton _rangeButton;
	public UIButton _skillButton;
	public GameObject _settingDialogPrefab;		//!< ポーズ中に出すバトル設定

	BattleSettingDialog _settingDialog;

	//! バトルを止めて設定ダイアログを出す。ダイアログのOKで再開する
	public void OnPauseButton()
	{
		BattleManager battleManager = BattleManager.Get();
		// A press while already paused does nothing, so a second press cannot stack another
		// dialog.
		if (battleManager == null || battleManager.IsPause()) {
			return;
		}
		battleManager.SetPause(true);
		if (_settingDialogPrefab == null) {
			return;
		}
		GameObject obj = NGUITools.AddChild(gameObject, _settingDialogPrefab);
		_settingDialog = obj.GetComponent<BattleSettingDialog>();
		_settingDialog._func = OnResume;
	}

	void OnResume()
	{
		if (_settingDialog != null) {
			NGUITools.Destroy(_settingDialog.gameObject);
			_settingDialog = null;
		}
		// The pause is lifted even if the dialog is already gone.
		BattleManager.Get().SetPause(false);
	}
}
