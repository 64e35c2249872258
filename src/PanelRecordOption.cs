/*
 * Drives the recording options panel. It reads three integer preferences (RecordEnabled,
 * RecordDramaCut, RecordWithCommentary), shows each as a two-button group, and writes a new value
 * back whenever a group button is pressed. Awake creates the RecWrapper that every later step
 * queries through IsSupported. Initialize must supply the parent object before the unsupported
 * branch of SetRecordFunction sends it a message. The record-function value gates the other two
 * groups: when RecordEnabled reads 2 or recording is unsupported, the area and commentary buttons
 * are switched off and greyed. Help, account binding and the personal page are handed to
 * RecWrapper or to pop-up dialogs.
 */
using UnityEngine;

/// <summary>
/// 録画設定画面の処理
/// </summary>
public class PanelRecordOption : MonoBehaviour
{
	[SerializeField] public Transform _nullPushSetting;
	[SerializeField] public Transform _nullRecordFunction;
	[SerializeField] public Transform _nullRecordArea;
	[SerializeField] public Transform _nullCommentary;
	/// <summary>
	/// Each group array holds two entries, index 0 and 1, kept parallel with the matching label,
	/// collider and base sprite arrays. The setters loop over exactly two entries and also address
	/// both indices directly.
	/// </summary>
	[SerializeField] public UIButton[] _btnRecordFunction;
	[SerializeField] public UIButton[] _btnRecordArea;
	[SerializeField] public UIButton[] _btnCommentary;
	[SerializeField] public UILabel[] _labelPushInfo;
	[SerializeField] public UILabel[] _labelPushAp;
	[SerializeField] public UILabel[] _labelPushRaid;
	[SerializeField] public BoxCollider[] _colRecordFunction;
	[SerializeField] public BoxCollider[] _colRecordArea;
	[SerializeField] public BoxCollider[] _colCommentary;
    [SerializeField] public UISlicedSprite[] _recordFunctionBase;
    [SerializeField] public UISlicedSprite[] _recordAreaBase;
    [SerializeField] public UISlicedSprite[] _recordCommentaryBase;
    [SerializeField] public UIButton _btnProfile;
	[SerializeField] public UIButton _btnMovieTop;
	[SerializeField] public UIButton _btnHelp;
	[SerializeField] public UIButton _btnBindLobi;
	[SerializeField] public UIButton[] _btnChangeSetting;
	private GameObject _parent;
	private GameObject _nullCommonDialog;
	private PanelCommonDialog _commonDialog;
	private RecWrapper _recWrapper;
	private bool _bInit;
	private bool _bFirst;
	private int _curBGMVol;
	private int _curSEVol;
	private int _curVoiceVol;
	private bool _isInfoOpen;
	public Color _baseColorON;
	public Color _baseColorOFF;
	/// <summary>
	/// Label tints: _colDisable marks a button made non-interactive in its row, such as the
	/// currently selected option. _colEnable marks a pressable option and is also used for labels
	/// in a switched-off group. _colUnsupported tints the base sprite of a switched-off group.
	/// </summary>
	private readonly Color _colDisable = new Color(0.19f, 0.07f, 0f, 1f);
	private readonly Color _colEnable = new Color(0.23f, 0.23f, 0.23f, 1f);
	private readonly Color _colUnsupported = new Color(0.5f, 0.5f, 0.5f, 1f);

	private DragMarker.ePlayerSwapMode _curSwapMode;

	private SePlayer.SEPoolCtrl _currentVoice;


	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		_bInit = false;
		_recWrapper = new RecWrapper();
		_isInfoOpen = false;
	}

	/// <summary>
	/// 1フレーム目が呼ばれる前
	/// </summary>
	void Start() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so a first launch passes 0 to all three
		// setters, and each setter has its own branch for 0.
		int recFunc = PlayerPrefs.GetInt("RecordEnabled");
		int recWhole = PlayerPrefs.GetInt("RecordDramaCut");
		int commentary = PlayerPrefs.GetInt("RecordWithCommentary");
		_nullPushSetting.localPosition = Vector3.zero;
		_nullRecordFunction.gameObject.SetActive(true);

		// The function setting goes first because it may rewrite RecordEnabled to 2, and the two
		// setters after it read that key to decide whether their groups are usable.
		SetRecordFunction(recFunc);
		SetRecordAreaSetting(recWhole);
		SetCommentarySetting(commentary);

		_bInit = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(GameObject parent) {
		_parent = parent;

		// Without recording support only the first function button stays pressable, and both the
		// area and commentary groups lose their button component and collider so taps cannot reach
		// them.
		if (_recWrapper.IsSupported() == false)
		{ // 対応していない場合

			// 録画機能 / 初期
			_btnRecordFunction[0].isEnabled = true;
			_labelPushInfo[0].color = _colEnable;

			// 録画機能 / Lobi 録画
			_btnRecordFunction[1].isEnabled = false;
			_labelPushInfo[1].color = _colDisable;

			// 通常録画範囲
			_btnRecordArea[0].enabled = false;
			_colRecordArea[0].enabled = false;
			_recordAreaBase[0].color = _colUnsupported;
			_labelPushAp [0].color = _colEnable;

			// ドラマカット録画範囲
			_btnRecordArea[1].enabled = false;
			_colRecordArea[1].enabled = false;
			_recordAreaBase[1].color = _colUnsupported;
			_labelPushAp [1].color = _colEnable;

			// 実況無し
			_btnCommentary[0].enabled = false;
			_colCommentary[0].enabled = false;
			_recordCommentaryBase[0].color = _colUnsupported;
			_labelPushRaid [0].color = _colEnable;

			// 実況あり
			_btnCommentary[1].enabled = false;
			_colCommentary[1].enabled = false;
			_recordCommentaryBase[1].color = _colUnsupported;
			_labelPushRaid [1].color = _colEnable;
		}

		// プロフィール/動画トップ/ヘルプ/Lobiアカウント情報のボタンを有効にする
		_btnProfile.isEnabled = true;
		_btnMovieTop.isEnabled = true;
		_btnHelp.isEnabled = true;
		// The bind button is only offered while no account is bound.
		if(DataManager.record.isBindLobi == true) {
			_btnBindLobi.isEnabled = false;
		}
		else {
			_btnBindLobi.isEnabled = true;
		}
	}

	public void ShowLobiRecTop() {
		// トップへ
		_recWrapper.PresentLobiPlay();
	}

	public void ShowLobiMyPage()
	{
		// A null or empty id leaves nothing to show, so a one-button dialog informs the user
		// instead.
		if (DataManager.user.player.lobi_exid!=null
			&&DataManager.user.player.lobi_exid.Length>0) {
			_recWrapper.PresentLobiPlay(DataManager.user.player.lobi_exid, string.Empty, false, string.Empty);
		} else {
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(result => 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so the callback stops here rather than touch a torn-down panel.
				if(this == null) { return; }
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				// Clearing the field lets CreateCommonDialog build a fresh dialog next time.
				_commonDialog = null;
			}, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿していません。", true, false);
			_commonDialog.SetOKButtonTxt("はい");
		}
	}

	public void ToBindLobi() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_recWrapper.BindLobi();
	}

	/// <summary>
	/// [?]ボタンを押された時の処理
	/// </summary>
	public void ShowHelpWindow() {
		
		// The flag stops repeated taps from stacking web dialogs; only the close callback clears
		// it.
		if(_isInfoOpen) {
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_isInfoOpen = true;

		GameObject nullWebDialog = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		nullWebDialog.name = "Panel_Web";
		PanelWebDialog webDialog = nullWebDialog.GetComponent<PanelWebDialog>();

		string title = "【録画機能とは】";

		// The close callback dismisses the dialog and clears the flag so the help window can be
		// opened again.
		webDialog.SetWebViewDialog(sel => {

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) { return; }
			
			if(webDialog == null) { return; }

			webDialog.Dismiss(true);
			webDialog = null;
			_isInfoOpen = false;
		}, title, DataManager.accessor.getWebURL2("help/about_lobi.html"));
	}

	/// <summary>
	/// 録画機能の設定
	/// </summary>
	private void SetRecordFunction(int recordFunction) {

		// Zero gives the same button states as 1 (index 0 shown as selected when supported), but
		// unlike 1 it does not reapply the other two groups.
		if(recordFunction == 0) {

			if(_recWrapper.IsSupported() == true) {

				//通常録画
				_btnRecordFunction[0].isEnabled = false;
				_labelPushInfo[0].color = _colDisable;

				//ライブ配信
				_btnRecordFunction[1].isEnabled = true;
				_labelPushInfo[1].color = _colEnable;

			} else {

				//通常録画
				_btnRecordFunction[0].isEnabled = true;
				_labelPushInfo[0].color = _colEnable;

				//ライブ配信
				_btnRecordFunction[1].isEnabled = false;
				_labelPushInfo[1].color = _colDisable;
			}

		} else {

			if(_recWrapper.IsSupported() == true) {

				// 録画機能
				for (int i = 0; i < 2; i++) {
					// The stored value is one-based: 2 selects index 1, which is disabled and
					// tinted, while index 0 stays pressable.
					if(i == recordFunction - 1) {	// 選択中
						_btnRecordFunction[i].isEnabled = false;
						_labelPushInfo[i].color = _colDisable;

					} else {	// 選択外
						_btnRecordFunction[i].isEnabled = true;
						_labelPushInfo[i].color = _colEnable;
					}
				}

				// Value 1 re-enables the area and commentary groups with their saved choices.
				// Their setters read RecordEnabled, which already holds 1 at this point, so their
				// recFunc != 2 check passes.
				if (recordFunction == 1) {	// 通常時
					int recWhole = PlayerPrefs.GetInt("RecordDramaCut");		
					int commentary = PlayerPrefs.GetInt("RecordWithCommentary");
					SetRecordAreaSetting(recWhole);
					SetCommentarySetting(commentary);

				} else {	// LOBIの時
					// Any other value, such as 2, switches both dependent groups off.
					_btnRecordArea[0].enabled = false;
					_colRecordArea[0].enabled = false;
					_recordAreaBase[0].color = _colUnsupported;
					_labelPushAp [0].color = _colEnable;

					_btnRecordArea[1].enabled = false;
					_colRecordArea[1].enabled = false;
					_recordAreaBase[1].color = _colUnsupported;
					_labelPushAp [1].color = _colEnable;

					_btnCommentary[0].enabled = false;
					_colCommentary[0].enabled = false;
					_recordCommentaryBase[0].color = _colUnsupported;
					_labelPushRaid [0].color = _colEnable;

					_btnCommentary[1].enabled = false;
					_colCommentary[1].enabled = false;
					_recordCommentaryBase[1].color = _colUnsupported;
					_labelPushRaid [1].color = _colEnable;
				}

			} else {	// 通常録画のみ（LOBIに対応しない）

				// 録画機能
				_btnRecordFunction[0].isEnabled = true;
				_labelPushInfo[0].color = _colEnable;
				_btnRecordFunction[1].isEnabled = false;
				_labelPushInfo[1].color = _colDisable;

				// A request for 1 is reported to the parent through SendMessage, which needs
				// _parent from Initialize. The saved value is then forced to 2 whatever was asked,
				// which keeps the dependent groups off.
				if (recordFunction == 1) {	//lobiを選択した場合は弾く
					_parent.SendMessage("UnsupportedLobiRec");
				}
				PlayerPrefs.SetInt("RecordEnabled", 2);
			}
		}
	}

	/// <summary>
	/// 通常録画/連ドラ録画 の設定
	/// </summary>
	/// <param name="recordArea"></param>
	private void SetRecordAreaSetting(int recordArea) {

		int recFunc = PlayerPrefs.GetInt("RecordEnabled");

		// The group is usable only with recording support and a function value other than 2.
		if(_recWrapper.IsSupported() == true && recFunc != 2) {

			// 録画範囲を有効に
			_colRecordArea[0].enabled = true;
			_colRecordArea[1].enabled = true;
			_btnRecordArea[0].enabled = true;
			_btnRecordArea[1].enabled = true;
			_recordAreaBase[0].color = _baseColorON;
			_recordAreaBase[1].color = _baseColorON;

			// Zero produces the same states as 2 (index 1 selected), but skips the UpdateColor
			// refresh done in the loop.
			if(recordArea == 0) {

				// 通常録画
				_btnRecordArea[0].isEnabled = true;
				_labelPushAp[0].color = _colEnable;

				// 連ドラ録画
				_btnRecordArea[1].isEnabled = false;
				_labelPushAp[1].color = _colDisable;

			} else {

				for (int i = 0; i < 2; i++) {

					if(i == recordArea - 1) {
						// 選択中
						_btnRecordArea[i].isEnabled = false;
						_labelPushAp[i].color = _colDisable;

					} else {	
						// 選択外
						_btnRecordArea[i].isEnabled = true;
						_labelPushAp[i].color = _colEnable;
					}
					// UpdateColor reapplies the button tint right after isEnabled changes.
					_btnRecordArea[i].UpdateColor(_btnRecordArea[i].isEnabled, true);
				}
			}
		} else {

			_btnRecordArea[0].enabled = false;
			_colRecordArea[0].enabled = false;
			_recordAreaBase[0].color = _colUnsupported;
			_labelPushAp [0].color = _colEnable;

			_btnRecordArea[1].enabled = false;
			_colRecordArea[1].enabled = false;
			_recordAreaBase[1].color = _colUnsupported;
			_labelPushAp [1].color = _colEnable;
		}
	}

	/// <summary>
	/// 実況の設定
	/// </summary>
	/// <param name="commentary"></param>
	private void SetCommentarySetting(int commentary) {

		int recFunc = PlayerPrefs.GetInt("RecordEnabled");

		// Same gate as the record area group: recording support plus RecordEnabled not equal to 2.
		if(_recWrapper.IsSupported() == true && recFunc != 2) {

			// 実況ボタンを有効に
			_colCommentary[0].enabled = true;
			_colCommentary[1].enabled = true;
			_btnCommentary[0].enabled = true;
			_btnCommentary[1].enabled = true;
			_recordCommentaryBase[0].color = _baseColorON;
			_recordCommentaryBase[1].color = _baseColorON;

			// As with the area group, 0 behaves like 2 but skips the UpdateColor call.
			if(commentary == 0) {

				// 実況なし
				_btnCommentary[0].isEnabled = true;
				_labelPushRaid[0].color = _colEnable;

				// 実況あり
				_btnCommentary[1].isEnabled = false;
				_labelPushRaid[1].color = _colDisable;

			} else {

				for (int i = 0; i < 2; i++) {

					if(i == commentary - 1) {
						// 選択中
						_btnCommentary[i].isEnabled = false;
						_labelPushRaid[i].color = _colDisable;

					} else {	
						// 選択外
						_btnCommentary[i].isEnabled = true;
						_labelPushRaid[i].color = _colEnable;
					}
					_btnCommentary[i].UpdateColor(_btnCommentary[i].isEnabled, true);
				}
			}
		} else {
			
			_btnCommentary[0].enabled = false;
			_colCommentary[0].enabled = false;
			_recordCommentaryBase[0].color = _colUnsupported;
			_labelPushRaid [0].color = _colEnable;

			_btnCommentary[1].enabled = false;
			_colCommentary[1].enabled = false;
			_recordCommentaryBase[1].color = _colUnsupported;
			_labelPushRaid [1].color = _colEnable;
		}
	}

	/// <summary>
	/// 録画機能を選択された時の処理
	/// </summary>
	private void SelectRecordFunction(GameObject obj) {

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		string nameObj = obj.name;			
		// The option number is the text after the last underscore; for example, a name ending in
		// _2 gives 2. With no underscore, LastIndexOf returns -1 and the whole name is parsed. A
		// non-numeric suffix makes int.Parse throw.
		nameObj = nameObj.Substring(nameObj.LastIndexOf('_') + 1);
		int idObj = 0;
		idObj = int.Parse(nameObj);
		// The value is saved before it is applied because SetRecordFunction may call the area and
		// commentary setters, which read RecordEnabled back from PlayerPrefs.
		PlayerPrefs.SetInt("RecordEnabled", (int)idObj);
		SetRecordFunction(idObj);
	}

	/// <summary>
	/// 録画範囲を選択された時の処理
	/// </summary>
	private void SelectRecordArea(GameObject obj) {

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		string nameObj = obj.name;			
		nameObj = nameObj.Substring(nameObj.LastIndexOf('_') + 1);

		int idObj = 0;
		idObj = int.Parse(nameObj);

		// SetRecordAreaSetting does not read RecordDramaCut, so saving after applying gives the
		// same result.
		SetRecordAreaSetting(idObj);
		PlayerPrefs.SetInt("RecordDramaCut", (int)idObj);
	}

	/// <summary>
	/// 実況を選択された時の処理
	/// </summary>
	private void SelectRecordCommentary(GameObject obj) {

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		string nameObj = obj.name;			
		nameObj = nameObj.Substring(nameObj.LastIndexOf('_') + 1);

		int idObj = 0;
		idObj = int.Parse(nameObj);

		// SetCommentarySetting does not read RecordWithCommentary, so the save can follow the
		// apply.
		SetCommentarySetting(idObj);
		PlayerPrefs.SetInt("RecordWithCommentary", (int)idObj);
	}

	/// <summary>
	/// 共通ダイアログを生成
	/// </summary>
	private void CreateCommonDialog() {

		// The parent node is looked up by name once and then cached.
		if(_nullCommonDialog == null) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		// An existing dialog is reused. Otherwise a new one is instantiated from Resources and
		// attached under the cached node with NGUITools.AddChild.
		if(_commonDialog == null) {

			// 共通ダイアログを生成
			GameObject prefabCommonDialog = Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject;
			GameObject objCommonDialog = NGUITools.AddChild(_nullCommonDialog, prefabCommonDialog);
			_commonDialog = objCommonDialog.GetComponent<PanelCommonDialog>();
		}
	}
}
