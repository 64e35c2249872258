// ノベル風にパートナー会話を再生させるクラス

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;


/// <summary>
/// Plays a scripted dialogue scene row by row from the quest data held by an EventParser.
/// LoadDramaData builds the parser, Initialize picks a quest and queues its character, item,
/// background and BGM assets, and StartEvent resets the UI and calls SetEvent. SetEvent reads the
/// row at _currentDramaIdx and handles it either as a special, normal or character command or as a
/// spoken line, which Update then types out one step per frame. Commands that finish at once
/// advance the index and call SetEvent again from inside the call. Commands driven by tweens,
/// coroutines or buttons leave _spCommand, _normalCommand or _charaCommand set until a receiver,
/// coroutine or Select clears it and advances. A plain-text back log is built alongside the spoken
/// lines.
/// </summary>
public class EventPlayer : MonoBehaviour
{
	// ---[Inspector]---
	/// <summary>
	/// 背景を暗くするプレーン
	/// </summary>
	public GameObject _planeBG;
	/// <summary>
	/// Root of the whole dialogue UI. StartEvent shows it and HidePanels hides it, ShakeCamera
	/// jitters its position, and EndEvent puts its x and y back to 0.
	/// </summary>
	public Transform _baseTrans;
	
	/// <summary>
	/// フェードイン等を表示するための親ノード
	/// </summary>
	public GameObject _nullEffect;

	/// <summary>
	/// 「クリアしました」ラベルの親ノード
	/// </summary>
	public GameObject _nullClearLabel;
	/// <summary>
	/// DP画面用のバックログ表示ボタン
	/// </summary>
	public GameObject _btnLog;
	
	/// <summary>
	/// バックログ表示用ノード
	/// </summary>
	public GameObject _nullBackLog;
	/// <summary>
	/// バックログ表示用のDragPanel
	/// </summary>
	public UIDraggablePanel _dragPanel;
	/// <summary>
	/// バックログ表示ラベル
	/// </summary>
	public UILabel _txtBkLog;
	/// <summary>
	/// バックログ表示スクロールバー
	/// </summary>
	public BoxCollider _scrollCollider;
	
	/// <summary>
	/// 背景表示用テクスチャ
	/// </summary>
	public UITexture _bgTex;
	/// <summary>
	/// アイテム表示用テクスチャ
	/// </summary>
	public UITexture _itemTex;
	
	/// <summary>
	/// キャラの動き制御用のノード
	/// </summary>
	public GameObject[] _nullCharacter;
	/// <summary>
	/// キャラ表示用テクスチャ
	/// </summary>
	public GameObject[] _charaSprite;

	/// <summary>
	/// キャラ名の親ノード
	/// </summary>
	public GameObject _nullNameLabel;
	/// <summary>
	/// キャラ名表示用テキスト
	/// </summary>
	public UILabel _charaName;
	/// <summary>
	/// セリフ用テキスト
	/// </summary>
	public UILabel _dialogTxt;

	/// <summary>
	/// ダイアログ選択ボタン用の親ノード
	/// </summary>
	public GameObject _nullSelectButton;
	/// <summary>
	/// ボタンのテクスチャ用
	/// </summary>
	public Transform[] _selectBtn;
	/// <summary>
	/// ボタンの当たり判定用
	/// </summary>
	public BoxCollider[] _btnCollider;
	/// <summary>
	/// ボタンの文字ラベル
	/// </summary>
	public UILabel[] _buttonLabel;
	/// <summary>
	/// チャレンジバトル演出の詳細表示用ラベル
	/// </summary>
	public UILabel[] _paramUpDetail;

	/// <summary>
	/// 背景表示用のトランスフォーム
	/// </summary>
	public Transform _bgTrans;
	/// <summary>
	/// ダイアログ表示用ウィンドウのトランスフォーム
	/// </summary>
	public Transform _dialogTrans;
	/// <summary>
	/// 送りアイコン
	/// </summary>
	public GameObject _nextIcon;

	/// <summary>
	/// フェードイン用 Tween用
	/// </summary>
	public TweenColor _effectTweener;

	/// <summary>
	/// スキップボタン
	/// </summary>
	public GameObject _btnSkip;

    /// <summary>
    /// オートボタン
    /// </summary>
    public UIButton _btnAuto;

    // Sprite
    public UISprite _spriteAuto;


    // ---[Private & Protected]---
    /// <summary>
    /// イベント解析用クラスのインスタンス
    /// </summary>
    private EventParser _eventParser;
	/// <summary>
	/// 読み込んだテクスチャ一時保管用
	/// </summary>
	private List<Texture2D> _loadedTex;
	/// <summary>
	/// Backgrounds fetched by LoadBGTexture. IsBgTexExist searches this list so a background ID
	/// that is reused is not requested again, and UnloadResources releases each entry by name.
	/// </summary>
	private List<Texture2D> _loadedBgTex;

	/// <summary>
	/// セリフ用テキストのトランスフォームキャッシュ用
	/// </summary>
	private Transform _transDialogTxt;
	/// <summary>
	/// アイテム表示用 Tween用
	/// </summary>
	private TweenColor _itemTweener;
	/// <summary>
	/// 背景表示用 Tween用
	/// </summary>
	private TweenPosition _bgTweener;
	/// <summary>
	/// 各キャラの画像
	/// </summary>
	private UITexture[] _charaTex;
	/// <summary>
	/// 各キャラのカラーTween用
	/// </summary>
	private TweenColor[] _charaTweenCol;
	/// <summary>
	/// 各キャラの位置Tween用
	/// </summary>
	private TweenPosition[] _charaTweenPos;
	/// <summary>
	/// 各キャラのアニメーション用
	/// </summary>
	private Animation[] _charaAnim;
	/// <summary>
	/// 表示されているキャラリスト
	/// </summary>
	private List<string> _charaList;

	#region PRIVATES
	/// <summary>
	/// Rows of the quest chosen by Initialize(string). AddDialog appends to it, and every index in
	/// this class (_currentDramaIdx, _selectCommandIdx) points into its _eventList.
	/// </summary>
	private EventParser.QuestData _questData;

	/// <summary>
	/// Character ID shown in each of the three slots, or -1 when the slot is empty. It always has
	/// three entries, so the loops that index it with a slot number expect at most three slots.
	/// </summary>
	private int[] _eventChara;

	/// <summary>
	/// Name of the most recently requested background, "EventBG_" plus the ID. An empty value means
	/// no background, which IsBgSet reports, and LoadBGTexture polls the asset manager for whatever
	/// name this holds.
	/// </summary>
	private string _bgTexName;
	/// <summary>
	/// False while LoadCharaTexture is still waiting. Update, Next and SetEvent do nothing until it
	/// is true again.
	/// </summary>
	private bool _isCharaTexReady;
	private bool _isBGTexReady;

	/// <summary>
	/// True before StartEvent and after EndEvent. Update, Next and SetEvent return at once while it
	/// is set, and IsDone reports it.
	/// </summary>
	private bool _isEventDone;
	private string _playerName;

	/// <summary>
	/// Quest index from the parser. SetEvent refuses to run when it is negative.
	/// </summary>
	private int _currentQuestIdx;
	/// <summary>
	/// Index of the current row in _questData._eventList. Every path that finishes a row increments
	/// it and calls SetEvent, and EndEvent sets it to the row count so later calls end immediately.
	/// </summary>
	private int _currentDramaIdx;
	private string _currentDramaName;

	

	/// <summary>
	/// Depth of the background for BG rows. BG_Front rows use -6 instead, and EndEvent restores
	/// this value.
	/// </summary>
	private readonly float _defaultBgPosZ = 4f;

	/// <summary>
	/// １つのダイアログメッセージを表示するのに必要な時間デフォルト値
	/// </summary>
	public static readonly float _msgWaitTime = 0.04f;
	/// <summary>
	/// １つのダイアログメッセージを表示するのに必要な時間最短値
	/// </summary>
	public static readonly float _msgWaitTimeFastest = 0.01f;
	/// <summary>
	/// １つのダイアログメッセージを表示するのに必要な時間短値
	/// </summary>
	public static readonly float _msgWaitTimeFaster = 0.02f;
	/// <summary>
	/// １つのダイアログメッセージを表示するのに必要な時間短値
	/// </summary>
	public static readonly float _msgWaitTimeFast = 0.03f;
	/// <summary>
	/// ダイアログ送りに必要最低限のテンポ
	/// </summary>
	public static readonly float _tapWaitTime = 0.2f;

	/// <summary>
	/// 一度の表示に追加される文字数（今は1で固定）
	/// </summary>
	public static readonly int _msgAddNum = 1;

	/// <summary>
	/// Full text of the spoken line being typed out. Update stops once _currentOffset reaches its
	/// length, and ClearDialog emptying it halts Update entirely until the next spoken line.
	/// </summary>
	private string _currentTxt;
	/// <summary>
	/// Count of characters of _currentTxt already shown. It can jump ahead by a whole colour tag or
	/// a ruby block in a single step.
	/// </summary>
	private int _currentOffset;

	/// <summary>
	/// Row of the most recent Select command. SelectLoop jumps back here to show the same choices
	/// again.
	/// </summary>
	private int _selectCommandIdx;
	/// <summary>
	/// Accumulated back log text. SetEvent and Select append to it, and OnSelectLog copies it into
	/// the log label.
	/// </summary>
	private string _backLogTxt;
	/// <summary>
	/// True while choices are being replayed after SelectLoop. While set, SetEvent and Select add
	/// nothing to the back log, so replayed lines are not logged twice.
	/// </summary>
	private bool _isSelectLoop;
	/// <summary>
	/// Index of the last choice pressed, or -1 before any choice. GetSelectIdx exposes it.
	/// </summary>
	private int _selIdx;

	/// <summary>
	/// Seconds left before Update adds the next piece of text. A value at or below zero reveals on
	/// the current frame.
	/// </summary>
	private float _counter;
	/// <summary>
	/// Per-character delay. SetWindowEffect resets it for every spoken row and lowers it only for
	/// the Dialog_Fast rows during an Auto block.
	/// </summary>
	private float _curMsgWaitTime;
	/// <summary>
	/// Set to _tapWaitTime when a line starts and reduced by Update each frame. While it is still
	/// positive, the first tap on a finished line only sets it to -1 instead of advancing.
	/// </summary>
	private float _tapCounter;

	
	/// <summary>
	/// ダイアログの文字サイズ通常時
	/// </summary>
	public static readonly float _fontScaleNormal = 46f;
	/// <summary>
	/// ダイアログの文字サイズ大
	/// </summary>
	public static readonly float _fontScaleBig = 54f;

	/// <summary>
	/// ダメージ演出等の赤色
	/// </summary>
	public static readonly Color _effectColorRed = new Color( 0.8f, 0.17f, 0.17f, 1f );
	/// <summary>
	/// 透明色
	/// </summary>
	public static readonly Color _colorClear = new Color( 1f, 1f, 1f, 0f );

	/// <summary>
	/// Number of fade-outs started by a MulCharaOut row. CharaEventReceiver counts it down and
	/// advances the row when it reaches zero.
	/// </summary>
	private int _mulOutNum;

	/// <summary>
	/// Indexed with (int)Chara_CommandType in ExecCharaCommand, so each entry must sit at the same
	/// position as its command's enum value. Empty entries belong to commands that play no clip,
	/// and the Tilt entry is a prefix that gets "_in_00" or "_out_00" appended.
	/// </summary>
	public static readonly string[] _charaAnimName = new string[]
	{
		string.Empty, 		// In
		string.Empty, 		// Out
		string.Empty, 		// InFrom_L
		string.Empty, 		// InFrom_R

		string.Empty,		// Outfrom_L
		string.Empty,		// Outfrom_R

		"event_shake_00",				// Shake_V
		"event_shake_side_00",			// Shake_H

		string.Empty,		// Shake_S
		"event_slowslide_left_00",		// SlowSlide_L
		"event_slowslide_right_00",		// SlowSlide_R
		"event_fastslide_left_00",		// FastSlide_L
		"event_fastslide_right_00",		// FastSlide_R
		"event_down_00",				// Fall
		string.Empty,	// Bounce
		string.Empty,	// WaitTween
		"event_near_00",				// Near
		string.Empty,	// SlideTo_L
		string.Empty,	// SlideTo_C
		string.Empty,	// SlideTo_R
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		"event_slide_in_00",			// JumpIn
		"event_incline",				// Tilt
		"event_float_00",				// Hover
	};

	/// <summary>
	/// 職業名
	/// </summary>
	private static readonly string[] _jobTxt = new string[]
	{
		"戦士",
		"弓使い",
		"魔法使い",
		"僧侶",
		"騎士",
		string.Empty,
	};

	/// <summary>
	/// User auto mode toggled by OnAuto. It is separate from the Auto special command: Update
	/// advances a fully shown line once AUTO_COUNT_TIME seconds have passed.
	/// </summary>
	private bool _auto = false;
	private const float AUTO_COUNT_TIME = 2.0f;
	/// <summary>
	/// Seconds a fully shown line has waited in user auto mode. SetEvent sets it back to 0 for each
	/// row.
	/// </summary>
	private float _autoCountTime;

	/// <summary>
	/// フェードイン等の演出のステート
	/// </summary>
	private bool _isEffectIn;

	/// <summary>
	/// 地震表現のステート
	/// </summary>
	private bool _shakeBG;
	/// <summary>
	/// Used by the Damage flow in CharaEventReceiver. The finish of the red tween starts a tween
	/// back to white and sets this flag to true; the finish of that second tween clears the flag
	/// and lets the row advance.
	/// </summary>
	private bool _waitTween;

	/// <summary>
	/// キャラの震えている度合い
	/// </summary>
	private float _shakeCharaAmount;
	/// <summary>
	/// Shake amplitudes: S, the default M, and L. A Shake_Random row picks one of them through its
	/// "S" or "L" token.
	/// </summary>
	private readonly float _shakeCharaS = 3f;
	private readonly float _shakeCharaM = 10f;
	private readonly float _shakeCharaL = 30f;
	
	/// <summary>
	/// 各キャラのコマンドステート保持
	/// </summary>
	private EventParser.Chara_CommandType[] _curCharaCmd;

	/// <summary>
	/// Handle of the coroutine started by a Wait row, kept so that EndEvent can stop it.
	/// </summary>
	private Coroutine _coroutine;
	/// <summary>
	/// When set, the choice buttons also show parameter-up labels and are taller, and Select plays
	/// a different sound and sets _showDramaticChain.
	/// </summary>
	private BattleDramaSelect _btlDramaSelInfo;
	/// <summary>
	/// Set once any BGM row has run, so that EndEvent fades the music out.
	/// </summary>
	private bool _isPlayingDramaBGM;
	private bool _showDramaticChain;

	// ダミーキャラ用
	private Texture2D _dummyCharaTex;

	/// <summary>
	/// One entry per slot, set to null in Awake. The code clears an entry's text only when the
	/// entry is not null.
	/// </summary>
	private UILabel[] _debugTxt;

	/// <summary>
	/// Exine際の召喚石キャラIDリスト
	/// </summary>
	private int[] _ptCharaIds;
	/// <summary>
	/// 現コマンド
	/// </summary>
	private EventParser.SP_CommandType _spCommand;
	/// <summary>
	/// Pending character and normal commands; Max means nothing is pending. Next refuses to advance
	/// while _charaCommand is not Max, or while _normalCommand is neither Max nor QuakeStart.
	/// </summary>
	private EventParser.Chara_CommandType _charaCommand;
	private EventParser.Normal_CommandType _normalCommand;

	/// <summary>
	/// Read from PlayerPrefs in Initialize. _speedRate multiplies every delay returned by
	/// GetWaitTime, so Fastest (rate 0) removes all typing delay, and SetEvent also shows the whole
	/// line at once.
	/// </summary>
	private SpeedType _speedType;
	private float _speedRate;

	/// <summary>
	/// Stored as an int under the "DramaSpeed" key, so the numeric values must stay stable.
	/// </summary>
	public enum SpeedType
	{
		Normal = 0,
		Fast = 1,
		Fastest = 2,
	};

	#endregion


	/// <summary>
	/// スキップされたかどうか
	/// </summary>
	public bool isSkipped
	{
		// Set to false in Awake and to true by Skip; nothing else in this class changes it.
		get;
		private set;
	}

	/// <summary>
	/// 現在再生中のドラマ名
	/// </summary>
	public string dramaName
	{
		get { return _currentDramaName; }
	}

	/// <summary>
	/// Caches the per-slot components by index. Each _nullCharacter entry needs an Animation and a
	/// TweenPosition, each _charaSprite entry a UITexture and a TweenColor, and both arrays must be
	/// the same length. Tweens are disabled so they do not play when their objects become active,
	/// and _isEventDone starts true so Update stays idle until StartEvent.
	/// </summary>
	private void Awake()
	{
		int max = _nullCharacter.Length;
		_charaAnim = new Animation[max];
		_charaTex = new UITexture[max];
		_charaTweenCol = new TweenColor[max];
		_charaTweenPos = new TweenPosition[max];
		_curCharaCmd = new EventParser.Chara_CommandType[max];
		_debugTxt = new UILabel[max];
		
		
		
		_transDialogTxt = _dialogTxt.cachedTransform;
		_itemTweener = _itemTex.GetComponent<TweenColor>();
		_itemTweener.enabled = false;
		_bgTweener = _bgTrans.GetComponent<TweenPosition>();
		_bgTweener.enabled = false;


		for (int i = 0; i < max; i++)
		{
			_charaAnim[i] = _nullCharacter[i].GetComponent<Animation>();
			_charaTex[i] = _charaSprite[i].GetComponent<UITexture>();
			_charaTweenCol[i] = _charaSprite[i].GetComponent<TweenColor>();
			_charaTweenCol[i].enabled = false;
			_charaTweenPos[i] = _nullCharacter[i].GetComponent<TweenPosition>();
			_charaTweenPos[i].enabled = false;
			_curCharaCmd[i] = EventParser.Chara_CommandType.Max;
			_debugTxt[i] = null;
		}

		_baseTrans.gameObject.SetActive(false);
		
		
		_nullEffect.SetActive(false);
		_nullClearLabel.SetActive(false);
		HideSkipButton(true);
		
		_nullSelectButton.SetActive(false);

		_nullBackLog.SetActive(false);
		_txtBkLog.text = string.Empty;
		_backLogTxt = string.Empty;
		_isSelectLoop = false;
		_selIdx = -1;

		// Update reveals text only once this reaches zero, so it starts with a half-second hold.
		_counter = 0.5f;

		_charaName.text = string.Empty;
		_dialogTxt.text = string.Empty;

		_curMsgWaitTime = _msgWaitTime;
		
		
		// Fixed at three slots, whatever the length of the Inspector arrays.
		_eventChara = new int[3];
		_bgTexName = string.Empty;
		_isCharaTexReady = false;
		_isBGTexReady = false;
		_isEffectIn = false;
		_shakeBG = false;
		_waitTween = false;
		_isEventDone = true;
		
		_loadedTex = new List<Texture2D>();
		_loadedBgTex = new List<Texture2D>();
		_charaList = new List<string>();
		_dummyCharaTex = null;
		
		_questData = null;
		_mulOutNum = 0;
		_shakeCharaAmount = _shakeCharaM;
		isSkipped = false;

		_btlDramaSelInfo = null;
		_isPlayingDramaBGM = false;

		_showDramaticChain = false;
		_coroutine = null;
	}

	/// <summary>
	/// Coroutines are stopped first so that none of them touches the lists after they are cleared.
	/// This only detaches textures from the widgets; releasing them through AssetBundleManager is
	/// done by UnloadResources.
	/// </summary>
	private void OnDestroy()
	{
		StopAllCoroutines();

		if (_loadedTex != null)
		{
			_loadedTex.Clear();
			_loadedTex = null;
		}
		if (_charaList != null)
		{
			_charaList.Clear();
			_charaList = null;
		}

		if (_bgTex != null)
		{
			_bgTex.mainTexture = null;
		}
		if (_charaTex != null)
		{
			for (int i = 0; i < _charaTex.Length; i++)
			{
				if (_charaTex[i] != null)
				{
					_charaTex[i].mainTexture = null;
				}
			}
		}

		if (_charaAnim != null)
		{
			for (int i = 0; i < _charaAnim.Length; i++)
			{
				if (_charaAnim[i] != null)
				{
					_charaAnim[i].Stop();
				}
			}
		}


		_eventParser = null;

	}


	/// <summary>
	/// Replaces the parser. It must be called before Initialize, which returns false while no
	/// parser is set.
	/// </summary>
	public void LoadDramaData( string eventData )
	{
		_eventParser = new EventParser( eventData );
	}

	/// <summary>
	/// Same as the string overload, built from a daDrama object instead.
	/// </summary>
	public void LoadDramaData( daDrama eventData )
	{
		_eventParser = new EventParser( eventData );
	}


	/// <summary>
	/// 事前にデータロードしておいて、その後のい初期化
	/// </summary>
	/// <returns></returns>
	public bool Initialize( int eventIdx )
	{
		if ( _eventParser == null )
		{
			return false;
		}

		// ファイル名を参照してデータの取得
		string questName = _eventParser.GetQuestName( eventIdx );
		// Resolves the quest index to its name and delegates, so the rules of the string overload
		// apply.
		return Initialize( questName );
	}

	/// <summary>
	/// 事前にデータロードしておいて、その後のい初期化
	/// </summary>
	/// <returns></returns>
	public bool Initialize( string eventName )
	{
		// Both ready flags start true, so a quest that needs nothing loaded can start at once.
		// They are set to false below only when a load is actually queued.
		_isCharaTexReady = true;
		_isBGTexReady = true;

		if ( _eventParser == null )
		{
			return false;
		}

		_questData = _eventParser.GetQuestData( eventName );
		// Rejects a quest tagged "empty", a quest with no rows, or a quest whose first row's
		// nickname is "empty". _questData stays assigned even when false is returned.
		if ( _questData._tag == "empty" || _questData._eventList.Count == 0 )
		{
			return false;
		}
		if ( _questData._eventList[0]._charaNickName == "empty" )
		{
			return false;
		}

		// 再生速度決定
		_speedType = (SpeedType)PlayerPrefs.GetInt( "DramaSpeed", (int)SpeedType.Normal );
		switch( _speedType ) 
		{
		case SpeedType.Normal:
			_speedRate = 1f;
			break;
		case SpeedType.Fast:
			_speedRate = 0.5f;
			break;
		case SpeedType.Fastest:
			_speedRate = 0f;
			break;
		default:
			break;
		}

		AssetBundleManager texManager = AssetBundleManager.Get();

		// このドラマを管理するインデックスを退避
		_currentDramaName = eventName;
		// InitEvent then resets the row index, text state and command states before the asset scan
		// below.
		_currentQuestIdx = _eventParser.GetQuestIndex( eventName );
		InitEvent();

		string dlpath = string.Empty;

		// Clears the previous background so the first row can set a new one.
		_planeBG.SetActive( true );
		_bgTex.enabled = false;
		_bgTex.mainTexture = null;
		_bgTexName = "";

		for( int i=0; i<_charaTex.Length; i++ ) 
		{
			_charaTex[i].enabled = false;
		}
		_isPlayingDramaBGM = false;
		_showDramaticChain = false;

		// 使用キャラの解析
		List<int> charaIdList = _eventParser.GetCharaList();


		// アセットバンドル名の決定
		dlpath = "Bundle/Trimmed_Whole";

		// 全会話データのチェック
		int charaID = 0;
		string texName = "";
		string itemTexName = "";

        EventParser.Normal_CommandType normalCommandType;

        // Last background ID that parsed during the scan, handed to the battle background setter
        // afterwards; it stays -1 when no BG row parses.
        int preloadBgID = -1;
        // Scans every row to queue assets. BG and BG_Front rows preload their background, BGM rows
        // download their clip unless the value is empty or "stop", and Item or ItemBG rows request
        // the texture named before the first colon. Other rows whose positive character ID is in
        // the parser's list request "cha_2d_whole_" plus a five-digit ID, for example 123 gives
        // "cha_2d_whole_00123". _charaList removes duplicate requests and becomes the list that
        // LoadCharaTexture waits on.
        for (int i = 0; i < _questData._eventList.Count; i++)
        {
            EventParser.EventItem item = _questData._eventList[i];
            string checkName = item._charaNickName;
            EventParser.Normal_CommandType checkNormal = _eventParser.IsNormalCommand(checkName);

            if (checkNormal == EventParser.Normal_CommandType.BG || checkNormal == EventParser.Normal_CommandType.BG_Front)
            {
                int bgID = 0;
                bool parseSucceed = int.TryParse(item._dialog, out bgID);
                if (parseSucceed)
                {
                    PreloadBgTexture(bgID);
                    preloadBgID = bgID;
                }
            }
            else
            {
                if (checkNormal == EventParser.Normal_CommandType.BGM)
                {
                    string bgm = item._dialog;
                    if (bgm.Length > 0 && bgm != "stop")
                    {
                        texManager.DownloadRequest(typeof(AudioClip), "Bundle/BGM", bgm, AssetBundleManager.ePriority.Normal, false);
                    }
                }

                // 必要があったら背景とアイテムと計３種類の画像リクエストを出す
                normalCommandType = _eventParser.IsNormalCommand(item._charaNickName);
                if (normalCommandType == EventParser.Normal_CommandType.Item || normalCommandType == EventParser.Normal_CommandType.ItemBG)
                {
                    string[] itemParam = item._dialog.Split(':');
                    itemTexName = itemParam[0];
                    if (itemTexName.Length > 0 && !_charaList.Contains(itemTexName))
                    {
                        _charaList.Add(itemTexName);
                        texManager.LoadRequest(typeof(Texture2D), "Bundle/DramaItem", itemTexName, AssetBundleManager.ePriority.High, false, false);
                    }
                }
                else
                {
                    charaID = item._charaID;

                    if (item._charaID <= 0 || !charaIdList.Contains(charaID))
                    {
                        continue;
                    }

                    texName = string.Format("cha_2d_whole_{0:D5}", charaID);
                    if (!IsTextureExist(texName))
                    {
                        // This ID is loaded from Resources right away and added straight to
                        // _loadedTex. It is never added to _charaList, so LoadCharaTexture does
                        // not wait for it.
                        if (charaID == 80004)
                        {
                            Texture2D blankTex = Resources.Load("2D/Texture/Character/" + texName) as Texture2D;
                            _loadedTex.Add(blankTex);
                        }
                        else if (!_charaList.Contains(texName))
                        {
                            _charaList.Add(texName);
                            texManager.LoadRequest(typeof(Texture2D), dlpath, texName, AssetBundleManager.ePriority.High, false, false);
                        }
                    }
                }
            }
        }


        // Passes the last background ID found in the scan to the battle data.
        DataManager.battle.setBackgroundByDramaBG(preloadBgID);
        
        // The coroutine is started by name, and the ready flag stays false until it has collected
        // every texture in _charaList.
        if (_charaList.Count > 0)
        {
            _isCharaTexReady = false;
            StartCoroutine( "LoadCharaTexture" );
        }

        

		// 最初のセリフのコマンドを調べて背景を先に表示しておく
		EventParser.EventItem firstItem = _questData._eventList[0];
		// When the first row is a background, it is shown now and the index is moved past it, so
		// StartEvent's SetEvent begins with the second row. _normalCommand is Max at this point,
		// so if SetBgTexture has to start LoadBGTexture, that coroutine only assigns the texture
		// and does not advance the row.
		normalCommandType = _eventParser.IsNormalCommand( firstItem._charaNickName );
        if (normalCommandType == EventParser.Normal_CommandType.BG || normalCommandType == EventParser.Normal_CommandType.BG_Front)
        {
            int bgID = 0;
            bool parseSucceed = int.TryParse(firstItem._dialog, out bgID);
            if (parseSucceed)
            {
                SetBgTexture(bgID);
                if (_isBGTexReady)
                {
                    float posZ = _defaultBgPosZ;
                    if (normalCommandType == EventParser.Normal_CommandType.BG_Front) posZ = -6f;
                    Vector3 pos = _bgTrans.localPosition;
                    pos.z = posZ;
                    _bgTrans.localPosition = pos;
                }
            }

            // The row is passed even when its ID fails to parse.
            _currentDramaIdx++;	// 背景設定は１回だけなので、次に進めてしまう
        }

		// Cleared on every Initialize, so SetPartyCharacter must be called after Initialize for If
		// rows to find any party members.
		_ptCharaIds = null;
		return true;
	}

	/// <summary>
	/// 指定されたテクスチャ名がすでに読み込み済みかどうか
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public bool IsTextureExist( string name )
	{
		// Linear search of loaded character and item textures by asset name.
		for( int i=0; i<_loadedTex.Count; i++ ) 
		{
			Texture2D tmpTex = _loadedTex[i];
			if ( tmpTex.name == name )
			{
				return true;
			}
		}
		return false;
	}

	public void SetClearLabel( bool set )
	{
		_nullClearLabel.SetActive( set );
	}

	/// <summary>
	/// 背景テクスチャをテクスチャと同時に決める
	/// </summary>
	/// <param name="texture"></param>
	public void SetBgTexture( Texture2D texture )
	{
		// Takes an already loaded texture. The widget is only reassigned when the name differs,
		// and the texture is not added to _loadedBgTex.
		_bgTexName = texture.name;
		_bgTex.enabled = true;
		if ( _bgTex.mainTexture == null || _bgTex.mainTexture.name != texture.name )
		{
			_bgTex.mainTexture = texture;
			_bgTex.MarkAsChangedLite();
		}
		_isBGTexReady = true;
	}

	/// <summary>
	/// 背景テクスチャをオブジェクトで決める
	/// </summary>
	/// <param name="bgID"></param>
	public void SetBgTexture( int bgID )
	{
		// A negative ID means no background: the widget is disabled and the background counts as
		// ready.
		if ( bgID < 0 )
		{// 背景無し指定のため終了
			_bgTex.enabled = false;
			_isBGTexReady = true;
			_bgTexName = string.Empty;
			return;
		}

		_bgTex.enabled = true;

		_bgTexName = "EventBG_" + bgID;

		// The same background is already shown, so it is ready with no load.
		if ( _bgTex.mainTexture != null && _bgTex.mainTexture.name == _bgTexName )
		{
			_isBGTexReady = true;
			return;
		}

		// Not ready until the texture is found in the cache or delivered by LoadBGTexture. A BG
		// row waits on this flag.
		_isBGTexReady = false;

		// すでに存在しているかチェック
		Texture2D existTex = IsBgTexExist( _bgTexName );
		if ( existTex != null )
		{
			_bgTex.mainTexture = existTex;
			_bgTex.MarkAsChangedLite();
			_isBGTexReady = true;
		}
		else
		{
			string bundlePath = "Bundle/Event_BG";
			AssetBundleManager.Get().LoadRequest(
				typeof(Texture2D),
				bundlePath,	// バンドル
				_bgTexName,
				AssetBundleManager.ePriority.High,
				false,
				false );
			// LoadBGTexture re-reads _bgTexName on every poll, so a newer request made before it
			// finishes changes what it waits for.
			StartCoroutine( "LoadBGTexture" );
		}

	}

	/// <summary>
	/// 背景テクスチャのセットのステート
	/// </summary>
	/// <returns></returns>
	public bool IsBgSet()
	{
		// True when a background name is recorded, which is the case only for a non-negative ID.
		return ( _bgTexName.Length > 0 );
	}

	/// <summary>
	/// Returns the cached background with this name, or null.
	/// </summary>
	private Texture2D IsBgTexExist( string name )
	{
		for( int i=0; i<_loadedBgTex.Count; i++ ) 
		{
			Texture2D tmpTex = _loadedBgTex[i];
			if ( tmpTex.name == name )
			{
				return tmpTex;
			}
		}
		return null;
	}

	/// <summary>
	/// Only queues the load; it neither waits nor records anything. A later SetBgTexture with the
	/// same ID still goes through LoadBGTexture, which then picks up the queued asset.
	/// </summary>
	public void PreloadBgTexture( int bgID )
	{
		if ( bgID < 0 )
		{// 背景無し指定のため終了
			return;
		}

		string bgTexName = "EventBG_" + bgID;
		
		string bundlePath = "Bundle/Event_BG";
		AssetBundleManager.Get().LoadRequest(
			typeof(Texture2D),
			bundlePath,	// バンドル
			bgTexName,
			AssetBundleManager.ePriority.High,
			false,
			false );
	}

	/// <summary>
	/// ダイアログ再生開始
	/// </summary>
	public void StartEvent()
	{
		// With no parser or no quest the event ends at once, so IsDone is true right away.
		if ( _eventParser == null ||
			 _questData == null )
		{
			EndEvent();
			return;
		}
		
		
		if ( _questData._tag == "empty" )
		{
			EndEvent();
			return;
		}

		_baseTrans.gameObject.SetActive( true );
		_nullEffect.SetActive( true );

		HideSkipButton( false );

		// The back log scroll is reset and its scrollbar hidden before a new run.
		_dragPanel.DisableSpring();
		// 移動量を０に戻し＆スクロールバーを消す
		_dragPanel.verticalScrollBar.scrollValue = 0;
		_dragPanel.verticalScrollBar.alpha = 0;
		_dialogTxt.text = string.Empty;
		_txtBkLog.text = string.Empty;
		_backLogTxt = string.Empty;
		_isSelectLoop = false;
		_selIdx = -1;
		_showDramaticChain = false;

		_mulOutNum = 0;
		_nullBackLog.SetActive( false );
		_btnLog.SetActive( true );

		// Removes leftover effect children and stops slot animations before the slots are reset.
		ClearEffects();
		_shakeBG = false;
		_isEffectIn = false;


		// Each slot is emptied and its motion node reset, so the first rows start from a blank
		// stage.
		for( int i=0; i<_charaTex.Length; i++ ) 
		{
			InitCharaTSR( i );
			_charaSprite[i].SetActive( false );
			_eventChara[i] = -1;
			if ( _debugTxt[i] != null )
				_debugTxt[i].text = string.Empty;
		}

		_itemTex.cachedGameObject.SetActive( false );
		_nullSelectButton.SetActive( false );
		_nullNameLabel.SetActive( false );
		_nextIcon.SetActive( false );

		// SetEvent and Update return early until this is false.
		_isEventDone = false;

		SetEvent();
	}

	/// <summary>
	/// スキップボタンを折りたたむ
	/// </summary>
	/// <param name="hide"></param>
	public void HideSkipButton( bool hide )
	{
		// Hides the skip and auto buttons together.
		_btnSkip.SetActive( !hide );
        _btnAuto.cachedGameObject.SetActive(!hide);
	}

	/// <summary>
	/// 背景とそのマスクを表示・非表示する
	/// </summary>
	/// <param name="hide"></param>
	public void HideBG( bool hide )
	{
		_planeBG.SetActive( !hide );
		_bgTex.cachedGameObject.SetActive( !hide );
	}

	/// <summary>
	/// デイリーチャレンジBossの第2、3ターンを再生する場合、
	/// その変化分をパラメータに指定する
	/// </summary>
	public void SetBattleDramaParam( BattleDramaSelect param )
	{
		_btlDramaSelInfo = param;
	}

	/// <summary>
	/// Number of quests in the parser, or 0 when there is no parser.
	/// </summary>
	public int GetEventNum()
	{
		if ( _eventParser == null )
			return 0;

		return _eventParser.GetQuestNum();
	}

	/// <summary>
	/// ダイアログを最後まで再生し終わったたどうか
	/// </summary>
	/// <returns></returns>
	public bool IsDone()
	{
		return _isEventDone;
	}

	/// <summary>
	/// 選択肢を選択しインデックス数を取得
	/// </summary>
	public int GetSelectIdx()
	{
		return _selIdx;
	}

	/// <summary>
	/// デイリーチャレンジBoss
	/// 2Rortaに敗北した際の演出の語尾に「…才能、ないんだから」がついた演出を再生すかどうか
	/// </summary>
	/// <returns></returns>
	public bool ShowDramaticChain()
	{
		return _showDramaticChain;
	}

	/// <summary>
	/// 指定のフォルダにイベントIntermissionが見つかるかどうか
	/// </summary>
	/// <returns></returns>
	public bool HasIntermission()
	{
		// Looks up the current drama name with "I" appended, for example "Q01" becomes "Q01I". A
		// parser must already be loaded.
		string intermissionKey = _currentDramaName + "I";
		if (_eventParser.IsQuestExist(intermissionKey))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// キャラテクスチャの準備が確認する
	/// </summary>
	/// <returns></returns>
	public bool IsCharaTexReady()
	{
		return _isCharaTexReady;
	}

	/// <summary>
	/// 背景テクスチャの準備を確認する
	/// </summary>
	/// <returns></returns>
	public bool IsBgTexReady()
	{
		return _isBGTexReady;
	}

	/// <summary>
	/// Always true; readiness is reported through IsCharaTexReady and IsBgTexReady instead.
	/// </summary>
	public bool IsResourceReady()
	{
		return true;
	}

	/// <summary>
	/// 高速切り替え用
	/// </summary>
	public void HidePanels()
	{
		_planeBG.SetActive( false );
		_baseTrans.gameObject.SetActive( false );
		_nullEffect.SetActive( false );
	}

	/// <summary>
	/// 指定されたのを読み込み済みテクスチャリストから探して返す
	/// </summary>
	/// <param name="texName"></param>
	/// <returns></returns>
	public Texture2D GetCharaTexture( string texName )
	{
		// Also serves item images, since those are loaded into _loadedTex under their own names.
		for( int i=0; i<_loadedTex.Count; i++ ) 
		{
			Texture2D tmpTex = _loadedTex[i];
			if ( tmpTex.name == texName )
			{
				return tmpTex;
			}
		}
		return null;
	}


	/// <summary>
	/// 解析時にコマンドが出る度に会話データを追加
	/// </summary>
	/// <param name="item"></param>
	public void AddDialog( EventParser.EventItem item )
	{
		// Appends a row to the current quest, so Initialize must have set _questData first.
		_questData.AddEvent( item );
	}

	/// <summary>
	/// 効果を全て初期化する
	/// </summary>
	private void ClearEffects()
	{
		{
			// Walks backwards because DestroyImmediate removes the child at once and shifts later
			// indices. The child named "EffectPlate" is always kept.
			int count = _nullEffect.transform.childCount;
			Transform child = null;
			for( int i=count-1; i>=0; i-- ) 
			{
				child = _nullEffect.transform.GetChild( i );
				if ( child.name == "EffectPlate" )
				{
					continue;
				}
				DestroyImmediate( child.gameObject );
			}
		}

		{
			// Stops each slot's animation and resets its motion node so no movement carries over.
			for( int i=0; i<_charaAnim.Length; i++ ) 
			{
				_charaAnim[i].Stop();
				InitCharaTSR( i );
			}
		}

		// Turns the fade plate off until FadeIn, FadeOut or Flash turns it on again.
		_effectTweener.enabled = false;
		_effectTweener.cachedGameObject.SetActive( false );
	}

	/// <summary>
	/// Resets the slot's motion node, not the sprite; sprite positions are managed separately in
	/// SetEvent.
	/// </summary>
	private void InitCharaTSR( int pos )
	{
		Transform trans = _nullCharacter[pos].transform;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

	/// <summary>
	/// 画面中央にある一枚のプレートのTweenカラーを使い、フェードインさせる
	/// </summary>
	/// <param name="col"></param>
	/// <param name="duration"></param>
	public void FadeIn( Color col, float duration, int depth )
	{
		_effectTweener.cachedGameObject.SetActive( true );
		Vector3 pos = _effectTweener.cachedTransform.localPosition;
		// A negative depth puts the plate at z -7, any other value at z 2.
		if ( depth < 0 )
		{// -1は最背面に
			pos.z = -7f;
		}
		else
		{
			pos.z = 2f;
		}
		_effectTweener.cachedTransform.localPosition = pos;

		// Tweens from the same colour with alpha 0 up to the given colour. _isEffectIn tells
		// EffectEventReceiver that a fade-in has just finished.
		Color tColor = col;
		Color fColor = tColor;
		fColor.a = 0;
		_effectTweener.color = fColor;
		_effectTweener.from = fColor;
		_effectTweener.to = tColor;
		_effectTweener.duration = duration;
		_effectTweener.delay = 0;
		_effectTweener.steeperCurves = false;
		_effectTweener.enabled = true;
		_effectTweener.Reset();
		_effectTweener.Play( true );

		_isEffectIn = true;
	}

	/// <summary>
	/// フェードアウトさせる
	/// </summary>
	/// <param name="duration"></param>
	public void FadeOut( float duration )
	{
		// Fade-out with no delay.
		FadeOut( duration, 0 );
	}

	/// <summary>
	/// フェードアウトさせる
	/// </summary>
	/// <param name="duration"></param>
	/// <param name="delay"></param>
	public void FadeOut( float duration, float delay )
	{
		_effectTweener.cachedGameObject.SetActive( true );
		_effectTweener.duration = duration;
		_effectTweener.delay = delay;
		_effectTweener.steeperCurves = false;

		// Swaps the colours of the previous fade-in or flash and forces the alphas. For example,
		// after FadeIn(black) the from colour is (0,0,0,0) and the to colour (0,0,0,1); this then
		// tweens from (0,0,0,1) to (0,0,0,0). The plate's depth is left where the previous effect
		// put it.
		Color cacheColor = _effectTweener.from;
		cacheColor.a = 0;
		Color cacheColor2 = _effectTweener.to;
		cacheColor2.a = 1;
		_effectTweener.color = cacheColor2;
		_effectTweener.from = cacheColor2;
		_effectTweener.to = cacheColor;
		_effectTweener.enabled = true;
		_effectTweener.Reset();
		_effectTweener.Play( true );

		_isEffectIn = false;
	}

	/// <summary>
	/// フェードインしてからフェードアウトさせる
	/// </summary>
	/// <param name="col"></param>
	/// <param name="duration"></param>
	public void Flash( Color col, float duration )
	{
		// Always drawn in front at z -7 with steeper curves. EffectEventReceiver answers the end
		// of this 0.1 second fade-in by starting FadeOut(0.5), and the end of that fade-out
		// advances the row.
		_effectTweener.cachedGameObject.SetActive( true );
		// カット・インの場合は前面に出すための補正を入れる
		Vector3 pos = _effectTweener.cachedTransform.localPosition;
		pos.z = -7f;
		_effectTweener.cachedTransform.localPosition = pos;

		Color tColor = col;
		Color fColor = tColor;
		fColor.a = 0;
		_effectTweener.color = fColor;
		_effectTweener.from = fColor;
		_effectTweener.to = tColor;
		_effectTweener.duration = duration;
		_effectTweener.steeperCurves = true;
		_effectTweener.enabled = true;
		_effectTweener.Reset();
		_effectTweener.Play( true );

		_isEffectIn = true;
	}

	/// <summary>
	/// キャラの出現の直線的なフェードイン/フェードアウトの再生開始
	/// </summary>
	public void TweenCharaColor( EventParser.CharaPosType posType, Color to, float duration )
	{
		// Starts from the slot's current colour, so a fade-out continues from whatever tint the
		// character has.
		Color from = _charaTex[(int)posType].color;
		TweenCharaColor( posType, from, to, duration );
	}

	/// <summary>
	/// キャラの出現の直線的なフェードイン/フェードアウトの再生開始
	/// </summary>
	public void TweenCharaColor( EventParser.CharaPosType posType, Color from, Color to, float duration )
	{
		// Activates the sprite before tweening, and clears _waitTween; the Damage flow therefore
		// sets the flag only after calling this. CharaEventReceiver reacts when the tween ends.
		int pos = (int)posType;
		_charaSprite[pos].SetActive( true );
		_charaTex[pos].enabled = true;
		_charaTex[pos].color = from;
		_charaTweenCol[pos].color = from;
		_charaTweenCol[pos].from = from;
		_charaTweenCol[pos].to = to;
		_charaTweenCol[pos].duration = duration;
		_charaTweenCol[pos].enabled = true;
		_charaTweenCol[pos].Reset();
		_charaTweenCol[pos].Play( true );
		_waitTween = false;
	}

	/// <summary>
	/// アイテム出現の直線的なフェードイン/フェードアウトの再生開始
	/// </summary>
	public void TweenItemColor( Color from, Color to, float duration )
	{
		// The item tween's end is handled by ItemEventReceiver, which hides the item when it is
		// transparent and advances a pending normal command.
		_itemTex.cachedGameObject.SetActive( true );
		_itemTex.enabled = true;
		_itemTex.color = from;
		_itemTweener.color = from;
		_itemTweener.from = from;
		_itemTweener.to = to;
		_itemTweener.duration = duration;
		_itemTweener.enabled = true;
		_itemTweener.Reset();
		_itemTweener.Play( true );
	}
	
	/// <summary>
	/// キャラが移動する
	/// </summary>
	public void TweenCharaPosition( EventParser.CharaPosType target, float toPosX, float duration )
	{
		// Tweens the slot's motion node from its rest position at x 0.
		TweenCharaPosition( target, 0f, toPosX, duration );
	}

	/// <summary>
	/// キャラが移動する
	/// </summary>
	public void TweenCharaPosition( EventParser.CharaPosType target, float fromPosX, float toPosX, float duration )
	{
		Vector3 from = Vector3.zero;
		from.x = fromPosX;
		Vector3 to = Vector3.zero;
		to.x = toPosX;
		int pos = (int)target;

		// The start position is set right away so the node does not show at its old place for a
		// frame. Offsets are relative to the slot, and TweenPosReceiver puts the node back to zero
		// when the tween ends.
		_charaTweenPos[pos].cachedTransform.localPosition = from;
		_charaTweenPos[pos].from = from;
		_charaTweenPos[pos].to = to;
		_charaTweenPos[pos].duration = duration;
		_charaTweenPos[pos].enabled = true;
		_charaTweenPos[pos].Reset();
		_charaTweenPos[pos].Play( true );
	}

	/// <summary>
	/// Releases every loaded background and character or item texture through the asset manager by
	/// name and empties the lists. _charaList is cleared too, so the next Initialize requests
	/// everything again.
	/// </summary>
	public void UnloadResources()
	{
		AssetBundleManager texManager = AssetBundleManager.Get();
		if ( _loadedBgTex != null )
		{
			for( int i=0; i<_loadedBgTex.Count; i++ ) 
			{
				Texture2D tmpTex = _loadedBgTex[i];
				texManager.ReleaseObject( typeof(Texture2D), tmpTex.name );
			}
			_loadedBgTex.Clear();
		}
		
		if ( _loadedTex != null )
		{
			for( int i=0; i<_loadedTex.Count; i++ ) 
			{
				Texture2D tmpTex = _loadedTex[i];
				texManager.ReleaseObject( typeof(Texture2D), tmpTex.name );
			}
			_loadedTex.Clear();
		}

		if ( _charaList != null )
		{
			_charaList.Clear();
		}

		_dummyCharaTex = null;
	}

	/// <summary>
	/// Resets row, choice and text state for a new quest. The command states are set to Max so that
	/// nothing pending carries over.
	/// </summary>
	private void InitEvent()
	{
		_currentDramaIdx = 0;
		_selectCommandIdx = 0;

		_dialogTxt.text = string.Empty;
		_currentTxt = string.Empty;
		_currentOffset = 0;

		// 初期化
		_curMsgWaitTime = _msgWaitTime;

		_counter = 0.5f;

		
		// プレーヤー名の取得
		_playerName = "プレーヤー名";
		// Uses the hero name when the user data has one, and a fixed placeholder when the name is
		// empty. SetEvent and SetSelectCommand substitute it for the player marker.
		if ( DataManager.user != null )
		{
			if ( DataManager.user.player != null )
			{
				_playerName = DataManager.user.player.heroName;
				if ( _playerName == null || _playerName.Length == 0 )
				{
					_playerName = "●●●●●●";
				}
			}
		}
		
		_spCommand = EventParser.SP_CommandType.Max;
		_charaCommand = EventParser.Chara_CommandType.Max;
		_normalCommand = EventParser.Normal_CommandType.Max;
	}

	/// <summary>
	/// Types out the current spoken line. It also handles advancing in Auto blocks and in user auto
	/// mode once the line is complete.
	/// </summary>
	private void Update()
	{
		if ( _isEventDone )
		{
			return;
		}

		// Command rows clear _currentTxt, so Update stays idle while their tweens or coroutines
		// run.
		if ( _currentDramaIdx < 0 || ! _isCharaTexReady || _currentTxt.Length == 0 )
		{
			return;
		}

		_tapCounter -= Time.deltaTime;

		// The line is complete. Inside an Auto block the next row starts at once; otherwise user
		// auto mode may advance it. User auto mode never advances past the last row, which needs a
		// tap. A pending Wait command suppresses both.
		if ( _currentTxt.Length > 0 && _currentOffset >= _currentTxt.Length )
		{
			if ( _normalCommand != EventParser.Normal_CommandType.Wait )
			{
				if ( _spCommand == EventParser.SP_CommandType.Auto )
				{
					_currentDramaIdx++;
					if ( _currentDramaIdx >= _questData._eventList.Count )
					{
						EndEvent();
					}
					else
					{
						SetEvent();
					}
				}
				else
				{
                    // オートモードがオンの場合はダイアログを自動的に送る
                    if (!_nullBackLog.activeSelf && _auto && _currentDramaIdx < _questData._eventList.Count - 1)
                    {
                        _autoCountTime += Time.deltaTime;
                        if (_autoCountTime > AUTO_COUNT_TIME)
                        {
                            Next();
                        }
                    }

					_nextIcon.SetActive( true );
				}
			}
			return;
		}
		
		// dialog is the part already shown, and lineStrArray[0] is the rest of the current line,
		// because empty entries from line breaks are dropped.
		if ( _counter <= 0 )
		{
			string dialog = _currentTxt.Substring( 0, _currentOffset );
			if ( _currentOffset == 0 )
				dialog = string.Empty;
			string lineText = _currentTxt.Substring( _currentOffset );

			char[] sizerChar = { '\r', '\n' };
			string[] lineStrArray = lineText.Split( sizerChar, System.StringSplitOptions.RemoveEmptyEntries );

			// イベント用カラー指定文字列記法
			string add = string.Empty;
			// A colour tag is copied in one step so half a tag never reaches the label. "[-]" is 3
			// characters; any other tag is taken as up to 8 characters, as in "[FFCC00]". A line holding
			// only "[-]" also gets its line break here.
			if ( lineStrArray[0].Length > 0 && lineStrArray[0][0] == '[' )
			{
				// The length is checked before [1] is read, so a line made of a single "[" is
				// taken as it is.
				if ( lineStrArray[0].Length > 1 && lineStrArray[0][1] == '-' )
				{// ［-］で色コードを終了させる対応
					add = lineStrArray[0].Substring( 0, Math.Min( 3, lineStrArray[0].Length ) );
					if ( lineStrArray[0].Length == 3 )
					{
						add += Environment.NewLine;
					}
				}
				else
				{
					add = lineStrArray[0].Substring( 0, Math.Min( 8, lineStrArray[0].Length ) );
				}
				_counter = 0;
			}
			else 
			{
				// Plain text adds one character per step. The last character of a line also gets a
				// line break. For example, with "ab\ncd" and a "\n" line break: offset 1 leaves
				// "b" on the line, so "b\n" is added and the offset jumps to 3, past the break in
				// _currentTxt, and the next step starts at "c".
				int addNum = _msgAddNum;
				string lineFeed = string.Empty;

				if ( lineStrArray[0].Length <= addNum )
				{
					addNum = lineStrArray[0].Length;
					lineFeed = Environment.NewLine;
				}
				// The pause after this character depends on punctuation and on whether it ends the
				// line.
				add = lineStrArray[0].Substring( 0, addNum ) + lineFeed;

				// 次を進めるのに必要な時間を取得する
				_counter = GetWaitTime( add, lineStrArray[0], (lineFeed.Length > 0) );
			}
			// The offset grows by what was added, including the line break or the whole colour
			// tag, and so stays in step with _currentTxt.
			dialog += add;
			_currentOffset += add.Length;

			// Adjusts a half-typed furigana block before the text reaches the label.
			rubiTextUpdate(ref _currentTxt, ref _currentOffset, ref dialog);

			_dialogTxt.text = dialog;
			
		}
		// The reveal runs before this subtraction, so at most one step happens per frame. For
		// example, a 0.04 second wait at about 0.0167 seconds per frame reveals on the third
		// frame.
		_counter -= Time.deltaTime;
	}

	/// <summary>
	/// Handles furigana written as {base:ruby} while it is partly typed, and updates the caller's
	/// fields through ref. If dialog ends inside "{" with no ":" or "}" yet, ":}" is appended to
	/// the shown text only, for example "ab{xy" shows as "ab{xy:}". If it ends after the ":", the
	/// rest of _currentTxt up to and including "}" is copied at once and the offset advanced. For
	/// example, with text "{x:yz}w" and dialog "{x:", "yz}" is added and the offset moves by 3. A
	/// closing "}" is appended if the text itself never closes the block.
	/// </summary>
	internal static void rubiTextUpdate(ref string _currentTxt, ref int _currentOffset, ref string dialog)
	{
		Regex regexFurigana_Partial = new Regex(@"(.*?)\{([^:\}]*$)");
		if (regexFurigana_Partial.IsMatch(dialog))
		{
			//{ : } の間にルビテキスト挿入
			dialog = dialog + ":}";

		}
		else
		{
			Regex regexFurigana_Partial_Complement = new Regex(@"\{(.*?):([^\}]*?$)");
			if (regexFurigana_Partial_Complement.IsMatch(dialog))
			{
				StringBuilder addDialog = new StringBuilder();
				for (int i = _currentOffset; i < _currentTxt.Length; i++)
				{
					addDialog.Append(_currentTxt[i]);
					if (_currentTxt[i] == '}')
						break;
				}
				dialog = dialog + addDialog.ToString();
				_currentOffset += addDialog.Length;

				if (regexFurigana_Partial_Complement.IsMatch(dialog))
				{
					dialog = dialog + "}";
				}
			}
		}
	}

	/// <summary>
	/// Chooses the pause after a typed piece; rows in an Auto block always use the plain
	/// per-character delay. At rate 1: "。" waits 0.3s at line end and 0.2s otherwise, "、" waits
	/// 0.15s, and "？", "！", "…" or "―" waits 0.3s at line end. Mid-line those four wait 0.2s only
	/// when the next character is not one of them or "）"; otherwise they fall through to the plain
	/// delay. Every value is scaled by _speedRate, so Fast halves it and Fastest makes it zero.
	/// </summary>
	private float GetWaitTime( string addStr, string lineStr, bool nextLine )
	{
		if ( _spCommand != EventParser.SP_CommandType.Auto ) {
			if ( addStr.Contains( "。" ) ) {
				if ( nextLine ) {
					return 0.3f * _speedRate;
				}
				return 0.2f * _speedRate;
			}
			else if ( addStr.Contains( "、" ) ) {
				return 0.15f * _speedRate;
			}
			else if ( addStr.Contains( "？" ) || addStr.Contains( "！" ) || addStr.Contains( "…" ) || addStr.Contains( "―" ) )
			{	// 「というわけで」など次が文章が続く問題対応
				if ( nextLine ) {
					return 0.3f * _speedRate;
				}
				string nextStr = string.Empty;
				if ( lineStr.Length > addStr.Length ) {
					// addStr is the first character of lineStr, so this reads the character right
					// after it.
					nextStr = lineStr.Substring( addStr.Length, 1 );
				}
				if ( nextStr.Length > 0 ) {
					if ( ( ! nextStr.Contains( "？" ) &&
						   ! nextStr.Contains( "！" ) &&
						   ! nextStr.Contains( "…" ) &&
						   ! nextStr.Contains( "―" ) &&
						   ! nextStr.Contains( "）" ) ) )
					{
						return 0.2f * _speedRate;
					}
				}
			}

		}

		// Plain per-character delay, for example 0.04 × 1 at normal speed.
		return _curMsgWaitTime * _speedRate;
	}

	/// <summary>
	/// Tap handler. A first tap on a line still being typed shows it whole; a tap on a finished
	/// line advances. Taps are ignored while choices or an Auto block are active, while a character
	/// command is pending, and while a normal command other than QuakeStart is pending.
	/// </summary>
	private void Next()
	{
		if ( _isEventDone )
		{
			return;
		}

		// いろんな条件で進められないようにする
		if ( _currentDramaIdx < 0 || ! _isCharaTexReady )
		{
			return;
		}

		if ( _spCommand == EventParser.SP_CommandType.Select || _spCommand == EventParser.SP_CommandType.Auto ) 
		{
			return;
		}
		if ( _charaCommand != EventParser.Chara_CommandType.Max )
		{
			return;
		}
		if ( _normalCommand != EventParser.Normal_CommandType.Max && _normalCommand != EventParser.Normal_CommandType.QuakeStart )
		{
			return;
		}

		if ( _currentOffset < _currentTxt.Length ) 
		{	// 画面付近でタップされた場合、現在のセリフを最後まで表示させる
			// The raw text is shown whole, colour tags and furigana markup included, and
			// _tapCounter is set to -1 so the next tap advances at once.
			_dialogTxt.text = _currentTxt;
			_currentOffset = _currentTxt.Length;
			_tapCounter = -1;
			_nextIcon.SetActive( true );
		}
		else
		{	// 完成してたら次に進める
			// A finished line that is tapped within _tapWaitTime of starting swallows this tap.
			if ( _tapCounter > 0 )
			{
				_tapCounter = -1f;
				return;
			}

			_currentDramaIdx++;
			if ( _currentDramaIdx >= _questData._eventList.Count )
			{
				EndEvent();
			}
			else
			{
				SetEvent();
			}
			_nextIcon.SetActive( false );

			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		}
	}

	/// <summary>
	/// スキップされた時の処理
	/// </summary>
	private void Skip()
	{
		// Ends playback at once and marks the run as skipped; IsDone reports true afterwards.
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

		EndEvent();

		int eventID = -1;
		if ( DataManager.quest != null && DataManager.quest.lastPlayedQuest != null )
		{
			eventID = DataManager.quest.lastPlayedQuest.quest_id;
		}
		isSkipped = true;
	}

    /// <summary>
    /// AUTOボタン
    /// </summary>
    void OnAuto()
    {
        // Toggles user auto mode and swaps the button sprite between two named sprites.
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        if (_auto)
        {
            _auto = false;
            _spriteAuto.spriteName = "main_gui_button_base_10";
        }
        else
        {
            _auto = true;
            _spriteAuto.spriteName = "main_gui_logo_button_base_10_gray";
        }
        _spriteAuto.MakePixelPerfect();
    }

    private void OnSelectLog()
	{
		// The log cannot be opened during an Auto block.
		if ( _spCommand == EventParser.SP_CommandType.Auto )
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// Completes the current line first, so the log opens over a finished line.
		if ( _currentOffset < _currentTxt.Length ) 
		{	// 画面付近でタップされた場合、現在のセリフを最後まで表示させる
			_dialogTxt.text = _currentTxt;
			_currentOffset = _currentTxt.Length;
			_tapCounter = -1;
			_nextIcon.SetActive( true );
		}

		_nullBackLog.SetActive( true );
		_dragPanel.DisableSpring();
		_txtBkLog.text = _backLogTxt;

		char[] spliter = { '\r', '\n' };
		// The text is split without dropping empty entries, so each blank separator line in the
		// log counts too.
		string[] logLines = _backLogTxt.Split( spliter );
		int logCount = logLines.Length;
		
		// スクロールの当たり判定を改行文字と同じだけ広げる
		Vector3 scSize = _scrollCollider.size;
		// For example, 20 lines give a collider 840 high, centred at -420.
		scSize.y = 42 * logCount;	// 1行分の高さが42、行数より少なくても画面は埋まるように拡大
		_scrollCollider.size = scSize;
		Vector3 scCenter = _scrollCollider.center;
		scCenter.y = scSize.y * -0.5f;	// 左上真ん中を真ん中を起点にスクロールさせる
		_scrollCollider.center = scCenter;

		_dragPanel.ResetPosition();
		// With more than 14 lines the panel is moved down so the newest text shows. For example,
		// with a y scale of 30 and 20 lines it moves by 30 × 6 + 10 = 190.
		if ( logCount > 14 )
		{// ラベルの拡大をxyだけ取っているので、画面に収まりきらない行数の場合は拡大用のスケールを持つ
			Vector3 scale = _txtBkLog.cachedTransform.localScale;
			float scaleY = scale.y * (float)(logCount-14)+10f;
			_dragPanel.MoveRelative( new Vector3( 0f, scaleY, 0f ) );
		}
	}

	/// <summary>
	/// バックログ表示用画面を表示中に戻るボタンを押した場合の処理
	/// </summary>
	private void OnSelectBack()
	{
		// The back button only closes the log.
		HideBackLog();
	}

	/// <summary>
	/// バックログを表示させていた場合、小さくないして最初の位置まで戻しておく
	/// </summary>
	public void HideBackLog()
	{
		// Resets the scroll and hides the scrollbar so the next opening starts at the top.
		_dragPanel.DisableSpring();
		_dragPanel.verticalScrollBar.scrollValue = 0;
		_dragPanel.verticalScrollBar.alpha = 0;
		
		_nullBackLog.SetActive( false );
	}

	/// <summary>
	/// Marks the event done, fades out drama BGM if any played, clears all command states, stops
	/// the Wait coroutine and the screen shakes, and puts the base, background and dialog window
	/// back in place. Since the index is set to the row count, a later SetEvent only ends again.
	/// </summary>
	private void EndEvent()
	{
		_isEventDone = true;

		if ( _isPlayingDramaBGM )
		{
			SoundManager.GetBgmPlayer().FadeOut( 0.3f );
		}
		
		_currentDramaIdx = ( _questData != null ) ? _questData._eventList.Count : 0;
		_normalCommand = EventParser.Normal_CommandType.Max;
		_charaCommand = EventParser.Chara_CommandType.Max;
		_spCommand = EventParser.SP_CommandType.Max;

		if ( _coroutine != null )
		{
			StopCoroutine( _coroutine );
			_coroutine = null;
		}

		// 万が一震えて終了した場合は元に戻しておく
		_shakeBG = false;
		// Stopping by name only works for coroutines started by name, which is how these are
		// started.
		StopCoroutine( "ShakeCamera" );
		StopCoroutine( "ShakeBG" );
		StopCoroutine( "ShakeDialogWindow" );
		_bgTweener.enabled = false;

		Vector3 pos = _baseTrans.localPosition;
		pos.x = pos.y = 0;
		_baseTrans.localPosition = pos;
		pos = _bgTrans.localPosition;
		pos.x = pos.y = 0;
		pos.z = _defaultBgPosZ;
		_bgTrans.localPosition = pos;
		pos = _dialogTrans.localPosition;
		pos.x = pos.y = 0;
		_dialogTrans.localPosition = pos;
	}

	/// <summary>
	/// Dispatches the current row. Its nickname is checked first for a special command; if there is
	/// none, it is checked for a normal command, and if there is none of those, the dialog text is
	/// checked for a character command. Any command means the row is not spoken text. Commands that
	/// finish at once advance and call SetEvent again, so a run of such rows nests one call per
	/// row.
	/// </summary>
	private void SetEvent()
	{
		if ( _isEventDone || ! _isCharaTexReady || _currentQuestIdx < 0 )
		{
			return;
		}
		if ( _currentDramaIdx >= _questData._eventList.Count )
		{
			EndEvent();
			return;
		}

		// User auto mode counts its wait from the start of every row.
		_autoCountTime = 0f;
		

		EventParser.EventItem eventItem = _questData._eventList[_currentDramaIdx];
		string charaName = eventItem._charaNickName;
		bool skipChange = false;

		// このコマンドを得る過程でコマンドを限定している
		// 命令コマンドの解析
		EventParser.SP_CommandType spCommand = _eventParser.IsSpCommand( charaName );
		EventParser.Normal_CommandType normalCommand = _normalCommand;
		EventParser.Chara_CommandType charaCommand = _charaCommand;
		// Max means no special command. Null is not run here and is handled below as a narration
		// line without a name.
		if ( spCommand != EventParser.SP_CommandType.Max && spCommand != EventParser.SP_CommandType.Null )
		{
			ExecSpCommand( eventItem, spCommand );
			skipChange = true;
		}
		else
		{
			// ステートの切り替え
			normalCommand = _eventParser.IsNormalCommand( charaName );
		}
		if ( normalCommand != EventParser.Normal_CommandType.Max )
		{
			ExecNormalCommand( eventItem, normalCommand );
			skipChange = true;
		}
		else
		{
			charaCommand = _eventParser.IsCharaCommand( eventItem._dialog );
		}
		if ( charaCommand != EventParser.Chara_CommandType.Max )
		{
			ExecCharaCommand( eventItem, charaCommand );
			skipChange = true;
		}
		
		// Spoken line path: name label, character slots, window effect, text to type and back log.
		if ( !skipChange )
		{
			bool backLogQuote = true;
			// An empty nickname leaves the name label as it is and adds no name line to the log.
			if ( charaName.Length > 0 )
			{
				// A blank line separates log entries.
				if ( ! _isSelectLoop && _backLogTxt.Length > 0 )
				{
					_backLogTxt += "\n\n";
				}
				// A "null" nickname or a Null command makes narration: no name label and no quote
				// marks in the log.
				if ( charaName == "null" || spCommand == EventParser.SP_CommandType.Null )
				{
					_nullNameLabel.SetActive( false );
					backLogQuote = false;
				}
				else
				{
					_nullNameLabel.SetActive( true );
					// The player marker used as a nickname becomes the player's name.
					if ( charaName == "※※※※※※" )
				{
						charaName = _playerName;
					}
					_charaName.text = charaName;
					if ( !_isSelectLoop )
					{
						_backLogTxt += charaName + "\n";
					}
				}
			}
			
			// 名前がヌルか、同じキャラ以外の場合のみアニメーションを停止させる
			int eventCharaID = eventItem._charaID;
			EventParser.CharaPosType charaPos = eventItem._charaPosType;
			// Only a stopped animation, or a different character arriving in the slot, resets the
			// node, so the same speaker keeps a running animation.
			if ( ! _charaAnim[ (int)charaPos ].isPlaying || _eventChara[ (int)charaPos ] != eventCharaID )
			{
				_charaAnim[ (int)charaPos ].Stop();
				InitCharaTSR( (int)charaPos );
			}


			// For each of the three slots: the speaker's slot gets the texture at z 1, and any
			// other slot that still holds the same ID is emptied because the character moved.
			// Other occupied slots are greyed at z 2 behind the speaker. With a "null" nickname
			// the speaker's slot is only greyed.
			for( int i=0; i<3; i++ ) 
			{
				Vector3 pos = _charaSprite[ i ].transform.localPosition;

				if ( i == (int)charaPos && charaName != "null" )	// 今表示する
				{
					if ( _eventChara[i] != eventCharaID )
					{
						// If the same character is already visible, the texture is swapped
						// instantly; otherwise it fades in from clear over 0.2s.
						bool isSameCharacter = _eventParser.IsSameCharacter( _eventChara[i], eventCharaID );
						bool ready = SetCharaTexture( i, eventCharaID );
						if ( ready )
						{
							if ( _charaSprite[i].activeSelf && isSameCharacter )
							{	// すでに表示されている場合は素で切り替える
								_charaTex[i].enabled = true;
								_charaTex[i].color = Color.white;
							}
							else
							{	// 前キャラが居る場合はTweenで消して切り替える
								TweenCharaColor( charaPos, _colorClear, Color.white, 0.2f );
							}
						}
					}
					else
					{//「ようこそ」などの連続会話対応、同キャラ同ポジでカラー戻しだけする
						_charaTex[i].color = Color.white;
					}
					pos.z = 1;
				}
				else if ( i != (int)charaPos && _eventChara[i] == eventCharaID )	// 今表示していない
				{
					_charaSprite[i].SetActive( false );
					_eventChara[i] = -1;
					if ( _debugTxt[i] != null )
						_debugTxt[i].text = string.Empty;
				}
				else
				{
					if ( _eventChara[i] >= 0 )
					{	// トークしているキャラの後ろにいるキャラのポリゴンオーダー
						_charaTex[i].color = Color.gray;
						pos.z = 2;
					}
				}
				_charaSprite[i].transform.localPosition = pos;
			}
			

			// Resets font scale and typing speed for this row from its window type.
			SetWindowEffect(
				(EventParser.Window_CmmandType)eventItem._windowType,
				_currentDramaIdx
				);
			

			// 〓は文章終了時に改行を入れてくれるが、
			// ここでセリフを表示し終わる直前に改行を入れている。
			// 表示始めに入れると文章に空白行を残してしまうのが理由
			string dialog = eventItem._dialog;
			// The player marker inside the text is replaced before typing and logging.
			dialog = dialog.Replace( "※※※※※※", _playerName );
			_currentTxt = dialog;
			_currentOffset = 0;
			// _tapCounter starts the guard window that stops a tap from skipping a line the moment
			// it appears.
			_counter = -1f;	// マイナスの場合はすぐに次のセリフの文字を表示しはじめる
			_dialogTxt.text = string.Empty;
			_tapCounter = _tapWaitTime;

			// バックログへ送る場合は編集して送る
			if ( ! _isSelectLoop )
			{
				backLogQuote = CheckBackLogQuote( dialog );
				if ( backLogQuote )
				{
					_backLogTxt += "　「";
				}
				else
				{
					_backLogTxt += "　";
				}
				char[] spliter = { '\r', '\n' };
				string[] lines = dialog.Split( spliter, System.StringSplitOptions.RemoveEmptyEntries );
				for( int i=0; i<lines.Length; i++ )
				{
					if ( i > 0 )
					{
						if ( backLogQuote )
						{
							_backLogTxt += "\n　　";
						}
						else
						{
							_backLogTxt += "\n　";
						}
					}
					_backLogTxt += lines[i];
				}
				if ( backLogQuote )
				{
					_backLogTxt += "」";
				}
			}
		}

		// At Fastest speed every line appears whole at once and the next tap advances.
		if ( _speedType == SpeedType.Fastest )
		{
			_dialogTxt.text = _currentTxt;
			_currentOffset = _currentTxt.Length;
			_tapCounter = -1;
			_nextIcon.SetActive( true );
		}
	}

	/// <summary>
	/// バックログ振り返り表示の際、カギカッコをつけるかどうか一文判定
	/// </summary>
	/// <param name="dialog"></param>
	/// <returns></returns>
	private bool CheckBackLogQuote( string dialog )
	{
		// 文頭がカギカッコ、文中にカギカッコなしの場合はカギカッコ無しで送る                
		if ( dialog.IndexOf( "『" ) == 0 )
		{				
			// Quotes are left off only when the text starts with 『 and the first 』 is its last
			// character. For example "『x』" gives false and "『x』y" gives true.
			int pos = dialog.IndexOf("』");
			if ( pos + 1 == dialog.Length )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// キャラテクスチャを既存から切り替える
	/// </summary>
	private bool SetCharaTexture( int index, int charaID )
	{
		// Records the ID even when the texture is missing; in that case the widget is disabled and
		// false is returned.
		string texName = string.Format( "cha_2d_whole_{0:D5}", charaID );
		_charaTex[index].mainTexture = GetCharaTexture( texName );
		_eventChara[index] = charaID;
		if ( _charaTex[index].mainTexture == null )
		{
			DebugUtils.Assert(false, "CharaTexture is NULL!! name = " + texName);
			_charaTex[index].enabled = false;
			return false;
		}
		_charaTex[index].MarkAsChangedLite();
		return true;
	}

	/// <summary>
	/// アイテム画像をセットする
	/// </summary>
	private bool SetItemTexture( string itemTexInfo, Vector3 pos )
	{
		// 区切りでアイテム画像のサイズも指定できるようにした
		// ex. 006214:0300:0200
		string[] itemInfos = itemTexInfo.Split(':');
		// Format is name or name:width:height. Exactly three parts are needed to change the
		// default 256×256, for example "abc:128:64" gives 128×64 while "abc:128" stays 256×256. A
		// part that fails to parse becomes 0, which fails the size check below.
		string texName = itemInfos[0];
		int w = 256;
		int h = 256;
		if ( itemInfos.Length == 3)
		{
			int.TryParse( itemInfos[1], out w );
			int.TryParse( itemInfos[2], out h );
		}

		_itemTex.cachedGameObject.SetActive( true );
		_itemTex.enabled = false;
		_itemTex.mainTexture = GetCharaTexture( texName );
		// The texture must already be in _loadedTex. Otherwise the item stays disabled and the
		// caller treats the row as instant.
		if ( _itemTex.mainTexture != null && w > 0 && h > 0 )
		{
			_itemTex.cachedTransform.localPosition = pos;
			_itemTex.cachedTransform.localScale = new Vector3( w, h, 1 );
			// Fades in over 0.3s; ItemEventReceiver advances the row afterwards.
			TweenItemColor( _colorClear, Color.white, 0.3f );
			return true;
		}
		_itemTex.enabled = false;
		return false;
		
	}

	/// <summary>
	/// Runs a special command from the nickname column. Select waits for a button; the other
	/// handled cases move the index and call SetEvent themselves.
	/// </summary>
	private void ExecSpCommand( EventParser.EventItem eventItem, EventParser.SP_CommandType command )
	{
		if ( command == EventParser.SP_CommandType.Select ) 
		{	// 選択肢ボタンのセット
			// Sets the Select state, which blocks Next until Select() is called by a button.
			SetSelectCommand( eventItem );
		}
		else if ( command == EventParser.SP_CommandType.SelectLoop )
		{

			// Jumps back to the last Select row and shows its choices again, with back log appends
			// suppressed.
			_currentDramaIdx = _selectCommandIdx;
			EventParser.EventItem choiceItem = _questData._eventList[ _currentDramaIdx ];
			_isSelectLoop = true;
			SetSelectCommand( choiceItem );
		}
		else if ( command == EventParser.SP_CommandType.Null )
		{
			_nullNameLabel.SetActive( false );
		}
		else if ( command == EventParser.SP_CommandType.Auto )
		{// 終了命令をちゃんと書いてない場合は自動で切り替えるという命令
			// "start" begins an Auto block: lines advance as soon as they are typed, taps and the
			// log are blocked, and GetWaitTime drops punctuation pauses. Any other value ends the
			// block. Both continue with the next row.
			if ( eventItem._dialog == "start" )
			{
				_spCommand = EventParser.SP_CommandType.Auto;
				_btnLog.SetActive( false );
				_currentDramaIdx++;
				SetEvent();
			}
			else
			{
				_spCommand = EventParser.SP_CommandType.Max;
				_curMsgWaitTime = _msgWaitTime;
				_btnLog.SetActive( true );
				_currentDramaIdx++;
				SetEvent();
			}
		}
		else if ( command == EventParser.SP_CommandType.If )
		{
			// Lists character IDs separated by colons; a part that fails to parse becomes 0.
			string[] costStr = eventItem._dialog.Split( ':' );
			
			int[] costItemIDs = null;
			if ( costStr != null && costStr.Length > 0 )
			{
				costItemIDs = new int[ costStr.Length ];
				for( int i=0; i<costStr.Length; i++ )
				{
					if ( !int.TryParse( costStr[i], out costItemIDs[i] ) )
					{
					}
				}
			}

			// With any listed ID in the party (see SetPartyCharacter), the rows that follow play
			// normally.
			if ( costStr != null && HasCharaIdInParty( costItemIDs ) )
			{
				// 指定キャラがパーティに一人でも居る場合はそのまま続けて再生する
			}
			else
			{// 指定キャラが居ない場合は、EndIfまでのドラマを再生しない
				// Otherwise rows are skipped up to the first EndIf met, and the increment below
				// then passes that EndIf as well.
				while( command != EventParser.SP_CommandType.EndIf )
				{
					_currentDramaIdx++;
					if ( _currentDramaIdx >= _questData._eventList.Count )
					{	// とりあえず安全対策として
						EndEvent();
						return;
					}
					eventItem = _questData._eventList[ _currentDramaIdx ];
					command = _eventParser.IsSpCommand( eventItem._charaNickName );
				}
			}

			// Continues after the If row, or after the EndIf row when the block was skipped.
			_currentDramaIdx++;
			SetEvent();
		}
		else if ( command == EventParser.SP_CommandType.EndIf )
		{
			// A reached EndIf is just passed.
			_currentDramaIdx++;
			SetEvent();
		}
		else if ( _spCommand == EventParser.SP_CommandType.SelectA && command == EventParser.SP_CommandType.SelectB )
		{	// SelectAで終わってる時にSelectBがフィードバックされた場合、SelectEndまでループして飛ばす
			// The rows of the first choice have ended at the SelectB marker, so the second
			// choice's rows up to SelectEnd are skipped. Expected layout: Select, SelectA rows,
			// SelectB rows, SelectEnd.
			_spCommand = EventParser.SP_CommandType.Max;
			_isSelectLoop = false;
			while( command != EventParser.SP_CommandType.SelectEnd )
			{
				_currentDramaIdx++;
				if ( _currentDramaIdx >= _questData._eventList.Count )
				{	// とりあえず安全対策として
					EndEvent();
					return;
				}
				eventItem = _questData._eventList[ _currentDramaIdx ];
				command = _eventParser.IsSpCommand( eventItem._charaNickName );
			}

			_currentDramaIdx++;
			SetEvent();
		}
		else if ( _spCommand == EventParser.SP_CommandType.SelectB && command == EventParser.SP_CommandType.SelectEnd )
		{	// SelectBで終わってる時にSelectEndがフィードバックされた場合、次のセリフを再生
			// The rows of the second choice end at SelectEnd, so normal play resumes.
			_spCommand = EventParser.SP_CommandType.Max;
			_isSelectLoop = false;

			_currentDramaIdx++;
			SetEvent();
		}
	}

	/// <summary>
	/// Shows the choice buttons from the row's lines, one per label; extra lines are ignored. Width
	/// is based on the longest line, at least 10 characters: length × (label x scale × 0.7) + 70.
	/// For example, 12 characters with a scale of 40 give 12 × 28 + 70 = 406. With battle info the
	/// parameter labels can make the buttons wider, and the widest of the three values is used for
	/// every button.
	/// </summary>
	private void SetSelectCommand( EventParser.EventItem item )
	{
		Vector3 scale;
		_nullSelectButton.SetActive( true );

		char[] spliter = { '\r', '\n' };
		string[] lines = item._dialog.Split( spliter, System.StringSplitOptions.RemoveEmptyEntries );

		int strMaxLength = 10;
		for( int i=0; i<lines.Length; i++ ) 
		{
			if ( i >= _buttonLabel.Length ) break;
			string dialog = lines[i];
			dialog = dialog.Replace( "※※※※※※", _playerName );

			_buttonLabel[i].text = dialog;
			if ( lines[i].Length > strMaxLength )
			{
				strMaxLength = lines[i].Length;
			}
		}
		float labelY = 0f;
		float btnH = 122;
		// Entries 1 and 2 stay 0 without battle info, so only the text width counts.
		float[] botomY = new float[ 3 ];	// 0がデフォルト値
		botomY[0] = (float)strMaxLength * (_buttonLabel[0].cachedTransform.localScale.x*0.7f) + 70;
		
		// 共通処理 デイリーチャレンジ
		if ( _btlDramaSelInfo != null )
		{
			botomY[1] = SetBattleParamUpTxt( 0, _btlDramaSelInfo.target, _btlDramaSelInfo.select1 );
			botomY[2] = SetBattleParamUpTxt( 1, _btlDramaSelInfo.target, _btlDramaSelInfo.select2 );
			// Battle choices are taller and the label is raised to make room for the detail line.
			btnH = 130;
			labelY = 15f;
		}
		else
		{
			_paramUpDetail[0].cachedGameObject.SetActive( false );
			_paramUpDetail[1].cachedGameObject.SetActive( false );
		}

		for( int i=0; i<_selectBtn.Length; i++ ) 
		{
			scale = _selectBtn[i].localScale;
			scale.x = Mathf.Max( botomY );
			scale.y = btnH;
			_selectBtn[i].localScale = scale;
			_btnCollider[i].size = scale;
			Vector3 pos = _buttonLabel[i].cachedTransform.localPosition;
			pos.y = labelY;
			_buttonLabel[i].cachedTransform.localPosition = pos;
		}

		// Remembered for SelectLoop, and the Select state blocks Next and Update's auto paths.
		_selectCommandIdx = _currentDramaIdx;
		_spCommand = EventParser.SP_CommandType.Select;
	}

	/// <summary>
	/// デイリーチャレンジBoss選択肢用
	/// </summary>
	private float SetBattleParamUpTxt( int idx, BattleDramaTarget target, BattleDramaUpPara upParam )
	{
		// Builds "【target params】" for one choice. Target kind 1 means everyone, kind 2 a job
		// index into _jobTxt (ignored when out of range), and kind 3 a character whose name comes
		// from the chara data.
		_paramUpDetail[idx].cachedGameObject.SetActive( true );
		float botomY = 0;

		string msgTarget = string.Empty;
		if ( target.kind == 1 )
		{	// 全体
			msgTarget = "全体の";
		}
		else if ( target.kind == 2 )
		{	// 職業
			if ( target.val >= 0 && target.val < _jobTxt.Length )
			{
				msgTarget = _jobTxt[ target.val ] + "の";
			}
		}
		else if ( target.kind == 3 )
		{	// キャラID
			charaParameter param = DataManager.chara.get( target.val );
			if ( param != null )
			{
				msgTarget = param.name + "の";
			}
		}



		// 表示物いろいろあるので文字列で連結
		string msgParams = string.Empty;
		// def is listed when it is non-zero; atk, speed and skill only when positive. The words
		// are joined with "・", a trailing separator is removed, and the rise wording is appended
		// once.
		if ( upParam.atk > 0 )
		{
			msgParams += "通常攻撃力・";
		}
		if ( Mathf.Abs( upParam.def ) > 0 )
		{
			msgParams += "防御力・";
		}
		if ( upParam.speed > 0 )
		{
			msgParams += "移動速度・";
		}
		if ( upParam.skill > 0 )
		{
			msgParams += "必殺技威力";
		}
		if ( msgParams.Length > 0 )
		{
			if ( msgParams.EndsWith( "・" ) )
			{
				msgParams = msgParams.Substring( 0, msgParams.LastIndexOf( "・" ) );
			}	
			msgParams += "上昇！";
		}

		if ( upParam.hp > 0 )
		{
			msgParams += "ＨＰ回復！";
		}
		if ( upParam.mana > 0 )
		{
			// A mana-only reward for everyone drops the target prefix.
			if ( msgParams.Length == 0 && target.kind == 1 )
			{
				msgTarget = string.Empty;
			}
			msgParams += "マナ獲得！";
		}
		if ( upParam.super_skill > 0 )
		{
			msgParams += "超必殺技ゲージ上昇！";
		}
		
		_paramUpDetail[idx].text = "【" + msgTarget + msgParams + "】";
		
		Vector3 scale = _paramUpDetail[idx].cachedTransform.localScale;
		Vector2 area = _paramUpDetail[idx].font.CalculatePrintedSize( _paramUpDetail[idx].text, false, UIFont.SymbolStyle.None );
		// Width used for the button: the printed text width × the label's y scale + 77.
		botomY = scale.y * area.x + 77;
		return botomY;
	}


	/// <summary>
	/// Runs a character command from the dialog column on the row's slot. An empty slot skips the
	/// row, unless the command itself brings a character in (In, Hide, Show, InFrom_L, InFrom_R,
	/// JumpIn). When skipChange ends true the row advances now; otherwise the dialog is cleared and
	/// a tween receiver clears _charaCommand and advances.
	/// </summary>
	private void ExecCharaCommand( EventParser.EventItem eventItem, EventParser.Chara_CommandType command )
	{
		EventParser.CharaPosType posType = eventItem._charaPosType;
		int pos = (int)posType;
		_charaCommand = command;

		
		bool skipChange = false;
		if ( _charaTex[ pos ].mainTexture == null && command != EventParser.Chara_CommandType.In &&
			command != EventParser.Chara_CommandType.Hide &&
			command != EventParser.Chara_CommandType.Show &&
			command != EventParser.Chara_CommandType.InFrom_L &&
			command != EventParser.Chara_CommandType.InFrom_R &&
			command != EventParser.Chara_CommandType.JumpIn )
		{
			_charaCommand = EventParser.Chara_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
			return;
		}

		switch( command )
		{
		case EventParser.Chara_CommandType.In:
			// Brings the character to the front of the three slots and fades it in over 0.2s. If
			// its texture is not loaded the row is skipped.
			int inCharaID = eventItem._charaID;
			// キャラの表示
			_charaSprite[ pos ].SetActive( true );
			
			// リセットされていなかったアニメーションがあれば停止してリセットを戻す
			_charaAnim[ pos ].Stop();
			InitCharaTSR( pos );

			// 同時に描画されるキャラクターの描画順を調整する
			for( int i=0; i<3; i++ ) 
			{
				Vector3 p = _charaSprite[ i ].transform.localPosition;
				if ( i == pos )
				{
					p.z = 1;
				}
				else
				{
					p.z = 2;
				}
				_charaSprite[ i ].transform.localPosition = p;
			}

			// 直前に表示したキャラと同じか、キャラが表示されていなければキャラをセットする
			bool ready = false;
			if ( _eventChara[pos] != inCharaID )
			{
				ready = SetCharaTexture( pos, inCharaID );
			}
			else
			{
				ready = ( _charaTex[pos].mainTexture != null );
			}
				
			if ( ready )
			{
				TweenCharaColor( posType, _colorClear, Color.white, 0.2f );
			}
			else
			{
				skipChange = true;
			}

			break;

		case EventParser.Chara_CommandType.Out:
			// A character other than the one shown is loaded first and then faded out over 0.4s.
			// If it is the same character and already disabled, the slot is just emptied with no
			// tween.
			int outCharaID = eventItem._charaID;
			if ( _eventChara[pos] != outCharaID )
			{
				SetCharaTexture( pos, eventItem._charaID );
			}
			else if ( ! _charaTex[pos].enabled )
			{
				_charaSprite[ pos ].SetActive( false );
				_eventChara[pos] = -1;
				if ( _debugTxt[pos] != null )
					_debugTxt[pos].text = string.Empty;
				skipChange = true;
				break;
			}
			TweenCharaColor( posType, _colorClear, 0.4f );
			break;

		case EventParser.Chara_CommandType.Damage:
			// Tints red over 0.05s; CharaEventReceiver then tweens back to white over 0.1s before
			// the row advances.
			TweenCharaColor( posType, Color.white, _effectColorRed, 0.05f );
			_shakeCharaAmount = _shakeCharaM;
			StartCoroutine( "ShakeCharacter", posType );
			break;

		case EventParser.Chara_CommandType.DeadEnemy:
			// Set red at once, then faded to clear (0.4s here, 0.1s for DeadZako); at alpha 0
			// CharaEventReceiver empties the slot.
			_charaTex[ pos ].color = _effectColorRed;
			TweenCharaColor( posType, _colorClear, 0.4f );
			break;

		case EventParser.Chara_CommandType.DeadZako:
			_charaTex[ pos ].color = _effectColorRed;
			TweenCharaColor( posType, _colorClear, 0.1f );
			break;

		case EventParser.Chara_CommandType.DeadFriend:
			// A white plate fades in behind the characters while the character fades out over the
			// same 1.5s. When the character reaches alpha 0, CharaEventReceiver starts
			// FadeOut(0.2, 0.5).
			float dur = 1.5f;
			FadeIn( Color.white, dur, -1 );// 赤色はNG!!
			TweenCharaColor( posType, _colorClear, dur );
			break;

		case EventParser.Chara_CommandType.Shake_Random:
			// A second part "end" stops a running continuous shake. Otherwise "start" anywhere
			// makes the shake continuous, and "S" or "L" picks the amplitude. For example
			// "x:start:L" runs KeepShakeCharacter at 30 with 0.08s steps. Without "start" there is
			// one short shake. The row always advances at once.
			string[] dialogParam = eventItem._dialog.Split(':');
			if ( dialogParam.Length > 1 )
			{
				if ( dialogParam[1] == "end" )
				{
					_curCharaCmd[pos] = EventParser.Chara_CommandType.Max;
				}
				else
				{
					bool startRuntimeShake = false;
					_shakeCharaAmount = _shakeCharaM;
					for( int i=0; i<dialogParam.Length; i++ )
					{
						if ( dialogParam[i] == "start" )
						{
							startRuntimeShake = true;
						}
						else if ( dialogParam[i] == "S" )
						{
							_shakeCharaAmount = _shakeCharaS;
						}
						else if ( dialogParam[i] == "L" )
						{
							_shakeCharaAmount = _shakeCharaL;
						}
					}

					if ( startRuntimeShake )
					{
						_curCharaCmd[pos] = EventParser.Chara_CommandType.Shake_Random;
						StartCoroutine( "KeepShakeCharacter", posType );
					}
					else
					{
						StartCoroutine( "ShakeCharacter", posType );
					}
				}
			}
			else
			{
				_shakeCharaAmount = _shakeCharaM;
				StartCoroutine( "ShakeCharacter", posType );
			}
			skipChange = true;
			break;

		case EventParser.Chara_CommandType.Hide:
			int hideID = eventItem._charaID;
			// Loads the texture if needed but keeps it disabled, so a later Show or In can reveal
			// it.
			if ( _eventChara[pos] != hideID )
			{
				SetCharaTexture( pos, eventItem._charaID );
			}
			_charaTex[ pos ].enabled = false;
			skipChange = true;
			break;

		case EventParser.Chara_CommandType.Show:
			int showID = eventItem._charaID;
			// Shows the character at full colour at once.
			ShowCharacter( showID, pos );
			skipChange = true;
			break;

		case EventParser.Chara_CommandType.Shake_V:
		case EventParser.Chara_CommandType.Shake_H:
		case EventParser.Chara_CommandType.SlowSlide_L:
		case EventParser.Chara_CommandType.SlowSlide_R:
		case EventParser.Chara_CommandType.FastSlide_L:
		case EventParser.Chara_CommandType.FastSlide_R:
		case EventParser.Chara_CommandType.Fall:
		case EventParser.Chara_CommandType.Near:
		case EventParser.Chara_CommandType.JumpIn:
			// JumpIn also shows the character before its clip plays.
			if ( command == EventParser.Chara_CommandType.JumpIn )
			{
				int jumpCharaID = eventItem._charaID;
				ShowCharacter( jumpCharaID, pos );
			}

			// An optional second part is the clip's duration in seconds; -1 keeps the clip's own
			// speed.
			float animSpeed = -1f;
			string[] animParam = eventItem._dialog.Split(':');
			if ( animParam.Length > 1 )
			{
				float.TryParse( animParam[1], out animSpeed );
			}
			PlayCharaAnim( pos, _charaAnimName[(int)command], animSpeed );
			skipChange = true;
			break;

		case EventParser.Chara_CommandType.SlideTo_L:
		case EventParser.Chara_CommandType.SlideTo_C:
		case EventParser.Chara_CommandType.SlideTo_R:
			// The target slot is the command's offset from SlideTo_L, so the SlideTo values must
			// be consecutive and in slot order L, C, R.
			EventParser.CharaPosType toPos = (EventParser.CharaPosType)( (int)command-(int)EventParser.Chara_CommandType.SlideTo_L );
			if ( posType == toPos )
			{	// 自分ポジに自分のコマンドを使っても演出への影響がないので、次のコマンドに飛ばす
				skipChange = true;
			}
			else
			{
				// Tweens by the gap between the two slots, for example from x -300 to x 0 moves by
				// 300 over 0.3s. TweenPosReceiver then moves the character into the target slot.
				float startX = _charaSprite[pos].transform.localPosition.x;
				float targetX = _charaSprite[(int)toPos].transform.localPosition.x;
				TweenCharaPosition( posType, targetX-startX, 0.3f );
			}
			break;

		case EventParser.Chara_CommandType.OutTo_L:
		case EventParser.Chara_CommandType.OutTo_R:
			
			// Leaves to x ±900 relative to the slot, for example a slot at x 300 going right moves
			// by 600. TweenPosReceiver empties the slot at the end.
			float secondPos = 900f;
			if ( command == EventParser.Chara_CommandType.OutTo_L )
			{
				secondPos *= -1f;
			}
			float basePosX = _charaSprite[pos].transform.localPosition.x;
			secondPos -= basePosX;

			TweenCharaPosition( posType, secondPos, 0.4f );
			break;

		case EventParser.Chara_CommandType.InFrom_L:
		case EventParser.Chara_CommandType.InFrom_R:
			int iCharaID = eventItem._charaID;
			ShowCharacter( iCharaID, pos );

			// Starts off screen at ±900 relative to the slot and tweens to the rest position over
			// 0.4s; the character stays shown.
			float firstPos = 900f;
			if ( command == EventParser.Chara_CommandType.InFrom_L )
			{
				firstPos *= -1f;
			}
			float basePosX2 = _charaSprite[pos].transform.localPosition.x;
			firstPos -= basePosX2;

			TweenCharaPosition( posType, firstPos, 0f, 0.4f );
			break;

		case EventParser.Chara_CommandType.Tilt:
			// With no parameter the in clip plays and the out clip is queued after it. ":out"
			// plays only the out clip, and any other parameter plays only the in clip.
			string animName = _charaAnimName[(int)command];

			string[] animParam2 = eventItem._dialog.Split(':');
			if ( animParam2.Length > 1 && animParam2[1] == "out" )
			{
				animName = animName + "_out_00";
			}
			else
			{
				animName = animName + "_in_00";
			}
			PlayCharaAnim( pos, animName, 1f );
			if ( animParam2.Length == 1 )
			{
				string seqAnimName = _charaAnimName[(int)command] + "_out_00";
				_charaAnim[ pos ].CrossFadeQueued( seqAnimName );
			}
			skipChange = true;
			break;
		case EventParser.Chara_CommandType.Hover:
			// ":start" plays the hover clip; any other value stops the animation and resets the
			// node.
			string[] hoverParam = eventItem._dialog.Split(':');
			if ( hoverParam.Length > 1 && hoverParam[1] == "start" )
			{
				PlayCharaAnim( pos, _charaAnimName[(int)command], 1f );
			}
			else
			{
				_charaAnim[ pos ].Stop();
				_nullCharacter[ pos ].transform.localPosition = Vector3.zero;
			}
			skipChange = true;
			break;

		default:
			// Unhandled commands just pass the row.
			skipChange = true;
			break;
		}
		
		if ( skipChange ) 
		{	// 演出コマンドを通過した場合は次のドラマを再生
			_charaCommand = EventParser.Chara_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
		else 
		{	// ここにくるのはTween再生の場合が多い
			ClearDialog();
		}
	}

	/// <summary>
	/// Runs a normal command from the nickname column. skipChange starts true, so a command
	/// advances at once unless its case sets it to false. Otherwise the dialog is cleared, except
	/// for a Wait row marked DontClearDialog, and a receiver or coroutine advances later.
	/// </summary>
	private void ExecNormalCommand( EventParser.EventItem eventItem, EventParser.Normal_CommandType command )
	{
		EventParser.CharaPosType posType = eventItem._charaPosType;
		int pos = (int)posType;
		_normalCommand = command;
		bool skipChange = true;	// デフォルトをtrueにしておくことで、falseが漏れに安くなる（コマンドが次行に進むことがコマンドが終わるのに比べて稀）

		switch( command )
		{
		case EventParser.Normal_CommandType.BGM:
			// An empty value or "stop" fades the music out; any other value plays that clip.
			// Either way EndEvent will fade BGM.
			string bgm = eventItem._dialog;
			if ( bgm.Length == 0 || bgm == "stop" )
			{
				SoundManager.GetBgmPlayer().FadeOut( 0.5f );
			}
			else
			{
				SoundManager.GetBgmPlayer().Play( bgm );
			}
			_isPlayingDramaBGM = true;
			break;

		case EventParser.Normal_CommandType.SE:
			string se = eventItem._dialog;
			if ( se.Length > 0 )
			{
				SoundManager.GetSePlayer().PlaySE( se );
			}
			break;

		case EventParser.Normal_CommandType.BG:
			int bgID = 0;
			bool parseSucceed = int.TryParse(eventItem._dialog, out bgID);
			// Waits for the background when it is not cached; LoadBGTexture then sets its depth
			// and advances. An ID that fails to parse hides the background and continues.
			if (parseSucceed)
            {
				SetBgTexture( bgID );
				if ( _isBGTexReady )
				{
					Vector3 pos2 = _bgTrans.localPosition;
					pos2.z = _defaultBgPosZ;
					_bgTrans.localPosition = pos2;
				}
				skipChange = _isBGTexReady;
			}
			else
			{
				_bgTex.enabled = false;
			}
			break;
		case EventParser.Normal_CommandType.BG_Front:
			int bgFrontID = 0;
			bool succeed = int.TryParse(eventItem._dialog, out bgFrontID);
			if ( succeed )
			{
				SetBgTexture( bgFrontID );
				if ( _isBGTexReady )
				{
					Vector3 pos2 = _bgTrans.localPosition;
					pos2.z = -6;
					_bgTrans.localPosition = pos2;
				}
				skipChange = _isBGTexReady;
			}
			else
			{
				_bgTex.enabled = false;
			}
			break;
		case EventParser.Normal_CommandType.BG_Hide:
			// Only the exact value "false" shows the background again; anything else hides it.
			if ( eventItem._dialog == "false" )
			{
				HideBG( false );
			}
			else
			{
				HideBG( true );
			}
			break;

		case EventParser.Normal_CommandType.FadeIn:
			string fadeColor = eventItem._dialog;
			Color fadeColorV;
			if ( fadeColor == "white" )
			{
				fadeColorV = Color.white;
			}
			else if ( fadeColor == "black" )
			{
				fadeColorV = Color.black;
			}
			else if ( fadeColor == "red" )
			{
				fadeColorV = _effectColorRed;
			}
			else
			{
				fadeColorV = Color.white;
				// Format "Color[r:g:b:x]" with 0–255 values: the brackets are stripped and at
				// least four parts are needed, the fourth being ignored. For example
				// "Color[255:128:0:0]" gives (1, 0.502, 0). Any other unknown value stays white.
				if ( fadeColor.StartsWith( "Color[" ) )
				{
					string colorDef = fadeColor.Substring( 6, fadeColor.Length-7 );
					string[] fadeRGB = colorDef.Split( ':' );
					if ( fadeRGB != null && fadeRGB.Length > 3)
					{
						int fR = 0; int fG = 0; int fB = 0;
						int.TryParse( fadeRGB[0], out fR );
						int.TryParse( fadeRGB[1], out fG );
						int.TryParse( fadeRGB[2], out fB );
						fadeColorV = new Color( (float)fR/255, (float)fG/255, (float)fB/255, 1 );
					}
				}
			}
			
			int depth = 0;
			// A negative window type or None puts the fade plate behind the characters (z = -7).
			if ( eventItem._windowType < 0 || eventItem._windowType == (int)EventParser.Window_CmmandType.None )
			{ // フェードイン/アウトで表示入れ替えを行ったらキャラアニメーションが再生されないので、デフォルト指定の場合は最背面に表示しておく
				depth = -1;
			}
			// Half-second fade; EffectEventReceiver advances the row at the end.
			FadeIn( fadeColorV, 0.5f, depth );
			skipChange = false;
			break;

		case EventParser.Normal_CommandType.FadeOut:
			// Reverses the last fade's colours; EffectEventReceiver advances the row at the end.
			FadeOut( 0.5f );
			skipChange = false;
			break;

		case EventParser.Normal_CommandType.MulCharaOut:
			bool[] outPos = new bool[3];
			_mulOutNum = 0;

			// Slots are given as "L", "C" and "R" joined by colons, and an empty value or "all"
			// means every slot. Only visible slots fade out, and CharaEventReceiver counts
			// _mulOutNum down to advance. With nothing visible the row advances at once.
			string posList = eventItem._dialog;
			if ( posList.Length == 0 || posList == "all" )
			{
				for( int i=0; i<outPos.Length; i++ )
				{
					outPos[i] = true;
				}
			}
			else
			{
				for( int i=0; i<outPos.Length; i++ )
				{
					outPos[i] = false;
				}
				string[] sepPos = posList.Split( ':' );
				for( int i=0; i<sepPos.Length; i++ )
				{
					if ( sepPos[i] == "L" )
					{
						outPos[0] = true;
					}
					else if ( sepPos[i] == "C" )
					{
						outPos[1] = true;
					}
					else if ( sepPos[i] == "R" )
					{
						outPos[2] = true;
					}
				}
			}

			for( int i=0; i<outPos.Length; i++ ) 
			{
				if ( outPos[i] && _charaSprite[i].activeSelf )
				{
					_mulOutNum++;
					TweenCharaColor( (EventParser.CharaPosType)i, _colorClear, 0.4f );
				}
			}
			skipChange = ( _mulOutNum == 0 );
			break;

		case EventParser.Normal_CommandType.Flash:
			string flashColor = eventItem._dialog;
			Color flashColorV;
			if ( flashColor == "white" )
			{
				flashColorV = Color.white;
			}
			else if ( flashColor == "black" )
			{
				flashColorV = Color.black;
			}
			else if ( flashColor == "red" )
			{
				flashColorV = _effectColorRed;
			}
			else
			{
				flashColorV = Color.white;
				if ( flashColor.StartsWith( "Color[" ) )
				{
					string colorDef = flashColor.Substring( 6, flashColor.Length-7 );
					string[] fadeRGB = colorDef.Split( ':' );
					if ( fadeRGB != null && fadeRGB.Length > 3)
					{
						int fR = 0; int fG = 0; int fB = 0;
						int.TryParse( fadeRGB[0], out fR );
						int.TryParse( fadeRGB[1], out fG );
						int.TryParse( fadeRGB[2], out fB );
						flashColorV = new Color( (float)fR/255, (float)fG/255, (float)fB/255, 1 );
					}
				}
			}
			Flash( flashColorV, 0.1f );
			skipChange = false;
			break;

		case EventParser.Normal_CommandType.Wait:
			// Seconds to wait, 1.0 by default or when the value does not parse. The Wait coroutine
			// advances afterwards, and Update will not auto-advance in the meantime.
			float waitTime = 1.0f;
			if ( eventItem._dialog != null && eventItem._dialog.Length > 0 )
			{
				string percent = eventItem._dialog;
				parseSucceed = float.TryParse( percent, out waitTime );
				if ( ! parseSucceed )
				{
					int ptnWaitTime = 0;
					parseSucceed = int.TryParse( percent, out ptnWaitTime );
					if ( parseSucceed )
					{
						waitTime = (float)ptnWaitTime;
					}
					else
					{
						waitTime = 1.0f;
					}
				}
			}
			_coroutine = StartCoroutine( "Wait", waitTime );
			skipChange = false;
			break;

		case EventParser.Normal_CommandType.Item:
			// The item is placed at the x of the row's slot; ItemBG uses a different depth.
			float offsetY = _charaTex[pos].cachedTransform.localPosition.x;
			Vector3 itemPos = new Vector3( offsetY, 0, 0.5f );
			bool okItem = SetItemTexture( eventItem._dialog, itemPos );
			if ( okItem ) 
			{
				skipChange = false;
			}
			break;
		case EventParser.Normal_CommandType.ItemBG:
			float offsetYbg = _charaTex[pos].cachedTransform.localPosition.x;
			Vector3 itemPosBg = new Vector3( offsetYbg, 0, 2.5f );
			bool okItemBG = SetItemTexture( eventItem._dialog, itemPosBg );
			if ( okItemBG )
			{
				skipChange = false;
			}
			break;

		case EventParser.Normal_CommandType.ItemOut:
			// Fades out only a visible item; otherwise the row advances at once.
			if ( _itemTex.enabled && _itemTex.mainTexture != null )
			{
				TweenItemColor( _itemTex.color, _colorClear, 0.3f );
				skipChange = false;
			}
			break;

		case EventParser.Normal_CommandType.Quake:
			// Number of shake cycles, 1 by default; a fractional value is truncated. The row
			// continues at once while ShakeCamera runs.
			int num = 1;
			if ( eventItem._dialog != null && eventItem._dialog.Length > 0 )
			{
				parseSucceed = int.TryParse(eventItem._dialog, out num);
				if ( ! parseSucceed )
				{
					float ptnNum = 0;
					parseSucceed = float.TryParse( eventItem._dialog, out ptnNum );
					if ( parseSucceed )
					{
						num = (int)ptnNum;
					}
					else
					{
						num = 1;
					}
				}
			}
			StartCoroutine( "ShakeCamera", num );
			break;

		case EventParser.Normal_CommandType.QuakeStart:
			// The first character picks the mode. "r" or an empty value shakes randomly until
			// QuakeEnd. "h" tweens x between -7 and 7, "v" tweens y between 0 and 14, and text
			// from the third character on sets the duration, for example "h:0.3" gives 0.3s, with
			// 0.5s by default.
			_shakeBG = true;
			string shakeType = "r";
			if ( eventItem._dialog != null && eventItem._dialog.Length > 0 )
			{
				shakeType = eventItem._dialog.Substring( 0, 1 );
			}
			if ( shakeType == "r" )
			{	// ランダム振動
				StartCoroutine( "ShakeBG" );
			}
			else
			{	// テンポ振動
				float speed = 0.5f;
				if ( eventItem._dialog != null && eventItem._dialog.Length > 2 )
				{
					string additionalParam = eventItem._dialog.Substring( 2 );
					float.TryParse( additionalParam, out speed );
				}
				_bgTweener.duration = speed;
				Vector3 pos2 = _bgTrans.localPosition;
				Vector3 from = pos2;
				Vector3 to = pos2;
				if ( shakeType == "h" )
				{
					from.x = -7f;
					from.y = 0;
					to.x = 7f;
					to.y = 0;
				}
				else if ( shakeType == "v" )
				{
					from.x = 0f;
					from.y = 0f;
					to.x = 0f;
					to.y = 14f;
				}
				_bgTweener.from = from;
				_bgTweener.to = to;
				_bgTweener.enabled = true;
				_bgTweener.Play( true );
			}
			break;
		case EventParser.Normal_CommandType.QuakeEnd:
			// Stops the random loop through the flag; a tweened shake is stopped here and its
			// position reset.
			_shakeBG = false;
			if ( _bgTweener.enabled )
			{
				_bgTweener.enabled = false;
				Vector3 pos2 = _bgTrans.localPosition;
				pos2.x = 0;
				pos2.y = 0;
				_bgTrans.localPosition = pos2;
			}
			break;
		case EventParser.Normal_CommandType.Issen:		// 一閃
		case EventParser.Normal_CommandType.Slash:		// 斬撃
		case EventParser.Normal_CommandType.Claw:		// かぎ爪
		case EventParser.Normal_CommandType.Atk:		// 魔法攻撃
		case EventParser.Normal_CommandType.Blow:		// 風属性
		case EventParser.Normal_CommandType.Steam:
		case EventParser.Normal_CommandType.Bubble:
			// Picks a one-shot effect prefab by command (Atk also by its value), places it over
			// the row's slot, and turns Blow around on the left. The object is destroyed after 3
			// seconds and the row continues at once.
			string resName = "2D/Prefab/Event/Effect_Issen";
			if ( command == EventParser.Normal_CommandType.Slash ) 
			{
				resName = "2D/Prefab/Event/Effect_Slash";
			}
			else if ( command == EventParser.Normal_CommandType.Claw )
			{
				resName = "2D/Prefab/Event/Effect_claw";
			}
			else if ( command == EventParser.Normal_CommandType.Atk )
			{
				if ( eventItem._dialog == "strike" )
				{
					resName = "2D/Prefab/Event/Effect_Atk";
				}
				else if ( eventItem._dialog == "magic2" )
				{
					resName = "2D/Prefab/Event/Effect_MagicCrc2";
				}
				else if ( eventItem._dialog == "magic3" )
				{
					resName = "2D/Prefab/Event/Effect_MagicCrc3";
				}
				else if ( eventItem._dialog == "magic4" )
				{
					resName = "2D/Prefab/Event/Effect_MagicCrc4";
				}
				else
				{
					resName = "2D/Prefab/Event/Effect_MagicCrc";
				}
			}
			else if ( command == EventParser.Normal_CommandType.Blow )
			{
				resName = "2D/Prefab/Event/Effect_Wind";
			}
			else if ( command == EventParser.Normal_CommandType.Steam )
			{
				resName = "2D/Prefab/Event/Effect_Steam";
			}
			else if ( command == EventParser.Normal_CommandType.Bubble )
			{
				resName = "2D/Prefab/Event/Effect_Bubble";
			}
			GameObject effObject = NGUITools.AddChild( _nullEffect, Resources.Load( resName ) as GameObject );
			Vector3 effPos = effObject.transform.localPosition;
			effPos.y = 30f;
			effPos.z = -3f;
			float angle = 0;
			if ( posType == EventParser.CharaPosType.Left )
			{
				effPos.x = -250f;
				angle = 180;
			}
			else if ( posType == EventParser.CharaPosType.Right )
			{
				effPos.x = 250f;
			}
			else
			{
				effPos.x = 0;
			}
			effObject.transform.localPosition = effPos;
			if ( command == EventParser.Normal_CommandType.Blow && angle > 0 )
			{
				effObject.transform.Rotate( Vector3.up, angle );
			}
			GameObject.Destroy( effObject, 3f );
			break;

		case EventParser.Normal_CommandType.PastScene:
			// "start" and "end" fade white in behind the characters, and EffectEventReceiver then
			// toggles the overlay named "Effect_PastScene" and fades out. "show" only adds the
			// overlay, and any other value removes it.
			if ( eventItem._dialog == "start" )
			{
				FadeIn( Color.white, 1, -1 );
				skipChange = false;
				break;
			}
			else if ( eventItem._dialog == "end" )
			{
				FadeIn( Color.white, 0.5f, -1 );
				skipChange = false;
				break;
			}
			else if ( eventItem._dialog == "show" )
			{
				GameObject obj9 = NGUITools.AddChild( _nullEffect, Resources.Load( "2D/Prefab/Event/Null_reminiscene" ) as GameObject );
				obj9.name = "Effect_PastScene";
			}
			else
			{
				Transform find = _nullEffect.transform.FindChild( "Effect_PastScene" );
				if ( find )
				{
					DestroyImmediate( find.gameObject );
				}
			}
			break;




		case EventParser.Normal_CommandType.Music:
		case EventParser.Normal_CommandType.Rain:
		case EventParser.Normal_CommandType.Snow:
		case EventParser.Normal_CommandType.DarkAura:
		case EventParser.Normal_CommandType.Fire:
		case EventParser.Normal_CommandType.Smoke:
		case EventParser.Normal_CommandType.Heart:
			string preName = string.Empty;
			if ( command == EventParser.Normal_CommandType.Music ) {
				preName = "Effect_music";
			}
			else if ( command == EventParser.Normal_CommandType.Rain ) {
				preName = "Effect_Rain";
			}
			else if ( command == EventParser.Normal_CommandType.Snow ) {
				preName = "Effect_Snow";
			}
			else if ( command == EventParser.Normal_CommandType.DarkAura ) {
				preName = "Effect_DarkAura";
			}
			else if ( command == EventParser.Normal_CommandType.Fire ) {
				preName = "Effect_fire";
			}
			else if ( command == EventParser.Normal_CommandType.Smoke ) {
				preName = "Effect_smoke";
			}
			else if ( command == EventParser.Normal_CommandType.Heart ) {
				preName = "Effect_heart";
			}
			// "start" adds a looping effect named after its prefab. Any other value stops the
			// first such child whose first particle system is playing, renames it so later
			// searches skip it, and destroys it after 2 seconds.
			if ( eventItem._dialog == "start" )
			{
				string rootPath = "2D/Prefab/Event/" + preName;
				GameObject backObj = NGUITools.AddChild( _nullEffect, Resources.Load( rootPath ) as GameObject);
				backObj.name = preName;
			}
			else
			{
				Transform testTram = _nullEffect.transform;
				for( int i=0; i<testTram.childCount; i++ ) 
				{
					Transform child = testTram.GetChild( i );
					if ( child.name.Equals( preName ) )
					{	// 見つかったらその子Pを止める
						ParticleSystem[] pc = child.GetComponentsInChildren<ParticleSystem>( true );
						if ( pc[0].isPlaying )
						{
							pc[0].Stop();
							child.name += "_Removed";
							Destroy( child.gameObject, 2f );
							break;
						}
					}
				}
			}
			break;


		default:
			break;
		}
		
		// A finished command clears its state and the next row runs now.
		if ( skipChange )
		{
			_normalCommand = EventParser.Normal_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
		else
		{// 最後のタグが特殊な記述方法に変化したため追加
			// A Wait with DontClearDialog keeps the current dialog on screen instead of clearing
			// it.
			if ( command == EventParser.Normal_CommandType.Wait )
			{
				if ( eventItem._windowType == (int)EventParser.Window_CmmandType.DontClearDialog )
				{
					return;
				}
			}
			ClearDialog();
		}
	}

	/// <summary>
	/// Emptying _currentTxt makes Update idle until the next spoken line.
	/// </summary>
	private void ClearDialog() 
	{
		_nullNameLabel.SetActive( false );
		_nextIcon.SetActive( false );
		_dialogTxt.text = string.Empty;
		_currentTxt = string.Empty;
	}


	/// <summary>
	/// キャラクターを表示させる
	/// </summary>
	private void ShowCharacter( int charaID, int posType )
	{
		// Shows the character at full colour only when its texture is available; a missing texture
		// leaves the slot as it is.
		bool ready = false;
		if ( _eventChara[posType] != charaID )
		{
			ready = SetCharaTexture( posType, charaID );
		}
		else
		{
			ready = ( _charaTex[posType].mainTexture != null );
		}

		if ( ready )
		{
			_charaSprite[ posType ].SetActive( true );
			_charaTex[ posType ].enabled = true;
			_charaTex[ posType ].color = Color.white;
		}
	}

	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	/// <param name="animName"></param>
	private void PlayCharaAnim( int pos, string animName, float speed )
	{
		AnimationClip clip = _charaAnim[pos].GetClip( animName );
		AnimationState state = _charaAnim[pos][ animName ];
		if ( clip == null || state == null )
		{
			return;
		}

		if ( speed < 0 )
		{
			state.speed = 1f;
		}
		else
		{
			float calc = state.length / speed;
			state.speed = calc;
		}

		_charaAnim[pos].clip = clip;
		_charaAnim[pos].Rewind();
		_charaAnim[pos].Play();
	}

	/// <summary>
	/// Choice button handler. The number after the last "_" in the button's name is the index, for
	/// example "Btn_1" gives 1. Index 0 jumps to the SelectA marker and any other index to SelectB,
	/// and play continues after that marker.
	/// </summary>
	private void Select( GameObject obj )
	{
		if ( _btlDramaSelInfo != null )
		{
        	SoundManager.GetSePlayer().PlaySE( "SE_BATTLE_DRAMA_FIX_01" );
		}
		else
		{
             SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
        _nullSelectButton.SetActive( false );
		ClearDialog();	// 選択肢ボタンまで消してしまう問題解消のため

		// ノードの名前で分岐する
		string name = obj.name;
		name = name.Substring( name.LastIndexOf('_')+1 );
		int idx = int.Parse( name );
		// 最後に選んだIndex
		if ( _isSelectLoop && _selIdx != idx )
		{
			_isSelectLoop = false;
		}
		_selIdx = idx;

		if ( _btlDramaSelInfo != null )
		{
			_showDramaticChain = true;
		}

		if ( ! _isSelectLoop )
		{
			_backLogTxt += "\n\n";
			_backLogTxt += "select\n";
		}
		
		// The chosen text is logged in a colour tag.
		if ( idx == 0 )
		{
			_spCommand = EventParser.SP_CommandType.SelectA;
			if ( ! _isSelectLoop )
			{
				_backLogTxt += "　" + "[FFCC00]" + "「" + _buttonLabel[0].text + "」" + "[-]";
			}
		}
		else
		{
			_spCommand = EventParser.SP_CommandType.SelectB;
			if ( ! _isSelectLoop )
			{
				_backLogTxt += "　" + "[FFCC00]" + "「" + _buttonLabel[1].text + "」" + "[-]";
			}
		}
		
		EventParser.SP_CommandType spCommand = EventParser.SP_CommandType.Max;
		// Scans forward for the chosen marker, also stopping at SelectEnd. The run ends if the
		// scan comes within two rows of the end.
		while( spCommand != _spCommand )
		{
			_currentDramaIdx++;
			if ( _currentDramaIdx >= _questData._eventList.Count-2 )
			{	// とりあえず安全対策として
				EndEvent();
				return;
			}
			EventParser.EventItem eventItem = _questData._eventList[ _currentDramaIdx ];
			string charaName = eventItem._charaNickName;
			spCommand = _eventParser.IsSpCommand( charaName );
			if ( spCommand == EventParser.SP_CommandType.SelectEnd )
			{
				break;
			}
		}

		_currentDramaIdx++;
		SetEvent();
	}

	/// <summary>
	/// Resets font scale and typing speed every row. Roud uses the large font and shakes the window
	/// while this row stays current. The Dialog_Fast types only speed up typing inside an Auto
	/// block.
	/// </summary>
	private void SetWindowEffect( EventParser.Window_CmmandType type, int dramaIdx )
	{
		Vector3 scale = _transDialogTxt.localScale;
		scale.x = _fontScaleNormal;
		scale.y = _fontScaleNormal;
		_curMsgWaitTime = _msgWaitTime;

		switch( type )
		{
		case EventParser.Window_CmmandType.Roud:	// 叫び的な、ドラゴゴゴゴみたいな
			scale.x = _fontScaleBig;
			scale.y = _fontScaleBig;
			StopCoroutine( "ShakeDialogWindow" );
			StartCoroutine( "ShakeDialogWindow", dramaIdx );
			break;

		case EventParser.Window_CmmandType.Dialog_Fastest:
			if ( _spCommand == EventParser.SP_CommandType.Auto )
			{// スキップ中及びオート中はwindow効果を効かせない
				_curMsgWaitTime = _msgWaitTimeFastest;
			}
			break;

		case EventParser.Window_CmmandType.Dialog_Faster:
			if ( _spCommand == EventParser.SP_CommandType.Auto )
			{// スキップ中及びオート中はwindow効果を効かせない
				_curMsgWaitTime = _msgWaitTimeFaster;
			}
			break;

		case EventParser.Window_CmmandType.Dialog_Fast:
			if ( _spCommand == EventParser.SP_CommandType.Auto )
			{// スキップ中及びオート中はwindow効果を効かせない
				_curMsgWaitTime = _msgWaitTimeFast;
			}
			break;
		default:
			break;
		}
		
		_transDialogTxt.localScale = scale;
	}


	/// <summary>
	/// End of a character colour tween. The slot comes from the tweener's name, and any other name
	/// means slot 0. A visible character may start the Damage return tween; an invisible one
	/// empties its slot.
	/// </summary>
	private void CharaEventReceiver( UITweener tweener )
	{
		int pos = 0;
		if ( tweener.name == "CharacterCenter" ) {
			pos = 1;
		}
		else if ( tweener.name == "CharacterRight" ) {
			pos = 2;
		}

		_charaTweenCol[pos].enabled = false;
		
		if ( _charaTex[ pos ].color.a > 0 )
		{
			if ( _charaCommand == EventParser.Chara_CommandType.Damage )
			{	// 赤色を戻す
				if ( _waitTween )
				{
					_waitTween = false;
				}
				else
				{
					TweenCharaColor( (EventParser.CharaPosType)pos, Color.white, 0.1f );
					_waitTween = true;
				}
			}
		}
		else
		{
			_charaSprite[ pos ].SetActive( false );
			_eventChara[pos] = -1;
			if ( _debugTxt[pos] != null )
				_debugTxt[pos].text = string.Empty;

			if ( _charaCommand == EventParser.Chara_CommandType.DeadFriend )
			{
				FadeOut( 0.2f, 0.5f );
			}
		}

		// A pending character command advances once no return tween is outstanding. During
		// MulCharaOut, _charaCommand is Max, so each finished fade counts down instead.
		if ( ! _waitTween && _charaCommand != EventParser.Chara_CommandType.Max )
		{ // FadeOutなど上で終了していたらMaxに設定されているのでチェックが入る
			_charaCommand = EventParser.Chara_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
		else if ( _normalCommand == EventParser.Normal_CommandType.MulCharaOut )
		{
			_mulOutNum--;
			if ( _mulOutNum <= 0 )
			{
				_normalCommand = EventParser.Normal_CommandType.Max;
				_currentDramaIdx++;
				SetEvent();
			}
		}
	}

	/// <summary>
	/// End of an item tween: a transparent item is hidden, and any pending normal command is
	/// finished and the row advanced.
	/// </summary>
	private void ItemEventReceiver( UITweener tweener )
	{
		_itemTweener.enabled = false;

		if ( _itemTex.color.a > 0 )
		{
			
		}
		else
		{
			_itemTex.cachedGameObject.SetActive( false );
		}

		if ( _normalCommand != EventParser.Normal_CommandType.Max )
		{
			_normalCommand = EventParser.Normal_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
	}

	/// <summary>
	/// End of the fade plate tween. After a fade-in: Flash starts its fade-out, FadeIn advances,
	/// and PastScene toggles the overlay and fades out. After a fade-out the plate is hidden, and
	/// FadeOut, Flash or PastScene advance; any other pending state is only cleared.
	/// </summary>
	private void EffectEventReceiver()
	{
		_effectTweener.enabled = false;

		if ( _isEffectIn )
		{
			if ( _normalCommand == EventParser.Normal_CommandType.Flash )
			{	// 前面に出してあるので、タグ一行で処理が変わるのでステートによって_colorを参照しないように設計
				FadeOut( 0.5f );
			}
			else if ( _normalCommand == EventParser.Normal_CommandType.FadeIn )
			{
				_normalCommand = EventParser.Normal_CommandType.Max;
				_currentDramaIdx++;
				SetEvent();
			}
			else if ( _normalCommand == EventParser.Normal_CommandType.PastScene )
			{
				Transform find = _nullEffect.transform.FindChild( "Effect_PastScene" );
				if ( find )
				{
					DestroyImmediate( find.gameObject );
				}
				else
				{
					GameObject obj9 = NGUITools.AddChild( _nullEffect, Resources.Load( "2D/Prefab/Event/Null_reminiscene" ) as GameObject );
					obj9.name = "Effect_PastScene";
				}
				FadeOut( 0.5f, 0.5f );
			}
		}
		else
		{
			_effectTweener.cachedGameObject.SetActive( false );
			if ( _normalCommand == EventParser.Normal_CommandType.FadeOut || 
				 _normalCommand == EventParser.Normal_CommandType.Flash ||
				 _normalCommand == EventParser.Normal_CommandType.PastScene )
			{
				_normalCommand = EventParser.Normal_CommandType.Max;
				_currentDramaIdx++;
				SetEvent();
			}
			else
			{
				_normalCommand = EventParser.Normal_CommandType.Max;
			}
		}
	}

	/// <summary>
	/// End of a slot move; reverse tweens are ignored. The slot comes from the tweener's name (slot
	/// 0 for any other name) and its node returns to zero. A SlideTo shows the character in the
	/// target slot. Except after InFrom, the moving slot is emptied, and the row then advances.
	/// </summary>
	private void TweenPosReceiver( UITweener tweener )
	{
		if ( tweener.direction != AnimationOrTween.Direction.Forward )
		{
			return;
		}

		int pos = 0;
		if ( tweener.name == "Null_Chara_C" )
		{
			pos = 1;
		}
		else if ( tweener.name == "Null_Chara_R" )
		{
			pos = 2;
		}

		tweener.enabled = false;
		tweener.cachedTransform.localPosition = Vector3.zero;
		
		if ( _charaCommand == EventParser.Chara_CommandType.SlideTo_L ||
			  _charaCommand == EventParser.Chara_CommandType.SlideTo_C ||
			  _charaCommand == EventParser.Chara_CommandType.SlideTo_R ) 
		{
			int toPos = (int)_charaCommand - (int)EventParser.Chara_CommandType.SlideTo_L;
			int charaID = _eventChara[pos];
			SetCharaTexture( toPos, charaID );
			_charaSprite[ toPos ].SetActive( true );
			_charaTex[ toPos ].enabled = true;
			_charaTex[ toPos ].color = Color.white;
		}

		// InFromコマンドの場合はInのタイミングで表示させているので隠さない
		if ( _charaCommand != EventParser.Chara_CommandType.InFrom_L &&
			_charaCommand != EventParser.Chara_CommandType.InFrom_R )
		{
			_charaSprite[ pos ].SetActive( false );
			_eventChara[pos] = -1;
		}

		_charaCommand = EventParser.Chara_CommandType.Max;
		_currentDramaIdx++;
		SetEvent();
	}




	/// <summary>
	/// キャラテクスチャの事前ロード
	/// </summary>
	private IEnumerator LoadCharaTexture()
	{
		// Waits frame by frame until each name in _charaList returns a texture, adds each one to
		// _loadedTex, and only then sets the character ready flag.
		AssetBundleManager texManager = AssetBundleManager.Get();
		Texture2D tmp = null;
		yield return null; //1F待ち
		for(int i = 0;i < _charaList.Count; i ++)
		{
			string texName = _charaList[i];
			tmp = null;

			//テクスチャの読み込みが終わるまで待機
			while( tmp == null )
			{
				tmp = texManager.GetObject( typeof(Texture2D), texName ) as Texture2D;
				yield return null;
			}

			_loadedTex.Add(tmp);
			yield return null;
		}
		_isCharaTexReady = true;
		yield return null;
	}

	/// <summary>
	/// 背景テクスチャの事前ロード
	/// </summary>
	private IEnumerator LoadBGTexture()
	{
		// Polls for _bgTexName, caches the texture, and shows it. If a BG or BG_Front row is
		// waiting, it also sets the depth and advances the row.
		AssetBundleManager texManager = AssetBundleManager.Get();

		Texture2D tmp = null;

		//テクスチャの読み込みが終わるまで待機
		while( tmp == null )
		{
			tmp = texManager.GetObject( typeof(Texture2D), _bgTexName ) as Texture2D;
			yield return null;
		}

		_loadedBgTex.Add(tmp);
		yield return null;

		_bgTex.mainTexture = tmp;
		_bgTex.MarkAsChangedLite();
		_isBGTexReady = true;

		if ( _normalCommand == EventParser.Normal_CommandType.BG ||
			_normalCommand == EventParser.Normal_CommandType.BG_Front )
		{
			float posZ = _defaultBgPosZ;
			if ( _normalCommand == EventParser.Normal_CommandType.BG_Front ) posZ = -6f;
			Vector3 pos = _bgTrans.localPosition;
			pos.z = posZ;
			_bgTrans.localPosition = pos;

			_normalCommand = EventParser.Normal_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
		yield return null;
	}

	/// <summary>
	/// 指定秒数待ってから次に進める
	/// </summary>
	/// <param name="sec"></param>
	/// <returns></returns>
	private IEnumerator Wait( float sec )
	{
		// Holds the row for the given seconds, then clears the Wait state and advances.
		yield return new WaitForSeconds( sec );
		_normalCommand = EventParser.Normal_CommandType.Max;
		_currentDramaIdx++;
		SetEvent();
		yield return null;
	}

	/// <summary>
	/// 地震振動のうち背景
	/// </summary>
	/// <returns></returns>
	private IEnumerator ShakeBG()
	{
		// Sets x and y to random values in ±5 every 0.1s, rather than offsets from the start,
		// until _shakeBG is cleared, and then restores the starting position.
		float randX = 0;
		float randY = 0;
		Vector3 orgPos = _bgTrans.localPosition;
		while( _shakeBG )
		{
			randX = UnityEngine.Random.Range( -5f, 5f );
			randY = UnityEngine.Random.Range( -5f, 5f );

			Vector3 movePos = orgPos;
			movePos.x = randX;
			movePos.y = randY;
			_bgTrans.localPosition = movePos;

			yield return new WaitForSeconds( 0.1f );
		}
		_bgTrans.localPosition = orgPos;
		yield return null;
	}

	/// <summary>
	/// 画面振動を発生させる
	/// </summary>
	/// <param name="num"></param>
	/// <returns></returns>
	private IEnumerator ShakeCamera( int num )
	{
		// Each cycle offsets the base by up to ±10 for 0.1s and then restores it for 0.05s; for
		// example, 3 cycles take 0.45s.
		int shakeNum = num;
		float randX = 0;
		float randY = 0;
		Vector3 orgPos = _baseTrans.localPosition;
		while( shakeNum > 0 )
		{
			randX = UnityEngine.Random.Range( -10f, 10f );
			randY = UnityEngine.Random.Range( -10f, 10f );

			Vector3 movePos = orgPos;
			movePos.x += randX;
			movePos.y += randY;
			_baseTrans.localPosition = movePos;

			yield return new WaitForSeconds( 0.1f );

			_baseTrans.localPosition = orgPos;

			yield return new WaitForSeconds( 0.05f );

			shakeNum--;
		}

		_baseTrans.localPosition = orgPos;

		yield return null;
	}

	/// <summary>
	/// ダイアログ再生中の演出
	/// </summary>
	/// <returns></returns>
	private IEnumerator ShakeDialogWindow( int dramaIdx )
	{
		// Up to 8 cycles of 0.15s, and stops early once the row changes. The offset is only ever
		// downward in y.
		int num = 8;
		Vector3 orgPos = _dialogTrans.localPosition;
		orgPos.x = 0; orgPos.y = 0;
		float randX = 0f;
		float randY = 0f;
		while( num > 0 && dramaIdx == _currentDramaIdx )
		{
			randX = UnityEngine.Random.Range( -5f, 5f );
			randY = UnityEngine.Random.Range( 0, -5f );

			Vector3 movePos = orgPos;
			movePos.x += randX;
			movePos.y += randY;
			_dialogTrans.localPosition = movePos;

			yield return new WaitForSeconds( 0.1f );

			_dialogTrans.localPosition = orgPos;

			yield return new WaitForSeconds( 0.05f );

			num--;
		}

		_dialogTrans.localPosition = orgPos;

		yield return null;
	}

	/// <summary>
	/// キャラ震え演出 : ダメージ演出
	/// </summary>
	/// <param name="posType"></param>
	/// <returns></returns>
	private IEnumerator ShakeCharacter( EventParser.CharaPosType posType )
	{
		// Three cycles, each offset for 0.05s and restored for 0.05s, using the current
		// _shakeCharaAmount.
		int num = 3;
		Transform charaTrans = _charaSprite[ (int)posType ].transform;
		Vector3 orgPos = charaTrans.localPosition;
		float waitTime = 0.05f;
		float randX = 0f;
		float randY = 0f;
		Vector3 movePos;
		while( num > 0 )
		{
			randX = UnityEngine.Random.Range( -1f * _shakeCharaAmount, _shakeCharaAmount );
			randY = UnityEngine.Random.Range( 0, -1f * _shakeCharaAmount );

			movePos = charaTrans.localPosition;
			movePos.x += randX;
			movePos.y += randY;
			charaTrans.localPosition = movePos;

			yield return new WaitForSeconds( waitTime );

			movePos = charaTrans.localPosition;
			movePos.x = orgPos.x;
			movePos.y = orgPos.y;
			charaTrans.localPosition = movePos;

			yield return new WaitForSeconds( waitTime );

			num--;
		}

		movePos = charaTrans.localPosition;
		movePos.x = orgPos.x;
		movePos.y = orgPos.y;
		charaTrans.localPosition = movePos;
		
		yield return null;
	}

	/// <summary>
	/// キャラ震え演出 : 常に震え
	/// </summary>
	/// <param name="posType"></param>
	/// <returns></returns>
	private IEnumerator KeepShakeCharacter( EventParser.CharaPosType posType )
	{
		// Keeps shaking while the slot's state stays Shake_Random; a Shake_Random row with "end"
		// ends the loop. Large shakes use 0.08s steps.
		Transform charaTrans = _charaSprite[ (int)posType ].transform;
		Vector3 orgPos = charaTrans.localPosition;
		float waitTime = 0.05f;
		if ( _shakeCharaAmount > _shakeCharaM )
		{
			waitTime = 0.08f;
		}
		float randX = 0f;
		float randY = 0f;
		Vector3 movePos;
		while( _curCharaCmd[(int)posType] == EventParser.Chara_CommandType.Shake_Random )
		{
			randX = UnityEngine.Random.Range( -1f * _shakeCharaAmount, _shakeCharaAmount );
			randY = UnityEngine.Random.Range( 0, -1f * _shakeCharaAmount );

			movePos = charaTrans.localPosition;
			movePos.x += randX;
			movePos.y += randY;
			charaTrans.localPosition = movePos;

			yield return new WaitForSeconds( waitTime );

			movePos = charaTrans.localPosition;
			movePos.x = orgPos.x;
			movePos.y = orgPos.y;
			charaTrans.localPosition = movePos;

			yield return new WaitForSeconds( waitTime );
		}

		movePos = charaTrans.localPosition;
		movePos.x = orgPos.x;
		movePos.y = orgPos.y;
		charaTrans.localPosition = movePos;
		
		yield return null;
	}

	/// <summary>
	/// 指定のキャラIDが召喚石としてパーティ内に居るかどうか
	/// </summary>
	/// <param name="findIds"></param>
	/// <returns></returns>
	private bool HasCharaIdInParty( int[] findIds )
	{
		// True when any party ID equals any requested ID; false when no party was set since
		// Initialize.
		if ( _ptCharaIds == null ||
			findIds == null )
		{
            return false;
		}

		for( int i=0; i<_ptCharaIds.Length; i++ ) 
		{
			for( int j=0; j<findIds.Length; j++ )
			{
				if ( _ptCharaIds[i] == findIds[j] )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// パーティ（他キャラ）設定したら呼んであげて
	/// </summary>
	/// <param name="ids"></param>
	public void SetPartyCharacter( int[] ids )
	{
		// Copies the IDs so later changes to the caller's array do not matter here.
		_ptCharaIds = null;

		if ( ids == null || ids.Length < 0 )
		{
			return;
		}

		_ptCharaIds = new int[ids.Length];

		for( int i=0; i<_ptCharaIds.Length; i++ ) 
		{
			_ptCharaIds[i] = ids[i];
		}
	}

    /// <summary>
    /// Jumps to a row, clamped to the valid range; for example, 999 in a 50-row quest goes to row
    /// 49. Pending command states are left as they are.
    /// </summary>
    public void Debug_JumpToLine(int line)
    {
        if (_isEventDone || ! _isCharaTexReady || _currentQuestIdx < 0 ||
            _questData == null || _questData._eventList == null)
        {
            return;
        }
        if (_currentDramaIdx >= _questData._eventList.Count)
        {
            return;
        }

        line = Mathf.Clamp( line, 0, _questData._eventList.Count-1 );
        _currentDramaIdx = line;
        SetEvent();
    }
}
