/*
 * Runs a screen with a small sequence state machine: the menu or the target-select sub-panel is
 * built as a prefab instance, and the helper-select step is handed to SeqMap. Every sequence
 * change first checks that the event is open, then destroys the old sub-panel and builds the new
 * one. Each build runs a close-then-open tween chain that notifies the new panel when the open
 * starts. Four textures are requested from asset bundles once and polled in a coroutine. Dialogs
 * share one PanelCommonDialog slot, and one-time tips are remembered in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PanelTotalWar : MonoBehaviour 
{

	public enum AssetBundleType
	{
		Chara = 0,
		Board1,
		Board2,
		Board3,

		Max
	}
	/// <summary>
	/// Parallel to _assetBundlePath and indexed by AssetBundleType, so all three must keep the same
	/// order and length.
	/// </summary>
	private string[] _assetBundleName = new string[]
	{
		"cha_2d_whole_00003",
		"field_board_01",
		"field_board_02",
		"field_board_03",
	};

	private string[] _assetBundlePath = new string[]
	{
		"Bundle/Trimmed_Whole",
		"Bundle/TotalWar",
		"Bundle/TotalWar",
		"Bundle/TotalWar",
	};

	public enum SequenceType
	{
		None ,
		NotOpen ,
		Menu ,				// 予告ページ
		TargetSelect ,		// 対象選択
		HelperSelect ,		// ボス

		Max
	}

	public enum TipsType
	{
		Menu = 0,
		Select,
		Detail,
		Ring,
		Lose,

		Max
	}

	public GameObject _nullTotalWarMenu;
	public GameObject _nullTotalWarTargetSelect;
	public GameObject _nullItems;
	public GameObject _nullCommonDialog;
	public UITweener _tweener;

	private PanelTotalWarMenu			_panelTotalWarMenu = null;
	private PanelTotalWarTargetSelect	_panelTotalWarTargetSelect = null;
	
	private PanelCommonDialog			_commonDialog = null;		// 共通ダイアログ

	private SeqMap						_seqMap = null;

	// シーケンス
	private SequenceType				_currentType;
	private SequenceType				_lastType;

	//====================================
	// 移動制御
	//====================================

	// tweener 制御
	private GameObject					_eventListener;
	private string						_eventFunction;

	private Texture2D[]					_texture = null;

	public UITexture[]					_AssetBundleTexture;
	private bool						_assetBundleReady = false;

	public static string				_playerPrefs = "TotalWarFirstIn";
	
	/// <summary>
	/// Indexes the array filled by LoadAssetBundle, so an entry stays null until its bundle has
	/// been polled in, and the whole array is null before the first Initialize.
	/// </summary>
	public Texture2D GetTexture( AssetBundleType type )
	{
		return _texture[(int)type];
	}

	public bool isMessagePlay()
	{
		return _isPlayTweener;
	}

	public void setAllActive( bool active )
	{
		_nullCommonDialog.SetActive( active );
		_nullItems.SetActive( active );
		_nullTotalWarMenu.SetActive( active );
		_nullTotalWarTargetSelect.SetActive( active );
	}

	//====================================
	// Unity のコールバック
	//====================================
	private void Awake()
	{
		// 叩かれた時は必ずシーケンスを更新する
		_currentType = SequenceType.None;

		_isPlayTweener = false;
	}

	private void Update()
	{
	}

	//====================================
	// 外部からの API
	//====================================
	public void Initialize( SeqMap seqMap , int targetID )
	{
		_seqMap = seqMap;

		//====================================
		// 初期画面を設定
		//====================================

		if( targetID < 0 )
		{
			// A negative targetID means no target was chosen, so the menu opens and the param of 0
			// is ignored.
			ChangeSequence( SequenceType.Menu , 0);
		}
		else
		{
			ChangeSequence( SequenceType.TargetSelect , targetID);
		}

		// The texture array is created only once, so calling Initialize again does not issue a
		// second bundle request.
		if( _texture == null )
		{
			_texture = new Texture2D[(int)AssetBundleType.Max];
			
			// AssetBundle からロード
			RequestAssetBundle();
		}

		// Zeroes the tweened transform's x and y scale after the sequence change has started its
		// tween, so the panel starts collapsed.
		_tweener.cachedTransform.localScale = new Vector3( 0.0f , 0.0f , 1.0f );
	}

	//====================================
	// 内部メソッド
	//====================================
	public void ChangeSequence(SequenceType type , int param)
	{
		// 同じ状態なら何もしない
		if (_currentType == type)
		{
			return;
		}

		// Sequenceのチェックと終了処理
		TotalWarInfo info = DataManager.gameinfo.totalWar;
		// When the event is closed, control returns to the area map instead of switching, and
		// _currentType and _lastType are left unchanged.
		if ( info == null || !info.isOpen() )
		{
			_nullItems.SetActive(false);
			SequenceManager.SetErrorWindow( (bool res) => { } , 
										    "現在イベントは開催されておりません。\n次回の開催をお待ちください。" , 
											"OK" , 
											null );
			// ここで前のシーケンスにもどす
			SeqMap._currentAreaID = SeqMap._totalWarAreaID;
			SeqMap._currentTownID = SeqMap._totalWarTownID;
			SeqMap._currentMapType = SeqMap.MapType.Area;
			SequenceManager.ChangeSequence("Map");

			return;
		}


		// _lastType is read by CloseMessage to pick the tween delay, so it must be stored before
		// any Init method runs.
		_lastType = _currentType;
		_currentType = type;	

		//====================================
		// シーケンス遷移する前に削除
		//====================================
		DestroyAll();

		switch (type)
		{
			case SequenceType.Menu:
				InitTotalWarMenu();
				_nullItems.SetActive(true);
				ShowTips( TipsType.Menu );

				// ゲームオーバーダイアログを出す
				if( DataManager.totalwar.clientData.lose )
				{
					ShowTips( TipsType.Lose );
					DataManager.totalwar.clientData.lose = false;
				}
				break;
			case SequenceType.TargetSelect:
				InitTotalWarTargetSelect( param );
				_nullItems.SetActive(true);
				ShowTips( TipsType.Select );
				break;
			// No sub-panel is built for this step after DestroyAll, and the selection is passed
			// straight to SeqMap.
			case SequenceType.HelperSelect:
				// SeqMapからの呼出
				_seqMap.SelectTotalWarTarget( param );
				_nullItems.SetActive(false);
				break;
			case SequenceType.Max:
			default:
				break;
		}
	}
	
	private void DestroyAll()
	{
		// 適当な場所でDestroy()する
		if( _panelTotalWarMenu != null )
		{
			// Destroy takes effect at the end of the frame, but the field is nulled at once so the
			// Init methods do not reuse the dying instance.
			GameObject.Destroy( _panelTotalWarMenu.gameObject );
			_panelTotalWarMenu = null;
		}
		
		if( _panelTotalWarTargetSelect != null )
		{
			GameObject.Destroy( _panelTotalWarTargetSelect.gameObject );
			_panelTotalWarTargetSelect = null;
		}
	}

	//====================================
	// AssetBundle のローディング
	//====================================
	private void RequestAssetBundle()
	{
		_assetBundleReady = false;

		// Queues one load for each name and path pair, then starts the coroutine by name so
		// OnDestroy can stop it by the same name.
		for ( int i = 0; i < _assetBundleName.Length; ++ i )
		{
			AssetBundleManager.Get().LoadRequest(
				typeof( Texture2D ),
				_assetBundlePath[i],
				_assetBundleName[i],
				AssetBundleManager.ePriority.High,
				false,
				true
				);
		}
		StartCoroutine( "LoadAssetBundle" );
	}
	
	//====================================
	// AssetBundle のローディング完了待ち
	//====================================
	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		for ( int i = 0; i < _assetBundleName.Length; ++ i )
		{
			_texture[i] = null;

			// Polls once per frame until the bundle manager returns the texture, so the bundles
			// are waited on one after another in enum order.
			while( _texture[i] == null )
			{
				_texture[i] = bundleManager.GetObject( typeof( Texture2D ) , _assetBundleName[i] , null ) as Texture2D;
				yield return null;
			}

			// Only textures that have a matching non-null UITexture slot in the inspector array
			// are shown, and the rest are kept only in _texture.
			if( i < _AssetBundleTexture.Length )
			{
				if ( _AssetBundleTexture[i] != null )
				{
					_AssetBundleTexture[i].mainTexture = _texture[i];
					_AssetBundleTexture[i].enabled = true;
					_AssetBundleTexture[i].MarkAsChangedLite();
				}
			}
		}
		_assetBundleReady = true;
	}

	//====================================
	// デストラクタ
	//====================================
	private static System.Action<bool> aug;
	private void OnDestroy()
	{
		StopCoroutine( "LoadAssetBundle" );
	}

	public void ResetEventEffect()
	{
		// エフェクトをOFFにする
		_seqMap.SetTotalWarEventEffect( false );
	}

	//====================================
	// 日付が変更された
	//====================================
	public void ShowChangeDate()
	{
			// Does nothing while any common dialog is open, since all dialogs share the
			// _commonDialog slot.
			if (_commonDialog == null)
			{
				string title = string.Empty;
				string desc = string.Empty;
				
				title += "日付が変更されました";
				desc += "※日付が変更されたため、前日までに\n発生していた依頼はリセットされます。";
				
				CreateCommonDialog();
				_commonDialog.SetCommonDialog(
					(bool res) => {
						// Unity's overloaded null check catches a panel destroyed before the
						// button was pressed.
						DebugUtils.Assert( this != null , "Lambda中にオブジェクトが無効になった模様" );
						if( this == null )
						{
							return;
						}
						
						// The dialog is created with only the OK button, so only a true result
						// clears the slot and turns the event effect off.
						if (res)
						{
							SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
							
							if (_commonDialog != null)
							{
								_commonDialog.Dismiss(true);
								_commonDialog = null;
							}
							ResetEventEffect();
						}

					},
					PanelCommonDialog.TitleType.CommonBase , 
					/* OK ,キャンセル*/
					title , desc , 
					true , false
					);
				_commonDialog.SetOKButtonTxt("OK");
			}
	}	

	//====================================
	// 宝箱の説明
	//====================================
	public void ShowTreasureDialog()
	{
		if (_commonDialog == null)
		{
			string title = string.Empty;
			string desc = string.Empty;
			
			title += string.Empty;
			desc += "レアリティの高い宝箱の落ちやすさです。";			// 内容;

			// Unlike the other dialogs, this one plays the touch sound when it opens as well as
			// when it is closed.
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					DebugUtils.Assert( this != null , "Lambda中にオブジェクトが無効になった模様" );
					if( this == null )
					{
						return;
					}
					
					if (res)
					{
						SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
						
						if (_commonDialog != null)
						{
							_commonDialog.Dismiss(true);
							_commonDialog = null;
						}
					}
					
				},
				PanelCommonDialog.TitleType.None , 
				/* OK ,キャンセル*/
				title , desc , 
				true , false
				);
			_commonDialog.SetOKButtonTxt("OK");
		}
	}

	//-------------------------------
	// Tipsを見せます
	//-------------------------------
	public void ShowTips( TipsType type )
	{
		// 既に呼んでいる場合
		string playerPrefs = _playerPrefs + (int)type;
		int isView = PlayerPrefs.GetInt( playerPrefs );
		if ( isView != 0 )
		{
			return;
		}

		if( _commonDialog == null )
		{
			string title = string.Empty;
			string descript = string.Empty;

			// テキストデータ
			switch( type )
			{
			case TipsType.Menu:
				title += "ギルドからの依頼に挑戦";
				descript += "戦士ギルドからの依頼を受けてみましょう！\n";
				descript += "依頼には有効時間があります。\n";
				descript += "時間内に挑戦しましょう！";
				break;
			case TipsType.Select:
				title += "依頼書の選択";
				descript += "この画面ではバトルの難易度と敵の強さを\n";
				descript += "選択することができます。\n";
				// Uses NGUI color markup: the red tag opens a color and "[-]" returns to the
				// previous color.
				descript = descript + "バトルは" + NGUIFontColorTag.red + "全て7人で挑む総力戦[-]となります。";
				break;
			case TipsType.Detail:
				title += "敵情報確認";
				descript += "地形や敵の詳細、バトルで獲得できる報酬を\n";
				descript += "確認することができます。\n";
				descript += "確認ができたら、出撃しましょう！";
				break;
			case TipsType.Ring:
				title += "本日分の依頼は終了しました";
				descript += "一日に届く依頼数は決まっていますが、\n";
				descript += "リングを使用して、特別に依頼を\n";
				descript += "用意してもらうこともできます。";
				break;
			case TipsType.Lose:
				title += "諦めず再挑戦しよう";
				descript += "依頼は勝利するまで何度も挑戦できます。\n";
				descript += "パーティを強くして再度バトルに挑みましょう！";
				break;
			case TipsType.Max:
			default:
				break;
			}

			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					DebugUtils.Assert( this != null , "Lambda中にオブジェクトが無効になった模様" );
					if( this == null )
					{
						return;
					}
					
					if (res)
					{
						SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
						
						if (_commonDialog != null)
						{
							_commonDialog.Dismiss(true);
							_commonDialog = null;
						}
					}
					
				},
				PanelCommonDialog.TitleType.CommonBase , 
				/* OK ,キャンセル*/
				title , descript , 
				true , false
				);
			_commonDialog.SetOKButtonTxt("OK");

			// 最後にPlayerPrefsに登録する
			PlayerPrefs.SetInt( playerPrefs , 1 );
		}
	}

	//-------------------------------
	// 共通ダイアログを生成します
	//-------------------------------
	private void CreateCommonDialog()
	{
		// Falls back to a scene search by object name when the inspector field is empty.
		if ( _nullCommonDialog == null )
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if ( _commonDialog == null )
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog,  Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	// 共通ダイアログが起動しているか
	public bool isCommonDialog()
	{
		return _commonDialog != null;
	}

	/// <summary>
	/// カードが上限をこえている過程しているかを計算します
	/// </summary>
	/// <returns><c>true</c>, if card number was checked, <c>false</c> otherwise.</returns>
	public bool CheckCardNum()
	{

		// Only a count strictly above the limit fails. For example, 100 cards with a cardMax of
		// 100 returns true with no warning.
		int self = DataManager.user.player.card.Length;
		int max = DataManager.user.player.cardMax;

		// 現在オーバーしている場合
		if ( self > max )
		{
			_seqMap.SetCardNumOverWarning();
			return false;
		}
		return true;
	}


	// 戦場ギルド予告ページを出します
	private void InitTotalWarMenu()
	{
		if ( _panelTotalWarMenu == null )
		{
			GameObject obj = NGUITools.AddChild(_nullTotalWarMenu,  Resources.Load("2D/Prefab/NetEvent/Panel_TotalWarMenu") as GameObject);
			_panelTotalWarMenu = obj.GetComponent<PanelTotalWarMenu>();
			// Parent lets the sub-panel call back into this screen.
			_panelTotalWarMenu.Parent = this;
		}
		
		_panelTotalWarMenu.gameObject.SetActive( true );
		_panelTotalWarMenu.Initialize();
		// The message is hidden first and shown again when OpenMessage sends "SetActiveMessage" at
		// the start of the open tween.
		_panelTotalWarMenu.SetInactiveMessage();
		
		CloseMessage( true , _panelTotalWarMenu.gameObject, "SetActiveMessage");
		
		// 逃げるボタン可
		_seqMap.SetDisableExitButton( false );
	}

	public void InitTotalWarTargetSelect( int targetID )
	{
		if ( _panelTotalWarTargetSelect == null )
		{
			GameObject obj = NGUITools.AddChild(_nullTotalWarTargetSelect,  Resources.Load("2D/Prefab/NetEvent/Panel_TotalWarTargetSelect") as GameObject);
			_panelTotalWarTargetSelect = obj.GetComponent<PanelTotalWarTargetSelect>();
			_panelTotalWarTargetSelect.Parent = this;
		}
		

		var info_data = DataManager.totalwar;
		TotalWarTargetInfo target = info_data.targetdata.getTargetInfo( targetID );

		_panelTotalWarTargetSelect.Initialize();
		_panelTotalWarTargetSelect.gameObject.SetActive(true);
		// "updateDifficulty" is sent to the target panel once the close tween finishes and the
		// open tween starts.
		CloseMessage( true, _panelTotalWarTargetSelect.gameObject, "updateDifficulty");

		// 逃げるボタン不可
		_seqMap.SetDisableExitButton( true );
	}
	

	//----------------------------------
	// tweenerの移動
	//----------------------------------
	private bool			_isPlayTweener = false;

	/// <summary>
	/// Plays the tweener in reverse, then chains OpenMessage through callWhenFinished. The listener
	/// and function are stored for OpenMessage to send later.
	/// </summary>
	public void CloseMessage( bool open, GameObject eventListener, string eventFunction )
	{
		_eventListener = eventListener;
		_eventFunction = eventFunction;

		// Trueが来る
		_tweener.delay = ( _lastType == SequenceType.None ) ? 0.6f : 0.0f ;
		_tweener.eventReceiver = gameObject;
		_tweener.callWhenFinished = "OpenMessage";

		_tweener.Play(false);
		_isPlayTweener = true;
	}

	// OPENする
	public void OpenMessage()
	{
		_tweener.eventReceiver = gameObject;
		// Switches the finish callback before playing forward, so this play ends in FinishPlay
		// instead of calling OpenMessage again.
		_tweener.callWhenFinished = "FinishPlay";

		// OPEN
		_tweener.Play(true);

		if( _eventListener != null )
		{
			// The listener is notified when the open tween starts, not when it ends.
			_eventListener.SendMessage( _eventFunction );
		}
	}
	
	public void FinishPlay()
	{
		_isPlayTweener = false;
	}
	
}
