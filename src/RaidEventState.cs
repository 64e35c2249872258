/*
 * Fills a raid event panel: the event name, squeezed to fit a width limit, the number of bosses
 * defeated, how many more defeats earn the next reward, and that reward's icon. Initialize stores
 * the owner, gets the texture loader and blank icon, and draws the first state. Update then shows
 * a time-out notice once server time reaches the raid close time, and before that keeps refreshing
 * the defeat info. SelectViewInfo opens a web dialog with raid info, and Refresh unloads textures
 * held by the loader.
 */
using UnityEngine;

public class RaidEventState : MonoBehaviour
{
    // インスペクターからの設定項目
    public UILabel _txtRaidEventName;
    public GameObject _timeOutInfo;

    // 参照しているパッドの外側にあるもの
    public UILabel _txtDefeatBossNum;   // レイドボス討伐数

    public UILabel _txtItemGetInfo;     // レイドボス討伐数、あとｘｘ体で報酬

    public GameObject _beatInfo;     // レイドボス討伐数、報酬情報のベース、開催中イベントでない場合はオフになる
    public CommonItemIcon _commonItemIcon;
    public GameObject _nullNextEnable;      // 次で報酬がもらえる場合に、出るアイテム
    public GameObject _nullNextDisable;     // 次で報酬がもらえない場合に、出るモノ

    /// <summary>
    /// Starts at 0, which also means no next reward, so data with next 0 does not redraw the reward
    /// objects; Initialize has already set them to the no-reward state.
    /// </summary>
    public int _curNext;
    private readonly float _maxTitleWidth = 305;

    private GameObject _owner;
    private CardResourceManager _texManager;
    private Texture2D _dummyIcon;

    void Start()
    {
        _timeOutInfo.SetActive( false );
    }

    void Update()
    {
        // After the close time the defeat info stops updating, and nothing in this class hides the
        // time-out notice again.
        if( DataManager.getServerTime() >= DataManager.gameinfo.raid.close )
        {
            if( !_timeOutInfo.activeSelf )
            {
                _timeOutInfo.SetActive( true );
            }
        }
        else
        {
            if( DataManager.raid != null && DataManager.raid.defeatInfo != null )
            {
                setDefeatBonus();
            }
        }
    }

    private void setDefeatBonus()
    {
        // Capped for display: 1234 defeats show as 999.
        _txtDefeatBossNum.text = Mathf.Min( 999, DataManager.raid.defeatInfo.smash ) + "体";

        // A next value of 0 or less means there is no further reward, so the remaining-count label
        // is cleared.
        if( DataManager.raid.defeatInfo.next > 0 )
        {
            // Remaining defeats, e.g. next 50 and smash 42 give 8, capped at 99.
            _txtItemGetInfo.text = Mathf.Min( 99, DataManager.raid.defeatInfo.next - DataManager.raid.defeatInfo.smash ) + "体";
        }
        else
        {
            _txtItemGetInfo.text = string.Empty;
        }

        // 現在のnextが変更したら、アイテムの更新
        if( _curNext != DataManager.raid.defeatInfo.next )
        {
            _curNext = DataManager.raid.defeatInfo.next;

            // nextがあれば、アイテムを表示
            if( DataManager.raid.defeatInfo.next > 0 )
            {
                _nullNextEnable.SetActive( true );
                _nullNextDisable.SetActive( false );

                ItemDetail itemInfo = DataManager.raid.defeatInfo.next_reward;
                // Uses _texManager and _dummyIcon, so this needs Initialize to have run first.
                _commonItemIcon.Initialize( itemInfo.type, itemInfo.id, _texManager, _dummyIcon );
            }
            else
            {
                _nullNextEnable.SetActive( false );
                _nullNextDisable.SetActive( true );
            }
        }
    }


    // その他オブジェクトから設定されるもの
    public void Initialize( GameObject owner, string eventName )
    {
        _owner = owner;
        _texManager = gameObject.GetComponent<CardResourceManager>();
        _dummyIcon = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;
        _nullNextEnable.SetActive( false );
        _nullNextDisable.SetActive( true );
        _txtItemGetInfo.text = string.Empty;

        //////////////// ここからはOFFになっているかもしれない

        if( DataManager.raid.defeatInfo != null )
        {
            _beatInfo.SetActive( true );
            setDefeatBonus();
        }
        else
        {
            _beatInfo.SetActive( false );
        }

        //////////////// ここからは最初から設定すれば良い情報

        _txtRaidEventName.text = eventName;

        // Multiplies the printed width by the y scale to get the on-screen width and shrinks only
        // x when that exceeds 305. For example, width 30.5 at y scale 20 gives 610, so x becomes
        // 20 × 305 / 610 = 10.
        Vector2 preferredSize = _txtRaidEventName.font.CalculatePrintedSize( eventName, true, UIFont.SymbolStyle.None );
        Vector3 scale = _txtRaidEventName.cachedTransform.localScale;
        float nextSizeX = scale.y * (float)preferredSize.x;

        if( nextSizeX > _maxTitleWidth )
        {
            scale.x = scale.y * ( _maxTitleWidth / nextSizeX );
        }
        else
        {
            scale.x = scale.y;
        }

        _txtRaidEventName.cachedTransform.localScale = scale;
    }

    private void SelectViewInfo()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

        GameObject obj = Instantiate( Resources.Load( "2D/Prefab/Common/Panel_Web" ) ) as GameObject;
        obj.name = "Panel_Web";

        PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();
        webDialog.SetWebViewDialog((sel) =>
        {
            DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );

            // The callback can run after this component has been destroyed; Unity's overloaded
            // null check then skips the dismiss.
            if( this== null )
            {
                return;
            }

            webDialog.Dismiss(true);
            DataManager.session.setNewsShown();
        }, "【レイドボスイベント情報】", DataManager.accessor.getWebURL( "web/raid" ) );
    }

    public void Refresh()
    {
        if( _texManager != null )
        {
            _texManager.UnloadResouces( 0, true );
        }
    }
}
