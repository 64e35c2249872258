/*
 * Drives a header button that shows the raid boss count, the player's soul amount as a stretched
 * bar, and a countdown to the next soul recovery, all read from DataManager each frame. Initialize
 * resets the cached values and runs Update once so the display is right straight away. Update
 * refreshes the soul display, makes the button touchable only outside the raid town, and switches
 * between active and inactive mode depending on whether raid rooms or events exist. The cached
 * fields let UpdateRaidSoulInfo rewrite the labels only when a value changes.
 */
using UnityEngine;

public class RaidBossIcon : MonoBehaviour
{
    /// <summary>
    /// Used as indexes into _nullSwitch, so the inspector array must follow this order.
    /// </summary>
    private enum SwitchType
    {
        On,
        Off,
        CantTouch,
    }

    // インスペクターから設定するもの
    public GameObject[] _raidEffect;
    public GameObject _nullBossCounter;
    public UILabel _txtBossCount;
    public Transform _soulIcon;
    public UILabel _restTime;
    public GameObject[] _nullSwitch;
    public Animation _animation;

    // 外から設定するもの
    private GameObject _parentObj;
    private UIButton _buttonIcon;

    // フラグ管理
    private int _curSoulNum;
    private int _soulFillTime;
    private int _curBossNum;
    /// <summary>
    /// Horizontal scale for one soul; three souls give an x scale of 78.
    /// </summary>
    private readonly float _soulSize = 26.0f;
    private readonly float _soulPosY = 17.0f;
    private bool _isInactiveMode;

    void Awake()
    {
        _buttonIcon = gameObject.GetComponent<UIButton>();

        // Sentinel values that differ from normal soul counts and fill times, so the first
        // UpdateRaidSoulInfo redraws both.
        _curSoulNum = -1;
        _soulFillTime = -1;
        _curBossNum = 0;
        _isInactiveMode = false;
    }

    ////////////////////////////////////////////////////////////////////////
    //  公開関数
    ////////////////////////////////////////////////////////////////////////

    // ヘッダーが作られたときに呼ばれる
    public void Initialize( GameObject parent )
    {
        // Activates the object first, because UpdateRaidSoulInfo and SetButtonActive return early
        // while it is inactive.
        ShowButton( true );

        _parentObj = parent;
        _curSoulNum = -1;
        _soulFillTime = -1;
        _nullBossCounter.SetActive( false );
        _curBossNum = 0;

        SetButtonActive( true );
        UpdateRaidSoulInfo();
        if( DataManager.raid!=null )
        {
            bool listEnable = DataManager.raid.listEnable;
            SetInactiveMode( !listEnable );
        }
        // Runs one frame of logic at once, so the switches and button state match the data before
        // Unity's next Update.
        Update();
    }

    ////////////////////////////////////////////////////////////////////////
    //  Unity関数
    ////////////////////////////////////////////////////////////////////////

    void Update()
    {
        UpdateRaidSoulInfo();

        // While a transition is waiting, the button and switch state stay as they are and only the
        // soul info updates.
        if( SequenceManager.GetTransitionState() != LoadingTransition.TransitionState.WaitTransition )
        {
            bool isRaidTown = SeqMap.isRaidTown;
            SetButtonActive( !isRaidTown );

            // Active mode when raid rooms are listed or at least one raid event exists; otherwise
            // inactive, where CantTouch replaces Off inside the raid town.
            if( DataManager.raid.listEnable || (DataManager.raid.raidEventList!=null && DataManager.raid.raidEventList.Length>0))
            {
                SetInactiveMode( false );
                _nullSwitch[(int)SwitchType.On].SetActive( true );
                _nullSwitch[(int)SwitchType.Off].SetActive( false );
                _nullSwitch[(int)SwitchType.CantTouch].SetActive( false );
            }
            else
            {
                SetInactiveMode( true );
                _nullSwitch[(int)SwitchType.On].SetActive( false );
                _nullSwitch[(int)SwitchType.Off].SetActive( !isRaidTown );
                _nullSwitch[(int)SwitchType.CantTouch].SetActive( isRaidTown );
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////
    //  内部関数
    ////////////////////////////////////////////////////////////////////////

    // 現在時刻、ソウル情報などを更新
    public void UpdateRaidSoulInfo()
    {
        // While hidden, the cached values go stale until the object is shown again.
        if( !gameObject.activeSelf )
            return;


        // 討伐ボス数
        if( !_isInactiveMode )
        {
            // The boss count updates only in active mode; SetInactiveMode(true) has already hidden
            // the counter and reset _curBossNum to 0.
            int nextBoss = DataManager.raid.numBoss;

            if( _curBossNum != nextBoss )
            {
                // A count of zero hides the counter instead of showing 0.
                if( nextBoss==0 )
                {
                    _nullBossCounter.SetActive( false );
                }
                else
                {
                    _nullBossCounter.SetActive( true );
                    _txtBossCount.text = nextBoss.ToString();
                }

                _curBossNum = nextBoss;
            }
        }

        // ソウル情報
        int curSoul = DataManager.user.player.powerNow;
        int soulFillTime = DataManager.user.player.powerFillTime;

        // 現在のソウル数が変更していた場合は、更新
        if( curSoul!=_curSoulNum )
        {
            // Zero or negative souls hide the bar entirely.
            if( curSoul > 0 )
            {
                _soulIcon.gameObject.SetActive( true );

                // ソウル数に合わせて横幅を調整
                float nextSize = _soulSize * curSoul;

                // Only x is stretched, so y and z keep their inspector values.
                Vector3 size = _soulIcon.localScale;
                size.x = nextSize;
                _soulIcon.localScale = size;
            }
            else
            {
                _soulIcon.gameObject.SetActive( false );
            }

            _curSoulNum = curSoul;
        }

        // 経過時間が変化していたら、更新
        if( soulFillTime!=_soulFillTime )
        {
            // In active mode a non-positive fill time leaves the label as it was.
            if( soulFillTime<=0 )
            {
                // 一応の苦肉のコードだが、有効リスト外ルームに
                // いるときはタイマー計算が入るので、ON/OFFで分ける
                if( _isInactiveMode )
                {
                    _restTime.text = "--:--";
                }
            }
            else
            {
                // 残り時間を分、秒の形に変換
                int sec = ( (int)soulFillTime )%DataManager.config.power_recover;
                if( sec == 0 )
                {
                    sec = DataManager.config.power_recover;
                }
                int nextMin = sec / 60;
                int nextSec = sec % 60;
                // Minutes are right-aligned to width 2 and seconds zero-padded, so 50 seconds
                // prints as " 0:50" and 300 as " 5:00".
                _restTime.text = string.Format( "{0,2}:{1:D2}", nextMin, nextSec );
            }

            _soulFillTime = soulFillTime;
        }
    }

    // ボタンの表示、非表示
    public void ShowButton( bool show )
    {
        // Skips SetActive when the object is already in the requested state.
        if( gameObject.activeSelf==show )
            return;

        gameObject.SetActive( show );
    }

    // ボタンのタッチ可能/不可能
    private void SetButtonActive( bool active )
    {
        if( !gameObject.activeSelf )
            return;

        // Does nothing when the UIButton already has the requested state.
        if( _buttonIcon.isEnabled == active )
            return;


        _buttonIcon.isEnabled = active;
    }


    // DataManager.raid.listEnable!=false　の状態でタイマーなどを表示
    private void SetInactiveMode( bool inactive )
    {
        // タイマーの表示をはじめに決定しておかないと、
        // 経過時間が変わらない(一回回復した)場合にうまく表示できない
        int soulFillTime = DataManager.user.player.powerFillTime;
        // Without this, a fill time already at zero would keep showing an old countdown, because
        // UpdateRaidSoulInfo sees no change.
        if( soulFillTime<=0 )
            _restTime.text = "--:--";

        if( inactive )
        {
            _nullBossCounter.SetActive( false );
            _curBossNum = 0;
        }

        // 表示状態に合わせて、エフェクトの表示、フラグチェンジ
        if( _buttonIcon.isEnabled )
        {
            // The effect shows only when the button is touchable and the mode is active, so
            // SetButtonActive must run before this call, as it does in Initialize and Update.
            _raidEffect[1].SetActive( !inactive );
        }
        else
        {
            _raidEffect[1].SetActive( false );
        }

        if( !inactive )
        {
            _animation.Play();
        }
        else
        {
            _animation.Stop();
            // Stopping alone leaves the frame the animation had reached; sampling time 0 returns
            // the object to the clip's first pose.
            _animation.clip.SampleAnimation( gameObject, 0.0f );
        }

        _isInactiveMode = inactive;
    }

    private void Select()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
        PanelAreaMap._setRouteOpenEffect = false;

        // A parent without a SelectRaidBoss handler ignores the message. _parentObj is set only by
        // Initialize.
        _parentObj.SendMessage( "SelectRaidBoss", SendMessageOptions.DontRequireReceiver );
    }
}
