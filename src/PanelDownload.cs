/*
 * Runs a manual bulk asset download from a button, as a state machine in _opMode that Update
 * advances each frame. A press in Begin moves to Check, and Update then asks the server for the
 * master file list. The callback updateState queues every missing file with AssetBundleManager and
 * enters Download. Update shows progress until no requests remain, then re-checks for missing
 * files and retries up to four times before a retry dialog. A press during Download cancels all
 * requests, and Stop waits for the queue to empty before resetting. The idle timer is suppressed
 * while checking and released on completion, failure, stop, disable or destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelDownload : MonoBehaviour {
	//ボタンを押してからの処理境界
	public enum OperationMode
	{
		Begin,
		Check,
		BeginCheck,
		Checking,
		Download,
		DownloadDone,
		Stop,
		Done

	}
	public UILabel labelProgress;
	public UILabel labelButton;
	public UISlider slider;
	public GameObject button;

	public GameObject _btnDebugChara;
	public GameObject _btnDebugWeapon;
	public GameObject _btnDebugMotion;
	public GameObject _btnDebugEnemy;

	//DL対象外ディレクトリリスト
	List<string> _excludePath;
	/// <summary>
	/// Counts retry passes since the last checkFile. DownloadDone allows a new pass only while the
	/// incremented count stays below 5.
	/// </summary>
	int _nRetryCount;
	//待ち時間
	int _waitTime;
	private OperationMode _opMode;

	// Use this for initialization
	void Start () {
		_excludePath = new List<string>();
		_excludePath.Add("Banner");
		_excludePath.Add("RaidBanner");
		_btnDebugChara.SetActive(false);
		_btnDebugWeapon.SetActive(false);
		_btnDebugMotion.SetActive(false);
		_btnDebugEnemy.SetActive(false);
		InitDownload();
	}
	
	/// <summary>
	/// True while a check is starting or running or requests are queued. It is false in
	/// DownloadDone and Stop, even when retries are still pending.
	/// </summary>
	public bool onDownload
	{
		get
		{
			return _opMode == OperationMode.Download || _opMode == OperationMode.BeginCheck || _opMode == OperationMode.Checking;
		}
	}

	void OnDisable()
	{
		// Cancels pending requests and restores QueryRetry error handling, which updateState
		// replaced with ForceIgnore. It then resets the panel to Begin.
		if( Application.isPlaying)
		{
			AssetBundleManager.Get().CancelRequestAll();
			NativePlugin.AvoidIdleTimer(false);
			AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
			InitDownload();
		}
	}


	void OnDestroy()
	{
		NativePlugin.AvoidIdleTimer( false );
	}

	/// <summary>
	/// ダウンロードの初期化
	/// </summary>
	void InitDownload()
	{
		labelProgress.text = "---";
		this._opMode = OperationMode.Begin;
		labelButton.text = "ダウンロード開始";
		slider.sliderValue = 0;
	}

	/// <summary>
	/// ファイルチェック
	/// </summary>
	public void checkFile()
	{
		labelProgress.text = "チェック中...";		
		labelButton.text = "確認中";
		_opMode = OperationMode.BeginCheck;
		NativePlugin.AvoidIdleTimer ( true );
		_nRetryCount = 0;
	}

	/// <summary>
	/// 実際のダウンロードを行う
	/// </summary>
	private void DownloadRequest(List<string> files)
	{
		AssetBundleManager CabMan = AssetBundleManager.Get();
		foreach(string path in files)
		{
			//サブディレクトリが入っているかチェック
			int sPos	= path.LastIndexOf('/');
			string dir	= path.Substring(0, sPos);
			//除外リストに入っているか
			if(_excludePath.Contains(dir))
			{
				continue;
			}
			int ePos	= path.LastIndexOf('.');
			if(ePos < 0)
			{
				ePos = path.Length;
			}
			string name = path.Substring(sPos + 1, ePos - (sPos+1));
			CabMan.DownloadRequest( typeof(Object),	"Bundle/" + dir, name, AssetBundleManager.ePriority.High, false );
		}
	}

	/// <summary>
	/// ファイルチェックがリターンしたら未ダウンロードの物だけ残して
	/// ダウンロード処理をセットアップ
	/// </summary>
	private void updateState(DP_RESULT res)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// callback that arrives after the panel is gone returns here.
		DebugUtils.Assert( this != null, "既に別のシーケンスに移っています");
		if( this == null )
		{
			return;
		}
		
		// NOT_MODIFIED is handled like OK: the list of missing files is computed from local data
		// either way.
		if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED)
		{
			List<string> files = DataManager.file.getNonExistFileList(null,null,_excludePath, true);
			if(files.Count == 0)
			{
				_opMode = OperationMode.Done;
				labelButton.text = "最新状態です";
				labelProgress.text = "100%";
				slider.sliderValue = 1.0f;
				SetCommonDialog("ダウンロードが必要なファイルは\nありません。");
			}
			else
			{
				// Download errors are ignored during the bulk run. A file that fails simply stays
				// missing, and the DownloadDone re-check picks it up.
				AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.ForceIgnore);
				DownloadRequest(files);
				// The size of this pass, used by Update to compute progress.
				_toDown = files.Count;
				_opMode = OperationMode.Download;
				labelButton.text = "中断する";
			}
		}
		else
		{
			ShowErrorWindow("通信エラーが発生したため\nデータのダウンロードに失敗しました。");
		}
	}
	private void ShowErrorWindow(string ErrorMsg)
	{
		// エラーリトライダイアログを出す
		SequenceManager.SetErrorWindow((System.Action<bool>)((dialog) => {
			DebugUtils.Assert( this != null, "既に別のシーケンスに移っています");
			if( this == null )
			{
				return;
			}
			
			InitDownload();
			if(dialog){
				_opMode = OperationMode.BeginCheck;
			}
		}), ErrorMsg + "\n\nリトライしますか？\n(キャンセルをしてもプレイには支障はありません)", "リトライ", "キャンセル");
		// Setting Begin at once stops Update from acting while the dialog is open. Retry then goes
		// straight to BeginCheck without calling checkFile, and Cancel leaves the mode at Begin.
		_opMode = OperationMode.Begin;
	}
	/// <summary>
	/// お知らせ用ダイアログを表示
	/// フルスクリーンにして隠すためのもの
	/// </summary>
	/// <param name="msg">Message.</param>
	private void SetCommonDialog( string msg)
	{
		GameObject kPanelObj = NGUITools.AddChild( this.transform.parent.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		kPanelObj.name = "Panel_Common";
		//前面に持ってくる
		Vector3 vec = kPanelObj.transform.localPosition;
		vec.z = -5;
		kPanelObj.transform.localPosition = vec;
		PanelCommonDialog panel = kPanelObj.GetComponent<PanelCommonDialog>();
		panel.SetCommonDialog(  ( System.Action<bool> )( (ret) => {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null )
			{
				return;
			}
		//OKボタンが押された場合
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss( true );
			panel = null;
		} ), PanelCommonDialog.TitleType.None, string.Empty, msg, true , false );
		panel.SetOKButtonTxt("OK");
	}
	private int _toDown;
	private int _index;
	// Update is called once per frame
	void Update () {

		switch(_opMode)
		{
		case OperationMode.Check:
			checkFile();
			break;
		case OperationMode.BeginCheck:
			// Switching to Checking first means the server request is sent only once, even though
			// the callback arrives on a later frame.
			_opMode = OperationMode.Checking;
			//通信チェック
			if(! NativePlugin.IsConnectNetwork())
			{
				ShowErrorWindow("通信エラーが発生したため\nデータのダウンロードに失敗しました。");
			}
			else
			{
				//最新情報取得
				DataManager.accessor.getMasterFileList( (DP_RESULT res) => {
					updateState(res);
				} , ErrorRetry.Normal);
			}
			break;
		case OperationMode.Download:
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				_opMode = OperationMode.DownloadDone;
				_waitTime = DataManager.getServerTime() + 1;
			}
			else
			{
				int totalCnt = DataManager.file.serverBundleFiles;
				// This reduces to totalCnt minus the requests still queued. With 200 server files
				// and 50 queued, done is 150 and the label reads 75%. Clamping keeps the bar
				// within 0..1.
				int done = totalCnt - _toDown + (_toDown - AssetBundleManager.Get().GetLoadRequestNum());
				float value = (float)done / totalCnt;
				if(value < 0)
					value = 0;
				if(value > 1)
					value = 1;
				labelProgress.text = ((int)(value * 100)) + "%";
				slider.sliderValue = value;
				
				//通信が切れたのでダウンロード中断
				if(! NativePlugin.IsConnectNetwork())
				{
					AssetBundleManager.Get().CancelRequestAll();
					
					_opMode = OperationMode.DownloadDone;
					// After a disconnect the wait is the current server time, so a retry can start
					// as soon as that time moves past it. After a normal finish the wait is one
					// unit later.
					_waitTime = DataManager.getServerTime();
				}
			}
			break;
		case OperationMode.DownloadDone:
			//ノーチェック
			List<string> files = DataManager.file.getNonExistFileList(null,null,_excludePath, true);
			if(files.Count == 0)
			{
				_opMode = OperationMode.Done;
				labelButton.text = "最新状態です";
				labelProgress.text = "100%";
				slider.sliderValue = 1.0f;
				SetCommonDialog("ダウンロードが完了しました。");
				NativePlugin.AvoidIdleTimer(false);
			}
			else
			{
				if( DataManager.getServerTime() > _waitTime)
				{
					// The prefix increment lets counts 1 to 4 pass, so at most four more passes
					// follow the first before the error dialog appears.
					if
					(
						(++_nRetryCount < 5) &&
						NativePlugin.IsConnectNetwork()
					)
					{
						DownloadRequest(files);
						_toDown = files.Count;
						_opMode = OperationMode.Download;
					}
					else
					{
						//リトライエラーにして、ダウンロードを途中断念させる。
						ShowErrorWindow("ダウンロード中に通信エラーが発生したため、\n全てのデータが受信できませんでした。");
						NativePlugin.AvoidIdleTimer(false);
					}
				}
			}
			break;
		case OperationMode.Stop:
			NativePlugin.AvoidIdleTimer(false);
			// Stays in Stop until AssetBundleManager reports no requests, then returns to Begin
			// with the button reset.
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				InitDownload();
			}
			break;
		}
	}

	/// <summary>
	/// ダウンロードボタンの押下イベント
	/// </summary>
	public void Download()
	{

		// Presses in any other mode are ignored.
		switch(this._opMode)
		{
		case OperationMode.Begin:
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			this._opMode = OperationMode.Check;
			break;
		case OperationMode.Download:
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANNOT_TOUCH");
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
			AssetBundleManager.Get().CancelRequestAll();

			labelButton.text = "中断中";
			_opMode = OperationMode.Stop;
			break;
		}
	}
}
