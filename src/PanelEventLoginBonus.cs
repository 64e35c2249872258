/*
 * Builds the event login bonus popup from the session's event bonus data. Initialize fills the
 * date labels and adds one large text row for the first current bonus and small rows for the rest.
 * It then sizes the background and item area to the number of rows, shows the next bonus if there
 * is one, and fetches the character texture from the asset bundle cache or polls for it in a
 * coroutine. BringIn must follow Initialize to slide the panel in and listen for taps; a tap or
 * Android back after the one-second guard calls the callback once. Dismiss plays the tween back,
 * and TweenEventReceiver destroys the object if that was requested.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shows one reward as an icon and a count label that carries the unit; it fills no name label.
/// </summary>
public class LoginBonusItem : MonoBehaviour
{
	public UILabel			_labelNum;
    public CommonItemIcon   _commonItemIcon;

	/// <summary>
	/// Upper bound for the label's printed width multiplied by its vertical scale.
	/// </summary>
	private readonly float _maxTextWidth = 140.0f;

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	public void Initialize(TreasureKind kind, int itemID, int itemNum, CardResourceManager texManager, Texture2D dummyIcon)
	{
        _commonItemIcon.Initialize( kind , itemID, texManager, dummyIcon );

		// Kinds not listed keep an empty unit, so the label then shows only the number.
		string unit = string.Empty;
		switch (kind)
		{
		case TreasureKind.card:
		case TreasureKind.chara_rf:
		case TreasureKind.weapon_rf:
		case TreasureKind.weapon_ev:
		case TreasureKind.chara_lb:	// 知名度
			unit = "枚";
			break;
		case TreasureKind.item:
			// Item rewards take their unit from the item master data by ID.
			unit = DataManager.item.GetUnit(itemID);
			break;
		case TreasureKind.stone:
			unit = "個";
			break;
		case TreasureKind.event_point:
			unit = "pt";
			break;
		default:
			break;
		}

		_labelNum.text = itemNum + unit;

		// The label is fitted to the width cap: printed width times Y scale is compared with the
		// cap, and only X is shrunk. Otherwise X is reset to Y, so a label reused after a long
		// text loses its earlier squeeze. Example: scale.y 20 and printed width 10 give 200 > 140,
		// so scale.x = 20 × 0.7 = 14.
		Vector3 scale = _labelNum.cachedTransform.localScale;
		Vector2 size = _labelNum.font.CalculatePrintedSize(_labelNum.text, true, UIFont.SymbolStyle.None);
		float calcedWidth = scale.y * size.x;
		if (calcedWidth > _maxTextWidth)
		{
			scale.x = scale.y * (_maxTextWidth / calcedWidth);
		}
		else
		{
			scale.x = scale.y;
		}
		_labelNum.cachedTransform.localScale = scale;
	}
}


/// <summary>
/// Like LoginBonusItem but also shows the reward name, with separate caps for the name (200) and
/// the count (110).
/// </summary>
public class LoginBonusText : MonoBehaviour
{
	public UILabel			_labelName;
	public UILabel			_labelNum;
    public CommonItemIcon   _commonItemIcon;

	private readonly float _maxTextWidth = 200.0f;
	private readonly float _maxTextWidth2 = 110.0f;

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	public void Initialize(TreasureKind kind, int itemID, int itemNum, CardResourceManager texManager, Texture2D dummyIcon)
	{
		string path = string.Empty;
		string name = string.Empty;
		// Only the name output is used here; the path output is discarded.
		ItemTreasureBox.GetIconName(kind, itemID, itemNum, out path, out name);

        _commonItemIcon.Initialize( kind , itemID, texManager, dummyIcon );

		_labelName.text = name;

		Vector3 scale = _labelName.cachedTransform.localScale;
		Vector2 size = _labelName.font.CalculatePrintedSize(_labelName.text, true, UIFont.SymbolStyle.None);
		float calcedWidth = scale.y * size.x;
		if (calcedWidth > _maxTextWidth)
		{
			scale.x = scale.y * (_maxTextWidth / calcedWidth);
		}
		else
		{
			scale.x = scale.y;
		}
		_labelName.cachedTransform.localScale = scale;

		string unit = string.Empty;
		switch (kind)
		{
		case TreasureKind.card:
		case TreasureKind.chara_rf:
		case TreasureKind.weapon_rf:
		case TreasureKind.weapon_ev:
		case TreasureKind.chara_lb:	// 知名度
			unit = "枚";
			break;
		case TreasureKind.item:
			unit = DataManager.item.GetUnit(itemID);
			break;
		case TreasureKind.stone:
			unit = "個";
			break;
		case TreasureKind.event_point:
			unit = "pt";
			break;
		default:
			break;
		}

		_labelNum.text = itemNum + unit;

		// Same fit-to-width rule for the count label, against the smaller cap.
		scale = _labelNum.cachedTransform.localScale;
		size = _labelNum.font.CalculatePrintedSize(_labelNum.text, true, UIFont.SymbolStyle.None);
		calcedWidth = scale.y * size.x;
		if (calcedWidth > _maxTextWidth2)
		{
			scale.x = scale.y * (_maxTextWidth2 / calcedWidth);
		}
		else
		{
			scale.x = scale.y;
		}
		_labelNum.cachedTransform.localScale = scale;
	}
}


public class PanelEventLoginBonus : MonoBehaviour 
{
	public UITweener _tweener;
	public GameObject _touchBlock;
	/// <summary>
	/// Set by BringIn and called with false on the first accepted tap; while it is null the Android
	/// back check in Update does nothing.
	/// </summary>
	private System.Action<bool> _callback;

	/// <summary>
	/// Set by Dismiss; when true, the end of the closing tween destroys the panel.
	/// </summary>
	private bool _destroy;
	/// <summary>
	/// Keeps further taps from calling the callback again until BringIn re-arms it.
	/// </summary>
	private bool _selected;

	public UILabel				_labelBonusDate;
	public UILabel  			_labelTodayDate;
	public UISprite				_spriteBonus_Base;
	public GameObject			_nullBonus_Item;
	public GameObject			_nullBonusText_L;
	public UIGrid				_nullBonusText_S;
	public UILabel				_labelMessage;

	public GameObject			_nullNext;
	public UILabel				_labelItem;
    public CommonItemIcon       _commonItemIcon;

	private CardResourceManager _texManager;
	private Texture2D			_dummyIcon;
	
	/// <summary>
	/// Seconds since Initialize, advanced in Update; taps are ignored until it reaches
	/// DISABLE_SKIP_TIME.
	/// </summary>
	private float				_sequenceCounter;
	private readonly float		DISABLE_SKIP_TIME = 1.0f;

	/// <summary>
	/// Width cap for the next-bonus label.
	/// </summary>
	private readonly float _maxTextWidth = 260.0f;

//////////////////////////////////////////////////////////////////////////
//AssetBundle対応//
    private string[] _assetBundleName = new string[]{ "cha_2d_whole_00048" , };
    /// <summary>
    /// Parallel to _assetBundleName and indexed by AssetBundleType; _AssetBundleTexture needs an
    /// entry at each of those indexes. The name at the Chara index is rebuilt in Initialize from
    /// the event's character image number.
    /// </summary>
    private string[] _assetBundlePath = new string[]{ "Bundle/Trimmed_Whole" , };

    public UITexture[] _AssetBundleTexture;
    /// <summary>
    /// Cleared when the load requests are issued and set once the coroutine has assigned every
    /// texture.
    /// </summary>
    private bool _assetBundleReady;

	// Use this for initialization
	void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}

	// Update is called once per frame
	void Update()
	{
        // Android back acts like a tap only while a callback is set, input is not blocked, and the
        // tween is playing forward, that is, the panel is opening or open rather than closing.
        if( SequenceManager.IsAndroidBack() && _callback != null && SequenceManager.GetBlockFlag() == false )
        {
            if( _tweener.direction == AnimationOrTween.Direction.Forward )
            {
                PanelEventLoginBonus_OnFingerTap( 0 , new Vector2(0,0)  );
            }
        }
		_sequenceCounter += Time.deltaTime;
    }

	/// <summary>
	/// Must run before BringIn. Each call adds new child rows, so calling it again on the same
	/// panel adds rows on top of the existing ones.
	/// </summary>
	public void Initialize()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CHARA_SLIDE_01");
		SoundManager.GetSePlayer().PlaySE("SE_MESSAGE_01");

		_sequenceCounter = 0f;

		// The CardResourceManager on this same GameObject and the blank icon texture are passed to
		// every icon created below.
		_texManager = gameObject.GetComponent<CardResourceManager>();
		_dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

        //AssetBundle対応
        _assetBundleName[(int)AssetBundleType.Chara] = string.Format( "cha_2d_whole_{0:D5}" , DataManager.session.login_bonus.event_bonus.chara_img);       

		_labelMessage.text = DataManager.session.login_bonus.event_bonus.text;

		SetDate(DataManager.session.login_bonus.event_bonus.start_time, DataManager.session.login_bonus.event_bonus.end_time);
		SetToday(DataManager.getServerTime());

		// bonusNum counts the rows created; textOffsetY adds 43.2 for the large first row and 36
		// for each small row.
		int bonusNum = 0;
		float textOffsetY = 0.0f;
		// Index 0 is read directly, so crnt_bonus needs at least one element; a null first slot
		// only skips the large row.
		ItemDetail itemDetail = DataManager.session.login_bonus.event_bonus.crnt_bonus[0];
		if (itemDetail != null)
		{
			GameObject obj = NGUITools.AddChild(_nullBonusText_L, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_L") as GameObject);
			LoginBonusText text = obj.GetComponent<LoginBonusText>();
			text.Initialize(itemDetail.type, itemDetail.id, itemDetail.val, _texManager, _dummyIcon);
			textOffsetY += 43.2f;
			++bonusNum;
		}

		for (int i = 1; i < DataManager.session.login_bonus.event_bonus.crnt_bonus.Length; ++i)
		{
			itemDetail = DataManager.session.login_bonus.event_bonus.crnt_bonus[i];
			if (itemDetail != null)
			{
				GameObject obj = NGUITools.AddChild(_nullBonusText_S.gameObject, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_S") as GameObject);
				LoginBonusText text = obj.GetComponent<LoginBonusText>();
				text.Initialize(itemDetail.type, itemDetail.id, itemDetail.val, _texManager, _dummyIcon);
				textOffsetY += 36.0f;
				++bonusNum;
			}
		}
		// Lays out the small rows in the grid once all of them have been added.
		_nullBonusText_S.Reposition();

		Vector3 bgScale = _spriteBonus_Base.cachedTransform.localScale;
		// Background height is 120 plus the row heights, capped at 240. Example: one large and two
		// small rows give 43.2 + 72 + 120 = 235.2, while a third small row would give 271.2, which
		// is clamped to 240.
		bgScale.y = Mathf.Min(240.0f, textOffsetY + 120.0f);
		_spriteBonus_Base.cachedTransform.localScale = bgScale;

		// Four rows shrink the item area to 0.9, and five shrink it to 0.75 and move it to y 65;
		// any other count leaves its transform as it is.
		if (bonusNum == 4)
		{
			Vector3 itemScale = _nullBonus_Item.transform.localScale;
			itemScale.x = 0.9f;
			itemScale.y = 0.9f;
			_nullBonus_Item.transform.localScale = itemScale;
		}
		else if (bonusNum == 5)
		{
			Vector3 itemScale = _nullBonus_Item.transform.localScale;
			itemScale.x = 0.75f;
			itemScale.y = 0.75f;
			_nullBonus_Item.transform.localScale = itemScale;

			Vector3 itemPos = _nullBonus_Item.transform.localPosition;
			itemPos.y = 65.0f;
			_nullBonus_Item.transform.localPosition = itemPos;
		}

		// Only the first element of next_bonus is shown, so when next_bonus is present it needs at
		// least one entry.
		if(DataManager.session.login_bonus.event_bonus.next_bonus != null)
		{
			_nullNext.SetActive(true);

			ItemDetail nextItemDetail = DataManager.session.login_bonus.event_bonus.next_bonus[0];
			string path = string.Empty;
			string name = string.Empty;
			ItemTreasureBox.GetIconName(nextItemDetail.type, nextItemDetail.id, nextItemDetail.val, out path, out name);
            
            _commonItemIcon.Initialize(nextItemDetail.type, nextItemDetail.id, _texManager, _dummyIcon );
            
			string unit = string.Empty;
			switch(nextItemDetail.type)
			{
			case TreasureKind.card:
			case TreasureKind.chara_rf:
			case TreasureKind.weapon_rf:
			case TreasureKind.weapon_ev:
			case TreasureKind.chara_lb:	// 知名度
				unit = "枚";
				break;
			case TreasureKind.item:
				unit = DataManager.item.GetUnit(nextItemDetail.id);
				break;
			case TreasureKind.stone:
				unit = "個";
				break;
			case TreasureKind.event_point:
				unit = "pt";
				break;
			default:
				break;
			}

			// Name and amount are joined by a full-width space, e.g. the name, that space, then
			// "5個".
			_labelItem.text = name + "\u3000" + nextItemDetail.val + unit;

			Vector3 scale = _labelItem.cachedTransform.localScale;
			Vector2 size = _labelItem.font.CalculatePrintedSize(_labelItem.text, true, UIFont.SymbolStyle.None);
			float calcedWidth = scale.y * size.x;
			if (calcedWidth > _maxTextWidth)
			{
				scale.x = scale.y * (_maxTextWidth / calcedWidth);
			}
			else
			{
				scale.x = scale.y;
			}
			_labelItem.cachedTransform.localScale = scale;
		}
		else
		{
			_nullNext.SetActive(false);
		}

        //AssetBundle
        RequestAssetBundle();
    }


    /// <summary>
    /// アセットバンドル遅延ロードのリクエスト
    /// </summary>
    private void RequestAssetBundle()
    {
        // A texture already in the cache is assigned and shown at once; otherwise a high-priority
        // load is requested and the texture is disabled and hidden. The coroutine uses the enabled
        // flag to tell which entries still need loading.
        _assetBundleReady = false;
        AssetBundleManager manager = AssetBundleManager.Get();
        for( int i = 0 ; i < _assetBundleName.Length ; i++ )
        {
            Texture2D result =  manager.GetObject( typeof(Texture2D) , _assetBundleName[i] , null ) as Texture2D ;
            if( result == null )
            {
                AssetBundleManager.Get().LoadRequest( typeof(Texture2D) , _assetBundlePath[i] , _assetBundleName[i] , 
                            AssetBundleManager.ePriority.High , false , true );
                _AssetBundleTexture[i].enabled = false;
                _AssetBundleTexture[i].cachedGameObject.SetActive(false);
            }
            else
            {
                _AssetBundleTexture[i].mainTexture = result;
                _AssetBundleTexture[i].enabled = true;
                _AssetBundleTexture[i].MarkAsChangedLite();
                _AssetBundleTexture[i].cachedGameObject.SetActive(true);
            }
        }
        // Started by name so that OnDestroy can stop it by the same name.
        StartCoroutine("LoadAssetBundle");
    }
    IEnumerator LoadAssetBundle()
    {
        AssetBundleManager manager = AssetBundleManager.Get();
        Texture2D result = null;
        for( int i = 0 ; i < _assetBundleName.Length ; i++ )
        {
            if( _AssetBundleTexture[i].enabled == true )
                continue;

            result = null;
            // Polls the cache once per frame until the texture appears; there is no timeout, so it
            // keeps waiting while the object lives.
            do
            {
                result =  manager.GetObject( typeof(Texture2D) , _assetBundleName[i] , null ) as Texture2D ;
                yield return null;
            }while( result == null );

            _AssetBundleTexture[i].mainTexture = result;
            _AssetBundleTexture[i].enabled = true;
            _AssetBundleTexture[i].MarkAsChangedLite();
             _AssetBundleTexture[i].cachedGameObject.SetActive(true);
        }

        _assetBundleReady = true;

        yield return null;
    }

    /// <summary>
    /// Chara is the index of the character texture in the asset bundle arrays.
    /// </summary>
    enum AssetBundleType
    {
        Chara ,
        Max,
    }

    void OnDestroy()
    {
        // Stops the polling coroutine when the panel is destroyed.
        StopCoroutine("LoadAssetBundle");
    }
    
    /// <summary>
    /// 日付文字列
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
	private void SetDate(int start, int end)
	{
		System.DateTime startTime = DataManager.getDateTime(start);
		System.DateTime endTime = DataManager.getDateTime(end);

		// Shows only month and day, each as two digits, for the start and end of the bonus period.
		_labelBonusDate.text = string.Format("イベントボーナス期間：{0:D2}月{1:D2}日～{2:D2}月{3:D2}日", startTime.Month, startTime.Day, endTime.Month, endTime.Day);
	}

	private void SetToday(int date)
	{
		// The server time value is converted with DataManager.getDateTime, and only its month and
		// day are shown.
		System.DateTime time = DataManager.getDateTime(date);

		_labelTodayDate.text = string.Format("{0:D2}月{1:D2}日", time.Month, time.Day);
	}

	public void BringIn(System.Action<bool> callback)
	{
		// Stores the callback, replays the tween forward from its start and re-arms the tap guard;
		// the tap subscription added here is removed only by Dismiss.
		_callback = callback;

		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;

		FingerGestures.OnFingerTap += PanelEventLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease(true);
	}

	public void Dismiss(bool destroy)
	{
		// Hides the touch block, plays the tween backward, and removes the tap handler added by
		// BringIn.
		_touchBlock.SetActive(false);

		_tweener.Play(false);
		_destroy = destroy;

		FingerGestures.OnFingerTap -= PanelEventLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease(false);
	}

	// Unityデフォルトメッセージ.
	void TweenEventReceiver()
	{
		// Runs when the tween ends. It returns unless Dismiss(true) was called, and it destroys
		// only after a backward play, so the end of the opening tween never destroys the panel.
		if (!_destroy)
		{
			return;
		}

		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}

	void PanelEventLoginBonus_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// Taps within the first second after Initialize are ignored, as is any tap after the first
		// accepted one.
		if (_sequenceCounter < DISABLE_SKIP_TIME)
		{
			return;
		}

		if (_selected)
		{
			return;
		}

		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// Always reports false; the FingerGestures route only subscribes inside BringIn, which has
		// already set the callback.
		_callback(false);
	}
}
