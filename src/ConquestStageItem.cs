/*
 * Fills one stage row with the stage name, a one-line preview of its info text and a difficulty
 * number. ShowInfomationAll opens a common dialog with the full text. It locks itself with
 * _decided until the dialog callback runs, and the callback decides what isDispInfo reports.
 */
using UnityEngine;

public class ConquestStageItem : MonoBehaviour {
	private GameObject _parentObj;

	// 難所名表示用
	public UILabel _stageName;

	// 詳細表示用
	public	UILabel _txtInfo;
	public	UILabel _txtDifficulty;

	// 詳細ボタン
	public UIButton	_detailButton;
	
	// 汎用ダイアログ用
	private GameObject _nullCommonDialog;
	private PanelCommonDialog _commonDialog;

	// 拠点情報コンテナ
	private ConquestStageInfo _enemyInfo;

	// フラグ
	private bool			_decided;				// 連打防止用フラグ
	private bool			_isDispInfo;			// 詳細表示中
	private readonly int	_dispLetterNum = 25;	// 詳細で表示する文字数

	void Awake() {
		_decided = false;
		_isDispInfo = false;
	}
	
	// 更新
	void Update() {
		
	}
	
	/// <summary>
	/// アイテム情報の初期化
	/// </summary>
	/// <param name="info">ConquestStageInfo</param>
	/// <param name="stageNum">難易度表示に使う番号</param>
	public void InitConquestStageItem( GameObject parent, ConquestStageInfo info, int stageNum ) {
		_parentObj = parent;
		_enemyInfo = info;

		// 拠点名設定
		_stageName.text = _enemyInfo.name;

		// 詳細設定
		string[] tempstr = _enemyInfo.info.Split( '\n' );
		int length = tempstr[0].Length;

		// A first line of 25 characters or more is cut to 23 characters plus an ellipsis; a
		// 30-character line shows 23 characters and the ellipsis. A shorter line is shown whole,
		// with an ellipsis only when more lines follow.
		if( length < _dispLetterNum ) {
			if( tempstr.Length <= 1 ) {
				_txtInfo.text = tempstr[0].Substring( 0, length );
			} else {
				_txtInfo.text = tempstr[0].Substring( 0, length );
				_txtInfo.text += "…";
			}
		} else {
			_txtInfo.text = tempstr[0].Substring( 0, _dispLetterNum - 2 );
			_txtInfo.text += "…";
		}

		_txtDifficulty.text = stageNum.ToString();
	}

	// ダイアログを出して全情報を表示する
	private void ShowInfomationAll() {
		if( _decided == true ) {
			return;
		}

		_decided = true;
		_isDispInfo = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		CreateCommonDialog();
		_commonDialog.SetCommonDialog( (result) =>
	    {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
	        // The callback unlocks the row. _isDispInfo is cleared only on a true result, and the
	        // dialog is dismissed and dropped, so the next call creates a new one.
	        _decided = false;

	        if (result)
	        {
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

				_isDispInfo = false;
	        }

	        if (_commonDialog != null)
	        {
	            _commonDialog.Dismiss(true);
	            _commonDialog = null;
	        }
	    },
	    PanelCommonDialog.TitleType.CommonBase,
	    _enemyInfo.name,
	    _enemyInfo.info,
	    true, false);
		_commonDialog.SetOKButtonTxt( "OK" );
	}

	// 汎用ダイアログを作成
	private void CreateCommonDialog() {
		// Finds the dialog parent by name once and caches it. A new dialog is built from the
		// Resources prefab only when none is held.
		if( _nullCommonDialog == null ) {
			_nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
		}

		if (_commonDialog == null)
		{
			GameObject go = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = go.GetComponent<PanelCommonDialog>();
		}
	}

	// 詳細を表示中かどうかを返す
	public bool isDispInfo() { 
		return _isDispInfo;
	}
}
