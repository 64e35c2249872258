/*
 * Draws one raid boss entry from a RaidInfo. InitRaidItem stores the texture manager, parent and
 * info, puts a dummy icon in place, fills the name, level and HP, and picks either the defeated
 * layout or the live layout. It then picks the normal or the anger (Coop) root. Update swaps in
 * the real icon once the texture manager can supply it, and for undefeated bosses it refreshes the
 * countdown through setTime. InitRaidItem must run first, because Update reads _raidInfo and
 * _texManager.
 */
using UnityEngine;

/// <summary>
/// One entry in the raid boss list; each visual element exists twice (indices 0 and 1) and both
/// copies are always written together.
/// </summary>
public class RaidListItem : MonoBehaviour
{
    /// <summary>
    /// Normal and Coop are used as indices into _nullRaidRoot, and anger bosses show the Coop root.
    /// </summary>
    enum RaidType
    {
        Normal,
        Coop,

        Max,
    }

    /// <summary>
    /// Set by InitRaidItem and handed back to the parent unchanged when the entry is tapped.
    /// </summary>
    public RaidInfo _raidInfo;

    public GameObject[] _nullRaidRoot;

    public UILabel[] _bossName;
    public UILabel[] _discoverer;
    public UILabel[] _bossLv;
    public UILabel[] _timeLeft;
    public UILabel[] _txtTimeState;
    public UIFilledSprite[] _hpGage;
    public UILabel[] _txtHP;
    public UILabel[] _txtEndInfo;
    public UISprite[] _endInfoBase;
    public UITexture[] _iconTex;
    public UISprite[] _baseSprite;

    public UILabel _labelComboNum;
    public UILabel _labelComboAtk;
    public UILabel _labelSoulNum;

    private GameObject _parentObj;
    private MapTextureManager _texManager;

    private string _iconTexName;
    /// <summary>
    /// Stays true while the real boss icon is still pending, so Update keeps polling the texture
    /// manager for it.
    /// </summary>
    private bool _setIcon;

    /// <summary>
    /// Only _baseSprite[0] ever gets these frame names; the second copy keeps its own sprite.
    /// </summary>
    private readonly string _activeFrame = "raid_gui_list_01";
    private readonly string _finishedFrame = "raid_gui_list_02";

    /// <summary>
    /// Red marks the base of a reward-claim entry and blue marks a delete or history entry.
    /// </summary>
    private readonly Color _colorBlue = new Color( 0.314f, 0.176f, 1.0f, 1.0f );
    private readonly Color _colorRed = new Color( 1.0f, 0.098f, 0.784f, 1.0f );

    private readonly Color _txtColOutline = new Color( 0.047f, 0.000f, 0.54f, 1.0f );
    private readonly Color _txtCol = new Color( 0.85f, 0.86f, 0.95f, 1.0f );

    void Awake()
    {
        _setIcon = false;
    }

    void Update()
    {
        // これはテクスチャがNGUIのバグで重くなってしまうから。
        // 起動時のメモリチェックでも回避できなかった
        if( _setIcon )
        {
            // Returns null until the icon is available, which leaves _setIcon set so the lookup is
            // retried next frame.
            Texture2D tex = _texManager.GetIconTexture( _iconTexName );
            if( tex != null )
            {
                for( int i = 0; i < 2; ++i )
                {
                    // Disable and re-enable around the texture swap so NGUI rebuilds the widget
                    // with the new texture.
                    _iconTex[ i ].enabled = false;
                    _iconTex[ i ].mainTexture = tex;
                    _iconTex[ i ].enabled = true;
                }

                // Cleared only after a texture was applied, so a load that is slow to arrive is
                // still picked up later.
                _setIcon = false;
            }
        }

        // Smashed entries keep the fixed state set in InitRaidItem; only live ones tick the
        // countdown.
        if( !_raidInfo.smashed )
        {
            setTime();
        }
    }

    // 情報から表示を設定
    public void InitRaidItem( MapTextureManager mapTexManager, GameObject parent, RaidInfo info )
    {
        _texManager = mapTexManager;
        _parentObj = parent;
        _raidInfo = info;

        BossParam bossparam = info.boss_param;

        // An empty name here means no real icon exists, and the dummy set below stays in place.
        _iconTexName = _texManager.GetIconTexName( bossparam.boss_eneid );

        for( int i = 0; i < 2; ++i )
        {
            _iconTex[ i ].enabled = false;
            _iconTex[ i ].mainTexture = _texManager.GetDummyIconTex();
            _iconTex[ i ].enabled = true;
        }

        // 下でIconがつくので、ダミーアイコンは見えなくなります
        if( _iconTexName.Length <= 0 )
        {
            // Nothing will replace the dummy icon, so Update never polls for one.
            _setIcon = false;
        }
        else
        {
            _setIcon = true;
        }


        // discoverer_nameがnull
        string name_str = "発見者不明";
        // A null discoverer name falls back to the unknown-discoverer label.
        if( info.discoverer_name != null )
        {
            name_str = info.discoverer_name;
        }


        for( int i = 0; i < 2; ++i )
        {
            _discoverer[ i ].text = "発見者: " + name_str;
            // Anger bosses get a prefix on the boss name; the same isAnger check also selects the
            // Coop root further down.
            if( _raidInfo.isAnger() )
            {
                _bossName[ i ].text = "暴走" + info.boss_param.name;
            }
            else
            {
                _bossName[ i ].text = info.boss_param.name;
            }
            _bossLv[ i ].text = "Lv:" + info.boss_param.lv.ToString();
            // The timer label is shown by default, and the smashed branch hides it again.
            _timeLeft[ i ].cachedGameObject.SetActive( true );
        }

        // Defeated boss: the local player gets a reward button only if their uid is in the
        // attacker list; otherwise the entry can only be deleted.
        if( info.smashed )
        {
            // 討伐されていた場合
            bool isJoin = false;

            // attacker is null-checked here, as in setTime.
            if( info.attacker != null )
            {
                foreach( var attacker in info.attacker )
                {
                    if( DataManager.session.uid == attacker.uid )
                    {
                        isJoin = true;
                        break;
                    }
                }
            }

            for( int i = 0; i < 2; ++i )
            {
                // A defeated boss always shows zero HP, right-aligned to width 5: with hpMax 1200
                // the label reads "    0/ 1200".
                _txtHP[ i ].text = string.Format( "{0,5}/{1,5}", 0, info.boss_param.hpMax );
                _hpGage[ i ].fillAmount = 0.0f;
                _timeLeft[ i ].cachedGameObject.SetActive( false );

                // 討伐済み
                _endInfoBase[ i ].cachedGameObject.SetActive( true );
                _txtEndInfo[ i ].cachedGameObject.SetActive( true );

                if( isJoin )
                {
                    _endInfoBase[ i ].color = _colorRed;
                    _txtEndInfo[ i ].text = "報酬を受け取る";

                    _txtTimeState[ i ].cachedGameObject.SetActive( false );
                }
                else
                {
                    _endInfoBase[ i ].color = _colorBlue;
                    _txtEndInfo[ i ].text = "履歴を削除";

                    // ここは討伐失敗時に表示
                    _txtTimeState[ i ].cachedGameObject.SetActive( true );
                    _txtTimeState[ i ].text = "未参加";
                    _txtTimeState[ i ].effectColor = _txtColOutline;
                    _txtTimeState[ i ].color = _txtCol;

                }
            }

            // Participants keep the active frame so their reward entry looks live, and everyone
            // else gets the finished frame.
            if( isJoin )
            {
                _baseSprite[ 0 ].spriteName = _activeFrame;
            }
            else
            {
                _baseSprite[ 0 ].spriteName = _finishedFrame;
            }
        }
        else
        {
            // 未討伐の場合
            float gageRate = (float)info.boss_param.hp / (float)info.boss_param.hpMax;

            for( int i = 0; i < 2; ++i )
            {
                _txtHP[ i ].text = string.Format( "{0,5}/{1,5}", info.boss_param.hp, info.boss_param.hpMax );
                // The fill is the current HP share of max, e.g. hp 300 of hpMax 1200 gives 0.25.
                _hpGage[ i ].fillAmount = gageRate;
            }

            // Also hides the end-info and state labels and sets the active frame while time
            // remains.
            setTime();
        }

        if( info.isAnger() )
        {
            _nullRaidRoot[ (int)RaidType.Normal ].SetActive( false );
            _nullRaidRoot[ (int)RaidType.Coop ].SetActive( true );

            // Combo count, attack bonus and mana come straight from the RaidInfo fields.
            _labelComboNum.text = info.combo_num + "コンボ中！";
            _labelComboAtk.text = "味方の攻撃力＋" + info.anger_strength + "％ マナ＋" + info.anger_preset_mana_num;

            int useSoul = 0; // サーバー計算になったので0にしておく
            _labelSoulNum.text = "参加者全員報酬確定！仲間と倒せ！（[00aa00]消費ソウル" + (useSoul) + "[-]）";
        }
        else
        {
            _nullRaidRoot[ (int)RaidType.Normal ].SetActive( true );
            _nullRaidRoot[ (int)RaidType.Coop ].SetActive( false );
        }
    }

    // 表示中の情報を残り時間を更新
    private void setTime()
    {
        // Seconds left by server time; e.g. 3725 shows 01:02:05.
        int timeleft = _raidInfo.validtime - DataManager.getServerTime();

        // 制限時間内
        if( timeleft >= 0 )
        {
            // Hours are not wrapped at 24, so 90000 seconds shows 25:00:00.
            int timeleft_h = timeleft / 3600;
            int timeleft_m = timeleft / 60 % 60;
            int timeleft_s = timeleft % 60;

            for( int i = 0; i < 2; ++i )
            {
                _timeLeft[ i ].cachedGameObject.SetActive( true );

                _timeLeft[ i ].text = string.Format(
                     "残り時間 {0:D2}:{1:D2}:{2:D2}",
                     timeleft_h, timeleft_m, timeleft_s );

                _endInfoBase[ i ].cachedGameObject.SetActive( false );
                _txtEndInfo[ i ].cachedGameObject.SetActive( false );

                _txtTimeState[ i ].cachedGameObject.SetActive( false );
            }

            // Restores the active frame on every tick while time remains.
            _baseSprite[ 0 ].spriteName = _activeFrame;
        }
        else if( _timeLeft[ 0 ].cachedGameObject.activeSelf ||
                 _timeLeft[ 1 ].cachedGameObject.activeSelf )
        {
            // 制限時間オーバー

            // これは表示が変わらないと無駄(たまに通るかも)
            bool isJoin = false;
            // Same participation check as in InitRaidItem: a match on the session uid in the
            // attacker list.
            if( _raidInfo.attacker != null )
            {
                foreach( var attacker in _raidInfo.attacker )
                {
                    if( DataManager.session.uid == attacker.uid )
                    {
                        isJoin = true;
                        break;
                    }
                }
            }

            for( int i = 0; i < 2; ++i )
            {
                // Hiding both timer labels makes the else-if condition false on later frames, so
                // this time-out layout is built only once.
                _timeLeft[ i ].cachedGameObject.SetActive( false );

                // 時間切れ
                _endInfoBase[ i ].cachedGameObject.SetActive( true );
                _endInfoBase[ i ].color = _colorBlue;

                _txtTimeState[ i ].cachedGameObject.SetActive( true );
                _txtEndInfo[ i ].cachedGameObject.SetActive( true );

                // A participant sees a red time-out notice with a history button, and a
                // non-participant sees not-joined with a delete button.
                if( isJoin )
                {
                    _txtTimeState[ i ].text = "時間切れ";
                    _txtTimeState[ i ].effectColor = Color.black;
                    _txtTimeState[ i ].color = Color.red;
                    _txtEndInfo[ i ].text = "履歴を確認";
                }
                else
                {
                    _txtTimeState[ i ].text = "未参加";
                    _txtTimeState[ i ].effectColor = _txtColOutline;
                    _txtTimeState[ i ].color = _txtCol;
                    _txtEndInfo[ i ].text = "履歴を削除";
                }
            }
            // Marks the entry as finished once its time has run out.
            _baseSprite[ 0 ].spriteName = _finishedFrame;
        }
    }

    /// <summary>
    /// Deactivate before destroying so the entry disappears this frame; NGUITools.Destroy removes
    /// it at the end of the frame.
    /// </summary>
    public void DestroyItem()
    {
        gameObject.SetActive( false );
        NGUITools.Destroy( gameObject );
    }

    public void BringIn()
    {
        // Only toggles visibility and keeps all state. Update does not run while the entry is
        // inactive, but the countdown is recomputed from server time, so it is correct again on
        // reactivation.
        gameObject.SetActive( true );
    }
    public void Dismiss()
    {
        gameObject.SetActive( false );
    }

    // 選択されたとき
    private void Execute()
    {
        // Reached by message when the entry is tapped.
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        // Hands the boss icon shown on this entry to the texture manager before notifying the
        // parent, so the next screen can use it.
        _texManager.SetSelectedQuestIcon( (Texture2D)_iconTex[ 0 ].mainTexture );
        // The parent receives the RaidInfo object itself, not a copy made here.
        _parentObj.SendMessage( "SelectRaid", _raidInfo );
    }
}
