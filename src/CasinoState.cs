/*
 * Shows the casino ticket count, clamped to 999, and opens the time-attack web dialog when the
 * info button is tapped. Initialize resets the label, time and open flag.
 */
using UnityEngine;

public class CasinoState : MonoBehaviour {
	public GameObject	_btnInfo;

	public UILabel		_tickeNumLabel;
	private int		_ticketNum;

	private string		_time;

	private bool		_isInfoOpen;

	static private int	_TicketMaxNum = 999;
	
	void Awake () {
	}

	public void Initialize() {
		_tickeNumLabel.text = "0";
		_ticketNum = 0;

		_time = string.Empty;

		_isInfoOpen = false;
	}

	/// <summary>
	/// The label is rebuilt only when the value differs from the stored, clamped one; for example,
	/// 1500 shows "999枚".
	/// </summary>
	public void SetTicketNum( int ticket_num ) {
		if ( _ticketNum != ticket_num ) {
			_ticketNum = ticket_num;
			if ( _ticketNum > _TicketMaxNum ) {
				_ticketNum = _TicketMaxNum;
			}
			_tickeNumLabel.text = _ticketNum.ToString() + "枚";
		}
	}

	public void HideInfoButton( bool hide ) {
		_btnInfo.SetActive( !hide );
	}

	/// <summary>
	/// _isInfoOpen blocks a second dialog until the close callback clears it. The callback returns
	/// early if this component or the dialog is gone.
	/// </summary>
	void OnTapInfo() {
		if ( _isInfoOpen ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_isInfoOpen = true;
		
		GameObject web_obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		web_obj.name = "Panel_Web";
		PanelWebDialog webDialog = web_obj.GetComponent<PanelWebDialog>();
		string title = "【タイムアタックルーレット情報！】";
		webDialog.SetWebViewDialog((bool sel) =>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			if (webDialog == null)
			{
				return;
			}
			webDialog.Dismiss(true);
			webDialog = null;
			_isInfoOpen = false;
			DataManager.session.setNewsShown();
		}, title, DataManager.accessor.getWebURL("web/time_attack") );
	}
}
