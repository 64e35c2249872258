/*
 * Drives the popup for one enemy base on the conquest map: it shows the base's icon, status,
 * level, stage, weak point and remaining waves, plus the brave gauge and its refill timer. It also
 * shows the attack, OK and close buttons that suit the base's state. InitWindow fills everything
 * from a ConquestParam and a state code, then BringIn plays the open tween. Dismiss plays it
 * backward, and TweenEnd then hides or destroys the window. The _decided flag blocks a second
 * choice until BringIn, SetButtons or EnableButtons clears it. A choice either goes through the
 * callback given to InitWindow or, when there is none, to the parent object's "selectCommand"
 * message after DataManager.conquest.execConquestTarget has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 戦争用のウィンドウです。
public class PanelConquestWindow : MonoBehaviour
{
    
    /// <summary>
    /// Window kinds for conquest screens; the code of this class does not read this enum itself.
    /// </summary>
    public enum ConquestWindowType
    {
        Dispatch,		// 出撃
		Continue,		// 続きから
		ExecAttack,		// 戦闘実行
		HelpRequest,
        Max,
    }

	/// <summary>
	/// Choice codes handed to the callback or to the parent's "selectCommand" message. Of these,
	/// this class itself sends ExecAttack, FullAttack, Escape, Wait, UseItem and Close.
	/// </summary>
	public enum ConquestWindowSelectType
	{
		OK,				// OKボタンを押した
		Cancel,			// キャンセルボタンを押した
        NormalAttack,   // 通常攻撃
        CheckState,     // ステータス確認
        ExecAttack,     // 戦闘に行く
        FullAttack,     // フル攻撃
        Wait,           // 待機
        Escape,         // 放棄
        UseItem,        // 回復アイテムを使う
        Close,          // 閉じる
        Max,
	}
	
    // 親
	private GameObject _parentObj;

    // 表示
    public UITweener _tweener;							// ポップアップさせるアニメーション
    /// <summary>
    /// Exactly one of the boss, enemy, flag and rare icons is made active by SetEnemyBaseInfo,
    /// depending on the base's cleared, formidable and rare flags.
    /// </summary>
    public GameObject _bossIcon;
    public GameObject _enemyIcon;
    public GameObject _flagIcon;
    public GameObject _rareaIcon;
    public UISlicedSprite _RareBody;
    public UISlicedSprite _RareEffect01;
    public UISlicedSprite _RareEffect02;
    public GameObject _nullCaution;
    public UILabel _cautionText;

    public GameObject _nullQuestName;
    public UILabel _txtQuestName;                  // 拠点名テキスト

    public GameObject _nullHPGage;
    public UIFilledSprite _hpGage;
    public UILabel _txtHP;                  // HPテキスト
    public UILabel _txtLv;                  // Lvテキスト
    public UILabel _txtStage;               // 場所テキスト
    public GameObject _nullBrave;            // ブレイブ
    public GameObject _nullBraveryTime;      // 挑戦時間
    public UISlicedSprite _braveGage;			// ブレイブゲージ用スプライト
    public UILabel _braveLabel;				// ブレイブ表示用ラベル
    public UILabel _txtWeakPoint;           // 弱点

    /// <summary>
    /// Root of the visible popup; Awake hides it, InitWindow and BringIn show it, and TweenEnd
    /// hides it again after a reverse tween when the window is kept rather than destroyed.
    /// </summary>
    public GameObject _panelWindow;			// ウィンドウ全体かぶせるパネル

    // ボタン
    public Transform _btnClose;
    public Transform _btnOK;
    public Transform _btnRoot;
    public UIButton _btnRushSelect;
    public UIButton _btnFullAttack;
    public UISlicedSprite _btnAttackBase;
    public UILabel _btnAttackLabel;

	// パーティメンバー
	public GameObject _baseWindow;						// パーティメンバー用ウィンドウ
    public GameObject _attackInfoBase;

    // その他表示グラフィック
    public GameObject _bigBattle;			// 大規模戦闘フラグ
    public Transform _soulIcon;			// 部隊のソウル

    // 選択時の説明文表示
    public GameObject _txtBox;				// 説明文ボックス
    public UILabel _txtLabel;				// 説明文ラベル

    public UILabel _txtNormalAttack;
    public UILabel _txtFullAttack;
    public UILabel _txtFullAttackParam;

    // 状態表示
    public UILabel _txtState;
    public UISlicedSprite _baseStateSprite;

    // 難易度・ステージ切り替え
    public TweenScale _tweenStage;
    public TweenScale _tweenStageAttention;
    public TweenScale _tweenDifficulty;
    public TweenScale _tweenDifcltAttention;

    // 再生成ブレイブ溜まり時間表示
    public UILabel _txtRefreshTime;

    // 挑戦受付までの残り時間
    public UILabel _braveryRestTime;

    // タッチ操作不可制御オブジェクト
    public GameObject _touchBlockObj;
    /// <summary>
    /// Enabled while the popup is open and disabled when it is hidden, so it follows the same show
    /// and hide steps as _panelWindow.
    /// </summary>
    public Collider _touchBlock;

	/// <summary>
	/// 折りたたみ用コールバック
	/// </summary>
    private Action<ConquestWindowSelectType> _callback;			// 折りたたまれたときに呼び出すコールバック関数
	/// <summary>
	/// Guard against a second choice: each Select method, ShowInfomation and Close return at once
	/// while it is true.
	/// </summary>
	private bool _decided;

	private MapTextureManager			_texManager;		// テクスチャマネージャー
    /// <summary>
    /// Data of the base being shown; Update reads it every frame, so InitWindow must have assigned
    /// it before the first Update that runs with this script enabled.
    /// </summary>
    private ConquestParam               _conquestInfo;      // 戦争惑星のデータ

	// 表示用テーブル
    private readonly Color _btnColorRed = new Color( 0.81f, 0.03f, 0.21f, 1.0f );
    private readonly Color _btnColorGreen = new Color( 0.56f, 1.0f, 0.24f, 1.0f );
    private readonly Color _txtColorRed = new Color(0.12f, 0.0f, 0.0f, 1.0f);
    private readonly Color _txtColorGreen = new Color(0.06f, 0.2f, 0.3f, 1.0f);

    // 部隊情報
    private readonly string _partyIconBase = "conq_beta01";
    private readonly string[] _jobPanelTable = new string[] {
                "gui_job_window_red"   ,
                "gui_job_window_yellow",
        		"gui_job_window_purple",
                "gui_job_window_green" ,
                "gui_job_window_blue"  ,
                null,
            };

    private int _baseState;					// 拠点を開いたときの状態
    private int[]   _memberIdxList  = new int[6];
    private int[]   _supporterIdxList  = new int[6];
	private string[]	_memberSpriteName  = new string[6];
	private string[]	_supporterSpriteName  = new string[6];
    
    /// <summary>
    /// Read by TweenEnd after a reverse tween: true destroys the whole object, false only hides the
    /// panel. InitWindow sets it to false and Dismiss overwrites it with its argument.
    /// </summary>
    private bool    _destroyOnDismiss;						// Dismiss時にウィンドウを破棄するか
	/// <summary>
	/// True from BringIn or Dismiss until TweenEnd; the Android back key is ignored while it is
	/// set.
	/// </summary>
	private	bool	_isPlayingTween;						// Tween 再生中か
	private bool	_isShowingFirstDesc;					// 初回説明用ウィンドウが開かれているか
	/// <summary>
	/// True when the window was opened to show a battle result. It allows the Android back key,
	/// blocks touches through _touchBlockObj, hides the brave display and picks the result set of
	/// buttons.
	/// </summary>
	private bool	_isResult;

    /// <summary>
    /// Width of the brave gauge for one brave. It is recomputed in Awake, and the default here only
    /// holds if Awake has not run.
    /// </summary>
    private float	_soulSize = 26.0f;		// 部隊のソウルサイズ(画像サイズ)
    
    /// <summary>
    /// Last fill time written to _txtRefreshTime. It starts at -1, so the label is written on the
    /// first Update whose fill time is not -1, and after that only when the value changes.
    /// </summary>
    private int     _braveFillTime;         // アイテムを使用した場合のブレイブ溜め時間
    
    /// <summary>
    /// Parent object for common dialogs, looked up by name once in CreateCommonDialog and then
    /// reused.
    /// </summary>
    private GameObject  _nullCommonDialog;   // CommonDialog生成親
    private PanelCommonDialog _commonDialog;

    /// <summary>
    /// Seconds since the last swap between the difficulty and stage labels; Update resets it to 0
    /// at each swap.
    /// </summary>
    private float   _fDispCounter;           // 難易度・ステージ切り替え用カウンタ
    private static readonly float stageDipsCount = 3.5f;	// 切り替え間隔

    /// <summary>
    /// Which of the two labels is currently in front; Update flips it every stageDipsCount seconds.
    /// </summary>
    private DispSubType _dispSubType;        // 切り替え画像

    /// <summary>
    /// MAX is not used by the swap in Update, which only toggles between Difficulty and Stage.
    /// </summary>
    private enum DispSubType
    {
        Difficulty = 0,
        Stage,

        MAX,
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {	// 最初は非表示にしておいて、パネルを開くときフルフレーム版を初期化する
	    // The popup starts hidden and untouchable until InitWindow or BringIn opens it.
	    _panelWindow.SetActive( false );
		_touchBlock.enabled = false;
		_decided = false;
	    _destroyOnDismiss = true;
		_isPlayingTween = false;
	    _isShowingFirstDesc = false;
        // A value that no normal fill time will match, so the refresh label is set on the first
        // check.
        _braveFillTime = -1;                // ブレイブ溜め時間を初期化

        // ブレイブゲージサイズの初期化
        Vector3 scale = _braveGage.cachedTransform.localScale;
        // Splits the gauge's full width into per-brave units. Example: a gauge 260 wide with an
        // event cmdMax of 10 gives 26 per brave, so 4 braves later scale it to 104. Without event
        // data the current brave count is the divisor, so the gauge starts full.
        if ( DataManager.conquest.getCoquestEventData() != null ) _soulSize = scale.x / DataManager.conquest.getCoquestEventData().cmdMax;
        else _soulSize = scale.x / DataManager.conquest.braveNow;
    }

    /// <summary>
    /// 更新
    /// </summary>
	void Update()
	{
	    // The back key closes the window only on the result screen, and only when the window and
	    // panel are active, no common dialog is open, nothing has been chosen, no tween is running
	    // and no first-time description is showing.
	    if ( SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false &&
             // 結果表示時のみAndroidバックキーを許可する
             _isResult &&
             this.gameObject.activeSelf &&
             _panelWindow.activeSelf &&
             _commonDialog == null &&
			 !_decided && 
			 !_isPlayingTween && 
			 !_isShowingFirstDesc )
		{	// まだ選択されていない
	        // Close plays the cancel sound and sends Close through the callback or the parent
	        // message, just like the close button path.
	        Close();
		}

        // ステージ表示切り替え
        string bgName = DataManager.battleinfo.GetBgName(_conquestInfo.bg);
        // The difficulty and stage labels only take turns when the base's background has a
        // non-empty stage name; otherwise the counter never advances.
        if (bgName.Length > 0)
        {
            // Accumulates frame time. Once it passes 3.5 seconds, one branch below plays all four
            // tweens forward or backward and resets the counter, so the two labels alternate every
            // 3.5 seconds.
            _fDispCounter += Time.deltaTime;
            // カウンタがスタート時に指定数に達したら難易度をシュリンク開放、ステージを押し出すように表示に変更
            if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Difficulty)
            {
                // Forward play shrinks difficulty out and brings the stage in; the Stage branch
                // below plays the same four tweens backward to undo it.
                _tweenDifficulty.Play(true);
                _tweenDifcltAttention.Play(true);
                _tweenStage.Play(true);
                _tweenStageAttention.Play(true);

                _fDispCounter = 0;
                _dispSubType = DispSubType.Stage;
            }
            else if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Stage)
            {
                // Reverses the four tweens played in the Difficulty branch, bringing the
                // difficulty label back in front.
                _tweenDifficulty.Play(false);
                _tweenDifcltAttention.Play(false);
                _tweenStage.Play(false);
                _tweenStageAttention.Play(false);

                _fDispCounter = 0;
                _dispSubType = DispSubType.Difficulty;
            }
        }

        // 落下するブレイブ数の減少表示
        if (!_isResult && !_conquestInfo.turn_end)
        {
            // During bravery time the gauge is replaced by a countdown, and outside it the gauge
            // and refill timer are shown instead. Both are hidden on result screens and once the
            // base's turn has ended.
            if (DataManager.conquest.isbraveryTime)
            {
                // ブレイブ表示オブジェクトを非表示に変更
                if (_nullBrave.activeSelf) _nullBrave.SetActive(false);

                // 規定値以上挑戦時間外の場合は挑戦受付までの残り時間を表示する
                if (!_nullBraveryTime.activeSelf) _nullBraveryTime.SetActive(true);

                // Splits the remaining seconds into minutes and seconds; for example 125 becomes "
                // 2:05", since minutes are right-aligned to width 2 and seconds are zero-padded.
                int braveryTime = DataManager.conquest.braveryTime;
                int minutes = braveryTime / 60;
                int seconds = braveryTime % 60;
                _braveryRestTime.text = String.Format("{0,2}:{1:D2}", minutes, seconds );
            }
            else
            {
                // ブレイブを表示する
                if (!_nullBrave.activeSelf) _nullBrave.SetActive(true);

                // 規定値未満挑戦時間外の場合はブレイブを表示する
                if (_nullBraveryTime.activeSelf) _nullBraveryTime.SetActive(false);

                // The gauge is scaled to _soulSize times the current brave count, using the
                // per-brave width fixed in Awake.
                int brave = DataManager.conquest.braveNow;
                // 実効サイズを取り出して、現在値で計算しなおし
                float braveSize = _soulSize * brave;
                Vector3 scale = _braveGage.cachedTransform.localScale;
                scale.x = braveSize;
                _braveGage.cachedTransform.localScale = scale;
                // ブレイブ表示
                if ( DataManager.conquest.getCoquestEventData() != null ) _braveLabel.text = brave.ToString() + "/" + DataManager.conquest.getCoquestEventData().cmdMax;
                else _braveLabel.text = brave.ToString() + "/" + brave.ToString();

                // The label is rebuilt only when this value changes, and _braveFillTime holds the
                // last value written.
                int fillTime = DataManager.conquest.braveFillTime;  // ブレイブ溜め時間を取出し
                if (fillTime != _braveFillTime)
                {   // ブレイブ溜め時間に変化が見られるタイミングで表示を更新する
                    // Zero or negative fill time shows dashes in place of a time.
                    if (fillTime <= 0)
                    {   // ブレイブ溜め時間が＝0またはマイナス値の場合はダッシュ表記に変更
                        _txtRefreshTime.text = "--:--";
                    }
                    else
                    {   // ブレイブ溜め時間が＞0の場合は通常表示を行う
                        // Stays 0 when there is no current event data, which shows " 0:00" below.
                        int fillSurplus = 0;

                        // 補充時間剰余を算出する
                        if (DataManager.conquest.getCurrentCoquestEventData() != null)
                        {
                            // Reduces the total fill time to the part left in the current recovery
                            // cycle. Example: fill time 1000 with recovery_time 300 gives 100,
                            // shown as " 1:40". An exact multiple such as 900 gives 0, which the
                            // next line turns into a full 300, shown as " 5:00".
                            fillSurplus = fillTime % DataManager.conquest.getCurrentCoquestEventData().recovery_time;

                            // 付近回復でブレイブ補充時間が一定周期の倍数だった場合に余りが0になることの対策
                            if (fillSurplus == 0) fillSurplus = DataManager.conquest.getCurrentCoquestEventData().recovery_time;
                        }
                        
                        // ブレイブ溜め時間から時刻を算出する
                        int hour = 0;
                        int minute = 0;
                        int second = 0;
                        // Example: 3725 seconds gives hour 1, minute 2 and second 5, shown as "
                        // 1:02:05".
                        hour = fillSurplus / 3600;
                        minute = (fillSurplus % 3600) / 60;
                        second = fillSurplus % 60;

                        // ラベル表記を変更する
                        if (hour > 0)
                        {   // HH:MM:SS
                            _txtRefreshTime.text = String.Format("{0,2}:{1:D2}:{2:D2}", hour, minute, second );
                        }
                        else
                        {   // MM:SS
                            // Below one hour, the minutes are recomputed from the whole value;
                            // this gives the same result as the hour-based split because hour is
                            // 0.
                            minute = fillSurplus / 60;
                            second = fillSurplus % 60;
                            _txtRefreshTime.text = String.Format("{0,2}:{1:D2}", minute, second );
                        }
                    }

                    // Remembers the value just shown so later frames skip the rebuild until the
                    // fill time changes.
                    _braveFillTime = fillTime;      // ブレイブ溜め時間を記憶
                }
            }
        }
        else
        {
            // ブレイブ表示オブジェクトを非表示にする
            _nullBrave.SetActive(false);
            // Both brave displays stay hidden on result screens and after the turn has ended.
            _nullBraveryTime.SetActive(false);
        }
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
    public void InitWindow(GameObject parent, MapTextureManager mapTexManager, int state, bool result, ConquestParam info, Action<ConquestWindowSelectType> callback)
    {
        // Open path with a callback: choices go to the callback instead of the parent's
        // "selectCommand" message. The parent is still stored here.
        _parentObj = parent;
	    _panelWindow.SetActive( true );
		_touchBlock.enabled = true;
	    _texManager = mapTexManager;
        _baseState = state;
        _conquestInfo = info;
        _isResult = result;

        // Result screens block touches behind the popup and may show one-time tips, tracked in
        // PlayerPrefs with the value 3 meaning already shown.
        if (_isResult == true)
        {
            _touchBlockObj.SetActive(true);

            // 選択肢操作中はタッチをブロックする

            // Tips
            int tipsFlag = PlayerPrefs.GetInt("ConquestBattleEndFirstIn");
            // The first tip is shown only while the conquest data reports trying and its flag is
            // not yet 3. Its dialog callback may chain the retry tip, so both tips can appear in
            // turn.
            if (tipsFlag != 3 && DataManager.conquest.data.trying )
            {
                // 初回チュートリアル表示
                CreateCommonDialog();
                // If this window was destroyed while the dialog was open, the callback returns
                // without touching any fields.
                _commonDialog.SetCommonDialog(res =>
                {
                    DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
                    if( this == null )
                    {
                        return;
                    }

                    if (res)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                        // The first dialog must be dismissed and _commonDialog cleared before the
                        // retry tip is built, because CreateCommonDialog reuses any dialog still
                        // held in _commonDialog.
                        if (_commonDialog != null)
                        {
                            _commonDialog.Dismiss(true);
                            _commonDialog = null;
                        }

                        // その他Tips
                        string text = "全ての敵拠点でのバトルが終了すると\n";
                        text += "未クリアのバトルに" +
                                NGUIFontColorTag.red + "再挑戦[-]ができます。\n\n";
                        text += "またその際は、出撃していた各部隊が帰還するので\n";
                        text += "もう一度、" +
                                NGUIFontColorTag.red + "全キャラクター[-]から部隊が編成できます。\n";
                        text += "最強部隊で再挑戦しましょう！";

                        // Tips
                        int flag = PlayerPrefs.GetInt("ConquestBattleFirstDefeat");
                        // The retry tip is chained only when its own flag is not 3 and the base's
                        // status is not 1.
                        if (flag != 3 && _conquestInfo.status != 1 )
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog(ok =>
                            {
                                if (_commonDialog != null)
                                {
                                    _commonDialog.Dismiss(true);
                                    _commonDialog = null;
                                }
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                            },
                                                   PanelCommonDialog.TitleType.CommonBase, "Tips：:敵拠点に再挑戦しよう！", text, true, false);
                            _commonDialog.SetOKButtonTxt("OK");

                            PlayerPrefs.SetInt("ConquestBattleFirstDefeat", 3);      // 再戦確認完了
                        }
                    }
                },
                                       PanelCommonDialog.TitleType.CommonBase,
                                       "Tips：討伐の進行方法",
                                       "全ての敵拠点でバトルをすると討伐が進みます。",
                                       true, false);
                _commonDialog.SetOKButtonTxt("OK");

                // The flag is written as soon as the dialog is created, not when it is closed, so
                // this tip is not offered on later opens.
                PlayerPrefs.SetInt("ConquestBattleEndFirstIn", 3);	// チュートリアルフラグを更新
            }
            else
            {
            	// Tips
                int flag = PlayerPrefs.GetInt("ConquestBattleFirstDefeat");
            	// When the first tip is not due, the retry tip may be shown directly under the
            	// same flag and status test as in the chained case.
            	if (flag != 3 && _conquestInfo.status != 1 )
            	{
            	    // その他Tips
            	    string text = "全ての敵拠点でのバトルが終了すると\n";
            	    text += "未クリアのバトルに" +
            	            NGUIFontColorTag.red + "再挑戦[-]ができます。\n\n";
            	    text += "またその際は、出撃していた各部隊が帰還するので\n";
            	    text += "もう一度、" +
            	            NGUIFontColorTag.red + "全キャラクター[-]から部隊が編成できます。\n";
            	    text += "最強部隊で再挑戦しましょう！";

                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog(res =>
                    {
                        if( _commonDialog != null )
                        {
                            _commonDialog.Dismiss(true);
                            _commonDialog = null;
                        }
                        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
                    },
                       PanelCommonDialog.TitleType.CommonBase,
                       "Tips：敵拠点に再挑戦",
                       text,
                       true, false );
            	    _commonDialog.SetOKButtonTxt("OK");
            	    
                    // Marks the retry tip as shown, so neither path offers it again.
                    PlayerPrefs.SetInt("ConquestBattleFirstDefeat", 3);		// 再戦確認完了
                }
            }
        }
        else
        {
            _touchBlockObj.SetActive(false);
        }

        // Stored before the info and buttons are set, so any choice made after this point uses the
        // callback.
        _callback = callback;

        // The base info is filled before the buttons: SetEnemyBaseInfo draws from
        // _conquestInfo.status, while SetButtons works from the separate _baseState argument.
        SetEnemyBaseInfo();

        // ボタン設定
        SetButtons();

        // コール対象拠点ならウィンドウ位置を調整する
        if (_conquestInfo.status == (int) User_conquestMap.ConquestStatus.BEFORE_BATTLE )
        {
            // Both branches place the panel at the same position.
            _panelWindow.transform.localPosition = new Vector3( 0f, 15f, -10f);
        }
        else
        {
            _panelWindow.transform.localPosition = new Vector3( 0f, 15f, -10f);
        }

        // ボタン内テキスト切り替え
        if( DataManager.conquest.getCurrentCoquestEventData() != null )
        {	// 現在開催中の拠点戦イベントデータがあった
            // The bonus text appears only when the current event allows retry mana and the base
            // has already had at least one turn. It uses a smaller scale, 26 instead of 30, to fit
            // two lines, and its colour tag depends on whether bravery time is running.
            if ( DataManager.conquest.getCurrentCoquestEventData().retry_mana == true && _conquestInfo.turn > 0)
            {	// 再戦マナ有効時＋戦闘回数＞0の場合
                _txtNormalAttack.cachedTransform.localScale = new Vector3( 26f, 26f, 1f );
                // During bravery time SetButtons disables and greys the normal attack button, and
                // this branch uses a different colour tag for the bonus line.
                if ( DataManager.conquest.isbraveryTime )
                {
                    _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します\n[808023]【再戦ボーナス】マナを持った状態で戦闘を再開[-]";
                }else
                {
                    _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します\n[FFFF45]【再戦ボーナス】マナを持った状態で戦闘を再開[-]";
                }
            }
            else
            {	// 再戦マナが無効または、戦闘回数が0の場合
                _txtNormalAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
                _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します";
            }
        }
        else
        {
            _txtNormalAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
            _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します";
        }

        if ( DataManager.conquest.getCurrentCoquestEventData() != null )
        {	// 現在開催中の拠点戦イベントデータがあった
        	// Bonus text is built only when at least one full-attack bonus is active: an attack or
        	// HP multiplier above 1, or the mana flag.
        	if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f ||
                 DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f ||
                 DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true )
            {
                // During bravery time the main full-attack sentence is cleared and only the bonus
                // list remains.
                if ( DataManager.conquest.isbraveryTime )
                {
                    _txtFullAttack.text = string.Empty;
                    _txtFullAttackParam.text = string.Empty;
                    
                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f )
                        _txtFullAttackParam.text += "攻撃力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString( "F1" ) + "倍　";
                    
                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f )
                        _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString( "F1" ) + "倍　";

                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true )
                        _txtFullAttackParam.text += "マナを持った状態";
                        
                }
                else
                {
                    // Outside bravery time the sentence is shrunk and raised to y -79, compared
                    // with -89 without bonuses, to leave room for the bonus line. Example: atk_up
                    // 1.5, hp_up 1.0 and mana true list the attack entry as 1.5 (F1 format)
                    // followed by the mana phrase; HP is left out because 1.0 is not above 1.
                    _txtFullAttack.cachedTransform.localScale = new Vector3( 26f, 26f, 1f );
                    _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -79.0f, 1f );
                    _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
                    _txtFullAttackParam.text = string.Empty;
                    
                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f )
                        _txtFullAttackParam.text += "攻撃力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString( "F1" ) + "倍　";

                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f )
                        _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString( "F1" ) + "倍　";

                    // マナ所持フラグがONの場合
                    if ( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true )	_txtFullAttackParam.text += "マナを持った状態";
                }
            }
            else
            {
                // With no active bonus, the single sentence returns to full scale and the lower
                // position, and the bonus label is emptied.
                _txtFullAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
                _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -89.0f, 1f );
                _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
                _txtFullAttackParam.text = string.Empty;
            }
        }
        else
        {
            _txtFullAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
            _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -89.0f, 1f );
            _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
            _txtFullAttackParam.text = string.Empty;
        }
        
        // Resets the window flags so a reused window starts unlocked, then opens it with the
        // forward tween.
        _destroyOnDismiss = false;
		_isPlayingTween = false;
    	_isShowingFirstDesc = false;
        BringIn();
	}
    /// <summary>
    /// 初期化
    /// </summary>
    public void InitWindow(GameObject parent, MapTextureManager mapTexManager, int state, bool result, ConquestParam info)
    {
        // Open path without a callback: same display setup, but no tips are shown. Because
        // _callback is cleared, every choice goes through execConquestTarget and the parent's
        // "selectCommand" message.
        _parentObj = parent;
	    _panelWindow.SetActive( true );
		_touchBlock.enabled = true;
	    _texManager = mapTexManager;
        _baseState = state;
        _conquestInfo = info;
        _isResult = result;

        if (_isResult == true)
        {
            _touchBlockObj.SetActive(true);
            // 選択肢操作中はタッチをブロックする
        }
        else
        {
            _touchBlockObj.SetActive(false);
        }

        // Clearing the callback matters when the window is reused after a callback open, since the
        // Select methods branch on it being null.
        _callback = null;

        SetEnemyBaseInfo();

        // ボタン設定
        SetButtons();
        
        // コール対象拠点ならウィンドウ位置を調整する
        if (_conquestInfo.status == (int) User_conquestMap.ConquestStatus.BEFORE_BATTLE )
        {
            _panelWindow.transform.localPosition = new Vector3( 0f, 15f, -10f);
        }
        else
        {
            _panelWindow.transform.localPosition = new Vector3( 0f, 15f, -10f);
        }

        // ボタン内テキスト切り替え
        if( DataManager.conquest.getCurrentCoquestEventData() != null )
        {	// 現在開催中の拠点戦イベントデータがあった
            if ( DataManager.conquest.getCurrentCoquestEventData().retry_mana == true && _conquestInfo.turn > 0)
            {	// 再戦マナ有効時＋戦闘回数＞0の場合
                _txtNormalAttack.cachedTransform.localScale = new Vector3( 26f, 26f, 1f );
                if ( DataManager.conquest.isbraveryTime )
                {
                    _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します\n[808023]【再戦ボーナス】マナを持った状態で戦闘を再開[-]";
                }else
                {
                    _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します\n[FFFF45]【再戦ボーナス】マナを持った状態で戦闘を再開[-]";
                }
            }
            else
            {	// 再戦マナが無効または、戦闘回数が0の場合
                _txtNormalAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
                _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します";
            }
        }
        else
        {
            _txtNormalAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
            _txtNormalAttack.text = "ブレイブを消費しないで戦闘を開始します";
        }

        // Same full-attack text rules as the callback overload, except that the no-bonus branches
        // here leave _txtFullAttackParam as it was.
        if( DataManager.conquest.getCurrentCoquestEventData() != null )
        {	// 現在開催中の拠点戦イベントデータがあった
        	if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f ||
                DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f ||
                DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true )
            {
                if ( DataManager.conquest.isbraveryTime )
                {
                    _txtFullAttack.text = string.Empty;
                    _txtFullAttackParam.text = string.Empty;

                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f )
                        _txtFullAttackParam.text += "攻撃力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString( "F1" ) + "倍　";

                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f )
                        _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString( "F1" ) + "倍　";
                        
                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true )
                        _txtFullAttackParam.text += "マナを持った状態";
                        
                }
                else
                {
                    _txtFullAttack.cachedTransform.localScale = new Vector3( 26f, 26f, 1f );
                    _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -79.0f, 1f );
                    _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
                    _txtFullAttackParam.text = string.Empty;

                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1f )
                        _txtFullAttackParam.text += "攻撃力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString( "F1" ) + "倍　";

                    // フル攻撃絶大化倍率が1倍より大きい場合
                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1f )
                        _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString( "F1" ) + "倍　";

                    // マナ所持フラグがONの場合
                    if( DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana == true ) _txtFullAttackParam.text += "マナを持った状態";
                }
            }
            else
            {
                _txtFullAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
                _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -89.0f, 1f );
                _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
            }
        }
        else
        {
            _txtFullAttack.cachedTransform.localScale = new Vector3( 30f, 30f, 1f );
            _txtFullAttack.cachedTransform.localPosition = new Vector3( -321.0f, -89.0f, 1f );
            _txtFullAttack.text = "ブレイブを１つ消費して、有利に戦闘が行えます";
        }
        
        _destroyOnDismiss = false;
		_isPlayingTween = false;
    	_isShowingFirstDesc = false;
        BringIn();
	}

    /// <summary>
    /// 戦争情報取得
    /// </summary>
    public ConquestParam getCounqeustInfo()
    {
        // Returns the base data given to InitWindow; it becomes null after DestroyWindow.
        return _conquestInfo;
    }

	/// <summary>
	/// 呼び出し
	/// </summary>
	public void BringIn()
	{
	    // Shows the panel and plays the popup tween forward; _isPlayingTween stays true until
	    // TweenEnd, and _decided is cleared so the buttons accept a choice again.
	    _panelWindow.SetActive( true );
		_touchBlock.enabled = true;
	    _tweener.Play( true );
		_isPlayingTween = true;
		_decided = false;
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Dismiss( bool destroy )
	{
	    // Plays the tween backward. What happens at its end depends on destroy, which TweenEnd
	    // reads through _destroyOnDismiss.
	    _tweener.Play( false );
		_isPlayingTween = true;
	    _destroyOnDismiss = destroy;
	}

	/// <summary>
	/// ウィンドウ破棄
	/// </summary>
	public void DestroyWindow()
	{
	    // Deactivates the object first, clears the references to the texture manager, base data
	    // and callback, and then destroys the game object through NGUITools.
	    this.gameObject.SetActive( false );
        _texManager = null;
        _conquestInfo = null;
		_callback = null;
	    NGUITools.Destroy(this.gameObject);
	}

	/// <summary>
	/// ボタンを有効化
	/// </summary>
    public void EnableButtons()
	{
		// Lets the parent unlock the buttons after a choice was handled without closing the
		// window.
		_decided = false;
	}

    private void SetPartyMenber()
    {
        if (_conquestInfo.deck_id < 0)
        {   // 攻撃者リストが存在していない場合は処理をしない
            return;
        }
        
        PartyForm partyForm = DataManager.conquest.GetPartyForm(_conquestInfo.deck_id);

        int attackerIdx = 0;
        int supporterId = 6;
        List<int> member = new List<int>(supporterId);
        List<int> supporter = new List<int>(supporterId);
    }
    /// <summary>
    /// 敵拠点の基本情報設定
    /// </summary>
    private void SetEnemyBaseInfo()
    {
        // Icon priority: cleared bases show the flag, otherwise formidable bases show the boss,
        // rare bases show the rare icon at full colour, and the rest show the normal enemy icon.
        if (_conquestInfo.isCleared())
        {
            _flagIcon.SetActive(true);
            _bossIcon.SetActive(false);
            _enemyIcon.SetActive(false);
            _rareaIcon.SetActive(false);
        }
        else if(_conquestInfo.formidable_flag)
        {
            _bossIcon.SetActive(true);
            _enemyIcon.SetActive(false);
            _flagIcon.SetActive(false);
            _rareaIcon.SetActive(false);
        }
        else if(_conquestInfo.rare)
        {
            _bossIcon.SetActive(false);
            _enemyIcon.SetActive(false);
            _flagIcon.SetActive(false);
            _rareaIcon.SetActive(true);
            Color col = new Color(1.0f,1.0f,1.0f,1.0f);
            _RareBody.color = col;
            _RareEffect01.color = col;
            _RareEffect02.color = col;
        }
        else
        {
            _bossIcon.SetActive(false);
            _enemyIcon.SetActive(true);
            _flagIcon.SetActive(false);
            _rareaIcon.SetActive(false);
        }
        
        // 攻略状況により表示を制御する
        string status_work = string.Empty;
        // Text colour and backing-sprite colour start as white and red. Each status case may
        // replace their RGB, and the alpha values are taken from the current label and sprite so
        // that fades are kept.
        Color col_workGreen = new Color(1.0f,1.0f,1.0f);
        Color col_workRed = new Color( 0.8f,0.0f,0.0f);
        col_workGreen.a = _txtState.color.a;
        col_workRed.a = _baseStateSprite.color.a;
        // Switches on _conquestInfo.status, not _baseState, so the label follows the base data
        // even when the caller passed a different state. Unknown statuses leave the text empty and
        // keep the default colours.
        switch (_conquestInfo.status)
        {
        case (int) User_conquestMap.ConquestStatus.BEFORE_BATTLE:
            status_work = "戦闘可能！";
            break;
        case (int) User_conquestMap.ConquestStatus.WIN_BATTLE:	// 終了
            status_work = "攻略完了！";
            col_workGreen.r = 1.0f;
            col_workGreen.g = 1.0f;
            col_workGreen.b = 1.0f;
            col_workRed.r = 0.1f;
            col_workRed.g = 0.4f;
            col_workRed.b = 1.0f;
            break;
        case (int) User_conquestMap.ConquestStatus.COMMANDER_BREAK:	// 指揮官暴走
            if (DataManager.conquest.isDusk())
            {
                status_work = "休戦中";
            }
            else 
            {
                status_work = "ターン終了";
            }
            col_workGreen.r = 0.7f;
            col_workGreen.g = 0.7f;
            col_workGreen.b = 0.7f;
            col_workRed.r = 0.3f;
            col_workRed.g = 0.3f;
            col_workRed.b = 0.3f;
            break;
        case (int) User_conquestMap.ConquestStatus.HELP_REQUIST:
            status_work = "戦闘再開！";
            break;
        // Pending bases also grey the rare icon sprites, overriding the full colour set above for
        // rare bases.
        case (int) User_conquestMap.ConquestStatus.PRE_BATTLE:
            status_work = "出現確定！";
            col_workGreen.r = 0.7f;
            col_workGreen.g = 0.7f;
            col_workGreen.b = 0.7f;
            col_workRed.r = 0.3f;
            col_workRed.g = 0.3f;
            col_workRed.b = 0.3f;
            // Greys the three rare sprites to half brightness.
            Color col = new Color(0.5f,0.5f,0.5f,1.0f);
            _RareBody.color = col;
            _RareEffect01.color = col;
            _RareEffect02.color = col;
            break;
        case (int) User_conquestMap.ConquestStatus.NEXT_BATTLEROAD:
            status_work = "戦闘再開！";
            break;
        case (int) User_conquestMap.ConquestStatus.REMAIN_BLAVE:
            status_work = "休戦中";
            col_workGreen.r = 0.7f;
            col_workGreen.g = 0.7f;
            col_workGreen.b = 0.7f;
            col_workRed.r = 0.3f;
            col_workRed.g = 0.3f;
            col_workRed.b = 0.3f;
            break;
        default:
            break;
        }
        // The text colour goes to the status label and the second colour to the backing sprite.
        _txtState.text = status_work;
        _txtState.color = col_workGreen;
        _baseStateSprite.color = col_workRed;

        // 血クエ、弱点
        if (_conquestInfo.field_type == 1)
        {
            _bigBattle.SetActive(true);
        }
        else
        {
            _bigBattle.SetActive(false);
        }

        _nullQuestName.SetActive(true);
        _txtQuestName.text = _conquestInfo.name;
        _txtLv.text = _conquestInfo.level.ToString();
        _txtStage.text = DataManager.battleinfo.GetBgName(_conquestInfo.bg);

        // 敵拠点弱点情報表示制御
        string tmpStr = string.Empty;
        // Only the first line of the info text is shown as the weak point. String.Split returns at
        // least one element, so lines[0] exists.
        var lines = _conquestInfo.info.Split('\n');
        int stringCnt = lines[0].Length;
        // 文字列制御（倍率表示が長すぎて枠からはみ出した場合は読みきり記号をつける）
        if (stringCnt < 15)
        {
            // ２行以上あることが確定しているなら「…」をつける
            if (lines.Length <= 1)
            {
                // A first line under 15 characters is shown whole; an ellipsis is added when more
                // lines follow.
                _txtWeakPoint.text = lines[0].Substring(0, stringCnt);
            }
            else
            {
                _txtWeakPoint.text = lines[0].Substring(0, stringCnt);
                _txtWeakPoint.text += "…";
            }
        }
        else
        {
            // A first line of 15 or more characters is cut to 13 characters plus an ellipsis.
            // Example: a 20-character line shows its first 13 characters followed by "…".
            _txtWeakPoint.text = lines[0].Substring(0, 13);
            _txtWeakPoint.text += "…";
        }
        
        // 撃破状況
        if (_baseState == (int) User_conquestMap.ConquestStatus.WIN_BATTLE)
        {	// 攻略済の場合は残り0回スタートであるため、拠点情報を強制書き換えする
            // A cleared base shows "0/max" with an empty gauge whatever its wave count.
            if (_conquestInfo != null)
            {
                _txtHP.text = "0/" + _conquestInfo.max_wave;

                float rate = 0.0f;
                _hpGage.fillAmount = rate;
            }
        }
        else
        {
            if (_conquestInfo != null)
            {
                _nullHPGage.SetActive(true);
                // Remaining waves count the current one. Example: max_wave 5 and wave 2 give 5 - 2
                // + 1 = 4, shown as "4/5" with a fill of 0.8; wave 0 shows 5/5. A wave past max +
                // 1 would go negative, so it is clamped to 0.
                int hp = _conquestInfo.max_wave;
                if (_conquestInfo.wave == 0)
                    hp = _conquestInfo.max_wave;// 敵が出現していない場合はMAXの残りから減らさない形に再調整する
                else
                    hp = _conquestInfo.max_wave - _conquestInfo.wave + 1;// 戦闘回数は「出現確定」の戦闘でも減り始めるので、表示上ではコールしていない拠点から数えてマイナスで補正する
                
                // 残りが負数にならないようにする
                if ( hp < 0 ) hp = 0;
                
                _txtHP.text = hp + "/" + _conquestInfo.max_wave;

                float rate = 0.0f;
                // A max_wave of 0 leaves the fill at 0 instead of dividing by zero.
                if (_conquestInfo.max_wave > 0)
                    rate = (float)hp / (float)_conquestInfo.max_wave;
                _hpGage.fillAmount = rate;
            }
        }
    }

    /// <summary>
    /// ボタン設定
    /// </summary>
    private void SetButtons()
    {
        // Result screens only ever show OK or Close with a message, and never the attack buttons.
        if (_isResult)
        {
            if (_baseState == (int) User_conquestMap.ConquestStatus.WIN_BATTLE)
            {   // 攻略済
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "この敵拠点は攻略済みです！\n夜が明けたら、残りの敵拠点も撃破しましょう！";
                }
                else
                {
                    _txtLabel.text = "この敵拠点は攻略済みです！\n別の部隊で、残りの敵拠点を攻撃しよう！";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.COMMANDER_BREAK)
            {	// 夜間休戦・ターン終了
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "夜間のため休戦中です。\n夜が明けるまでお待ちください。";
                }
                else
                {
                    _txtLabel.text = "この敵拠点の行動ターンが終了しました。\n別の部隊で、残りの敵拠点を攻撃しよう！";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.PRE_BATTLE)  // 出現確定
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                string info = "全ての敵拠点を攻略後、出撃が可能になります。\n";
                info += "敵拠点に出撃中の部隊も選択可能です。";
                _txtLabel.text = info;
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.REMAIN_BLAVE)
            {	//	討伐完了
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text =
                        "全ての敵拠点での戦闘が終了しました。";
                }
                else
                {
                    _txtLabel.text =
                        "全ての敵拠点での戦闘が終了しました。";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else
            {
                // Any other state on a result screen shows only the close button, without a
                // message box.
                _btnClose.gameObject.SetActive(true);
                _btnOK.gameObject.SetActive(false);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
        }
        else
        {
            // Only states where battle is possible, before battle or help requested, show the
            // attack info, the caution and both attack buttons with the close button.
            if (_baseState == (int) User_conquestMap.ConquestStatus.BEFORE_BATTLE ||
                _baseState == (int) User_conquestMap.ConquestStatus.HELP_REQUIST)
            {
                _btnClose.gameObject.SetActive(true);
                _btnOK.gameObject.SetActive(false);
                
                _attackInfoBase.gameObject.SetActive(true);
                _nullCaution.SetActive(true);
                _txtBox.SetActive(false);
                _txtLabel.enabled = false;
                _btnRushSelect.cachedGameObject.SetActive(true);
                _btnFullAttack.cachedGameObject.SetActive(true);

                // ブレイブ以内にブレイブが０の場合は通常攻撃ボタンを押せなくする
                if (DataManager.conquest.isbraveryTime)
                {
                    // During bravery time the normal attack button is disabled and greyed, but the
                    // full attack button stays enabled.
                    _btnRushSelect.isEnabled = false;
                    _btnAttackBase.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    _txtNormalAttack.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
                }
                else
                {
                    _btnRushSelect.isEnabled = true;
                    _btnAttackBase.color = new Color(0.866f, 0.866f, 0.866f, 1.0f);
                    _txtNormalAttack.color = new Color( 1f, 1f, 1f, 1.0f );
                }

                // Rare bases say any character may sortie; other bases warn that deployed
                // characters cannot go to other bases.
                if (_conquestInfo.rare)
                {
                    _cautionText.text = "この拠点はどのキャラクターでも出撃することができます";
                }
                else
                {
                    _cautionText.text = "出撃中のキャラクターは他の敵拠点に出撃することができなくなります";
                }
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.NEXT_BATTLEROAD)
            {
                _btnClose.gameObject.SetActive( true );
                _btnOK.gameObject.SetActive( false );
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(false);
                _txtLabel.enabled = false;
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.WIN_BATTLE)
            {   // 攻略済
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "この敵拠点は攻略済みです！\n夜が明けたら、残りの敵拠点も撃破しましょう！";
                }
                else
                {
                    _txtLabel.text = "この敵拠点は攻略済みです！\n別の部隊で、残りの敵拠点を攻撃しよう！";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.COMMANDER_BREAK)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "夜間のため休戦中です。\n夜が明けるまでお待ちください。";
                }
                else
                {
                    _txtLabel.text = "この敵拠点の行動ターンが終了しました。\n別の部隊で、残りの敵拠点を攻撃しよう！";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.PRE_BATTLE)  // 出現確定
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                string info = "全ての敵拠点を攻略後、出撃が可能になります。\n";
                info += "敵拠点に出撃中の部隊も選択可能です。";
                _txtLabel.text = info;
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else if (_baseState == (int) User_conquestMap.ConquestStatus.REMAIN_BLAVE)
            {	//	討伐完了
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);
                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text =
                        "全ての敵拠点での戦闘が終了しました。";
                }
                else
                {
                    _txtLabel.text =
                        "全ての敵拠点での戦闘が終了しました。";
                }
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
            else
            {
                // Unknown states outside result screens show neither OK nor close.
                _btnClose.gameObject.SetActive( false );
                _btnOK.gameObject.SetActive( false );
                
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _btnRushSelect.cachedGameObject.SetActive(false);
                _btnFullAttack.cachedGameObject.SetActive(false);
            }
		}

        // Every button layout ends unlocked, so the choice guard does not survive a refresh.
        _decided = false;
    }
    

    /// <summary>
    /// 選択
    /// </summary>
    private void SelectBattleEntry()
    {
        // Returns without effect if a choice was already made. Otherwise it plays the confirm
        // sound, locks the window and reports ExecAttack.
        if( _decided )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
        _decided = true;

        // Without a callback, the target is registered with mode 0 before the parent is messaged,
        // so the parent sees the updated target when it handles the message.
        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            // 戦闘実行に行く際に実際の拠点データを上限MAXで上書きしておく
            DataManager.conquest.execConquestTarget( _conquestInfo, 0 );

            // SendMessage calls the method named "selectCommand" on the parent's components with
            // the choice as its argument.
            _parentObj.SendMessage( "selectCommand",
                                   PanelConquestWindow.ConquestWindowSelectType.ExecAttack );
        }
        else
        {
            ConquestWindowSelectType type = PanelConquestWindow.ConquestWindowSelectType.ExecAttack;
            _callback.Invoke(type);
        }
    }

    /// <summary>
    /// フル攻撃呼び出し
    /// </summary>
    private void SelectFullAttack()
    {
        if( _decided )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE( "SE_FIX_SPECIAL" );
        _decided = true;

        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            // Full attack is the only path here that registers the target with mode 1; the other
            // paths use 0.
            DataManager.conquest.execConquestTarget( _conquestInfo, 1 );

            _parentObj.SendMessage( "selectCommand",
                                   PanelConquestWindow.ConquestWindowSelectType.FullAttack );
        }
        else
        {
            ConquestWindowSelectType type = PanelConquestWindow.ConquestWindowSelectType.FullAttack;
            _callback.Invoke(type);
        }
    }

    /// <summary>
    /// 休戦呼び出し
    /// </summary>
    private void SelectEscape()
    {
        // Reports Escape through the same lock, register and message sequence as the attack
        // choices.
        if( _decided )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
        _decided = true;

        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            DataManager.conquest.execConquestTarget( _conquestInfo, 0 );

            _parentObj.SendMessage( "selectCommand",
                                   PanelConquestWindow.ConquestWindowSelectType.Escape );
        }
        else
        {
            ConquestWindowSelectType type = PanelConquestWindow.ConquestWindowSelectType.Escape;
            _callback.Invoke(type);
        }
    }

    /// <summary>
    /// ブレイブ回復モード呼び出し
    /// </summary>
    private void SelectCharge()
    {
        if( _decided )
        {
            return;
        }

        // Reports Wait through the callback or the parent message.
        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            DataManager.conquest.execConquestTarget( _conquestInfo, 0 );

            _parentObj.SendMessage( "selectCommand",
                                   PanelConquestWindow.ConquestWindowSelectType.Wait );
        }
        else
        {
            ConquestWindowSelectType type = PanelConquestWindow.ConquestWindowSelectType.Wait;
            _callback.Invoke(type);
        }
    }

    /// <summary>
    /// 拠点説明表示呼び出し
    /// </summary>
    private void ShowInfomation()
    {
        // Locks the window, then shows the base name and its full info text in a common dialog.
        // The dialog's callback unlocks the window again.
        if (_decided)
        {
            return;
        }
        _decided = true;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        CreateCommonDialog();
        // The callback returns early if this window has been destroyed. Otherwise it clears
        // _decided, plays a touch sound on a true result, then dismisses the dialog and drops the
        // reference so the next CreateCommonDialog builds a new one.
        _commonDialog.SetCommonDialog(result =>
        {
            DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
            if( this == null )
            {
                return;
            }

            // Unlocks the window whatever button closed the dialog, because viewing info is not a
            // final choice.
            _decided = false;
            if (result == true)
            {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            }

            if (_commonDialog != null)
            {
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }
        },
                               PanelCommonDialog.TitleType.CommonBase,
                               _conquestInfo.name, _conquestInfo.info, true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    private void Close()
    {
        if( _decided )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
        _decided = true;

        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            DataManager.conquest.execConquestTarget( _conquestInfo, 0 );

            _parentObj.SendMessage( "selectCommand",
                                   PanelConquestWindow.ConquestWindowSelectType.Close );
        }
        else
        {
            _callback.Invoke(PanelConquestWindow.ConquestWindowSelectType.Close);
        }
    }

    /// <summary>
    /// TweenのPlayFinishedイベントハンドラ
    /// </summary>
    private void TweenEnd()
    {
		// Clears _isPlayingTween after every tween; only the end of a backward play, from Dismiss,
		// hides or destroys anything.
		_isPlayingTween = false;

        if( _tweener.direction == AnimationOrTween.Direction.Forward ){
        }
        else
        {
            // The flag set by Dismiss decides between destroying the window and only hiding the
            // panel and disabling the touch block so it can be reused.
            if( _destroyOnDismiss )
            {
                DestroyWindow();
            }
            else
            {	
				_panelWindow.SetActive( false );
				_touchBlock.enabled = false;
            }
        }
    }

    /// <summary>
    /// 部隊構成選択
    /// </summary>
    private void SelectParty()
    {
        // Opens party formation for this base's deck, unless a choice is already locked.
        if (_decided)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		// Sets the static party fields before ChangeSequence, so the "Party" sequence can read the
		// conquest flag and the target deck.
		SeqParty._isConquestParty = true;
        SeqParty._targetPartyIdx = (int)_conquestInfo.deck_id;	// 戦争惑星用の部隊構成IDを設定する
        SequenceManager.ChangeSequence("Party");
    }

    /// <summary>
    /// 回復アイテムを使用した場合のメソッド
    /// </summary>
    private void SelectUseItem()
    {
        // Clears PanelAreaMap._setRouteOpenEffect and reports UseItem through the callback or the
        // parent message.
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        PanelAreaMap._setRouteOpenEffect = false;

        if (_callback == null)
        {	// 拠点選択ウィンドウから呼ばれたとき
            DataManager.conquest.execConquestTarget( _conquestInfo, 0 );

            _parentObj.SendMessage( "selectCommand", 
				PanelConquestWindow.ConquestWindowSelectType.UseItem );
        }
        else
        {
            _callback.Invoke(PanelConquestWindow.ConquestWindowSelectType.UseItem);
        }
    }

    /// <summary>
    /// 共通ダイアログ生成
    /// </summary>
    private void CreateCommonDialog()
    {
        // The dialog parent is found by the name "Null_CommonDialog" once and cached for later
        // dialogs.
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        // At most one dialog is held at a time: an existing _commonDialog is reused, so callers
        // must null it after dismissing it to get a new one.
        if (_commonDialog == null)
        {
            // Loads the common panel prefab from Resources and adds it as a child of the dialog
            // parent, then keeps its PanelCommonDialog component.
            GameObject work = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = work.GetComponent<PanelCommonDialog>();
        }
    }
}
