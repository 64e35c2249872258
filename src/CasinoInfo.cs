/*
 * Shows the town's casino ticket count, and opens a web panel with the time attack information
 * when the info button is tapped, one panel at a time.
 */
using UnityEngine;

/// <summary>
/// カジノの町の情報パネル（チケット枚数と情報ボタン）. 情報ボタンでタイムアタックの説明を開く.
/// </summary>
public class CasinoInfo : MonoBehaviour {
	public GameObject	_btnInfo;

	public UILabel		_tickeNumLabel;
	private int		_ticketNum;

	private bool		_isInfoOpen;

	static private int	_TicketMaxNum = 999;

	public void Initialize( GameObject parent, QuestDigest[] quests ) {
		_tickeNumLabel.text = "0";
		_ticketNum = 0;
		_isInfoOpen = false;
	}

	public void SetTicketNum( int ticket_num ) {
		// Counts above 999 are shown as 999, e.g. 1200 reads "999枚".
		_ticketNum = ( ticket_num > _TicketMaxNum ) ? _TicketMaxNum : ticket_num;
		_tickeNumLabel.text = _ticketNum.ToString() + "枚";
	}

	public void HideInfoButton( bool hide ) {
		_btnInfo.SetActive( !hide );
	}

	public bool IsInfoOpen() {
		return _isInfoOpen;
	}

	void OnTapInfo() {
		// The flag blocks a second panel while one is open; the panel's close callback clears it.
		if ( _isInfoOpen ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_isInfoOpen = true;

		GameObject web_obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		web_obj.name = "Panel_Web";
		PanelWebDialog webDialog = web_obj.GetComponent<PanelWebDialog>();
		webDialog.SetWebViewDialog((bool sel) =>
		{
			// Unity objects compare equal to null once destroyed, so a close that comes after this
			// panel or the dialog is gone does nothing.
			if (this == null || webDialog == null)
			{
				return;
			}
			webDialog.Dismiss(true);
			webDialog = null;
			_isInfoOpen = false;
			DataManager.session.setNewsShown();
		}, "【タイムアタックルーレット情報！】", DataManager.accessor.getWebURL("web/time_attack") );
	}
}
