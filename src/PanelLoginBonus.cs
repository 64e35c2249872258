/*
 * Runs the login-bonus window as a state machine driven by a timer and by taps. Initialize reads
 * the session's login bonus data and builds this week's and next week's stamp sheets through
 * PanelLoginBonusList. It also fills the date and stamp labels, starts the WindowIn sequence and,
 * when an event or return bonus exists, queues character textures for loading. BringIn hooks
 * finger taps. Update advances the timed steps, and ChangeSequence opens each popup and closes the
 * previous one until WindowOut hands control back through the stored callback. Dismiss reverses
 * the window tween, and TweenEventReceiver destroys the object afterwards when asked to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelLoginBonus : MonoBehaviour
{
	public UITweener _tweener;
	public GameObject _touchBlock;
	/// <summary>
	/// Set by BringIn; the Android back key only acts while this is non-null, and entering
	/// WindowOut invokes it with false.
	/// </summary>
	private Action<bool> _callback;
	/// <summary>
	/// Set by Dismiss; TweenEventReceiver destroys the panel only when this is true.
	/// </summary>
	private bool _destroy;
	/// <summary>
	/// Cleared in Awake and BringIn; the tap handler ignores every tap while it is true.
	/// </summary>
	private bool _selected;

	// 一週間リスト表示用
	public GameObject[] _nullLoginBonusList;
	public UILabel _bonusDate;
	public UILabel[] _labelStampNum;

	// 「今日のボーナス」表示用
	public GameObject _nullTodayBonus;
	public GameObject _nullTotalStampBonus;
	public GameObject _nullCompleteBonus;
	public GameObject _nullNextBonus;
	public UITweener[] _tweenerMessage;
	public UISprite _spriteTodayBonus_Base;
	public GameObject _nullTodayBonusText;
	public GameObject _nullTodayBonus_L;
	public UIGrid _nullTodayBonus_S;
	public UILabel _labelTotalStampBonus;
	public UISprite _spriteTotalStampBonus_Base;
	public GameObject _nullTotalStampBonusText;
	public GameObject _nullTotalStampBonus_L;
	public UIGrid _nullTotalStampBonus_S;
	public GameObject _nullEffectTotalStampBonus;
	public UILabel _labelCompleteBonusItem;
	public CommonItemIcon _commonItemIcon;
	public GameObject[] _nullNextBonus_Root;
	public UISprite[] _spriteNextBonus_Base;
	public GameObject[] _nullNextBonusText;
	public GameObject[] _nullNextBonus_L;
	public UIGrid[] _nullNextBonus_S;
	public UILabel[] _labelNextMessage;

	// スキップ用
	private GameObject _eventListener;
	/// <summary>
	/// Object and method name that OpenMessage notifies through SendMessage once the date tween has
	/// finished closing.
	/// </summary>
	private string _eventFunction;
	public UITweener _tweenerDate;

	/// <summary>
	/// Keeps the next-week sheet's flash to a single play, after its slide-in animation has
	/// stopped.
	/// </summary>
	private bool _nextWeekFlash;

	// AssetBundle
	private enum AssetBundleType
	{
		EventChara = 0,
		ReturnChara,
		Max
	}
	/// <summary>
	/// Indexed by AssetBundleType. A name stays empty, and its slot is skipped by the loaders,
	/// unless Initialize finds the matching event or return bonus.
	/// </summary>
	readonly string[] _assetBundlePath = {"Bundle/Trimmed_Whole", "Bundle/Trimmed_Whole"};
	readonly string[] _assetBundleName = {string.Empty, string.Empty};

	// ポップアップの種類
	private enum MessageType
	{
		TodayBonus,
		TotalStampBonus,
		NextBonus,
		Max
	}

	public enum SequenceType
	{
		None,
		WindowIn,
		StampIn,
		StampWait,
		TodayBonusIn,
		TodayBonusWait,
		TotalStampBonusIn,
		TotalStampBonusWait,
		CompleteBonusIn,
		CompleteBonusWait,
		NextBonusIn,
		NextBonusWait,
		NextWeekIn,
		NextWeeksWait,
		WindowOut,
		Max
	}

	private List<PanelLoginBonusList> _itemList;
	private int _index;
	private int _totalStampNum;
	private CardResourceManager _texManager;
	private Texture2D _dummyIcon;

	private SequenceType _currentType;
	private SequenceType _lastType;
	/// <summary>
	/// Seconds since the last ChangeSequence; it gates WindowIn (1 s), StampWait (0.5 s) and every
	/// tap skip.
	/// </summary>
	private float _sequenceCounter;

	/// <summary>
	/// Taps in the first half second of a wait state are ignored, so a popup cannot be dismissed
	/// the moment it appears.
	/// </summary>
	private readonly float DISABLE_SKIP_TIME = 0.5f;
	private readonly int STAMP_NUM = 7;
	private readonly float _maxTextWidth = 600f;

	/// <summary>
	/// Week spans in seconds: the shown range starts six days before the end time, and the next
	/// week ends seven days after it.
	/// </summary>
	private static readonly int TIME_SEVEN_DAY = 7*24*60*60;
	private static readonly int TIME_SIX_DAY = 6*24*60*60;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
		_currentType = SequenceType.None;
		_lastType = SequenceType.None;
		_itemList = new List<PanelLoginBonusList>();
	}

	private void Update()
	{
		// The back key behaves like a tap, but only after BringIn has set a callback and while the
		// window tween points forward.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (_callback != null)
			{
				if (_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					PanelLoginBonus_OnFingerTap(0, new Vector2(0f, 0f));
				}
			}
		}

		// Only WindowIn and StampWait advance on time; every later step advances inside
		// ChangeSequence itself or on a tap.
		_sequenceCounter += Time.deltaTime;
		switch (_currentType)
		{
			case SequenceType.None:
				break;
			case SequenceType.WindowIn:
				if (_sequenceCounter > 1f)
				{
					ChangeSequence(SequenceType.StampIn, 0);
				}
				break;
			case SequenceType.StampIn:
				break;
			case SequenceType.StampWait:
				if (_sequenceCounter > 0.5f)
				{
					ChangeSequence(SequenceType.TodayBonusIn, 0);
				}
				break;
			case SequenceType.TotalStampBonusIn:
				break;
			case SequenceType.TotalStampBonusWait:
				break;
			case SequenceType.CompleteBonusIn:
				break;
			case SequenceType.CompleteBonusWait:
				break;
			case SequenceType.NextBonusIn:
				break;
			case SequenceType.NextBonusWait:
				break;
			case SequenceType.NextWeekIn:
				break;
			case SequenceType.NextWeeksWait:
				break;
			case SequenceType.WindowOut:
				break;
			case SequenceType.Max:
				break;
			default:
				break;
		}
		// Relies on Initialize having built both sheets. Once the next-week sheet is shown and its
		// slide-in animation has stopped, its flash plays a single time.
		if (_nullLoginBonusList[1].activeSelf && !_nextWeekFlash && !_itemList[1].GetComponent<Animation>().IsPlaying("LoginBonus_Reward_In"))
		{
			_itemList[1].PlayFlash();
			_nextWeekFlash = true;
		}
	}

	public void Initialize()
	{
		_texManager = gameObject.GetComponent<CardResourceManager>();
		_dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

		_index = DataManager.session.login_bonus.bonus_idx;
		
		SetDate(DataManager.session.login_bonus.week_end_time);

		_totalStampNum = DataManager.session.login_bonus.total_bonus_cnt;
		// Labels start one below the total and are raised to the full total when the stamp lands
		// in StampIn; a total of 0 or 1 shows 0 here.
		for (int i = 0; i < _labelStampNum.Length; i++)
		{
			_labelStampNum[i].text = string.Empty + Mathf.Max(0, _totalStampNum-1);
		}

		// 一週間リスト初期化
		for (int i = 0; i < _nullLoginBonusList.Length; i++)
		{
			// Index 0 builds this week's sheet with stamps up to _index; index 1 builds next
			// week's sheet, which stays hidden until InitNextWeek swaps it in.
			GameObject obj = NGUITools.AddChild(_nullLoginBonusList[i], Resources.Load("2D/Prefab/LoginBonus/Panel_LoginBonusList") as GameObject);
			PanelLoginBonusList listComponent = obj.GetComponent<PanelLoginBonusList>();
			listComponent.Initialize(_index, _texManager, _dummyIcon, (i == 0));
			_itemList.Add(listComponent);
		}
		_nullLoginBonusList[0].SetActive(true);
		_nullLoginBonusList[1].SetActive(false);

		// ポップアップ初期化
		_nullTodayBonus.SetActive(false);
		_nullTotalStampBonus.SetActive(false);
		_nullCompleteBonus.SetActive(false);
		_nullNextBonus.SetActive(false);

		// Starts the intro; Update moves on to StampIn after one second.
		ChangeSequence(SequenceType.WindowIn, 0);

		bool assetBundleNecessary = false;
		if (DataManager.session.login_bonus.event_bonus != null)
		{
			// The image number is padded to five digits, so 42 gives cha_2d_whole_00042.
			_assetBundleName[(int)AssetBundleType.EventChara] = string.Format("cha_2d_whole_{0:D5}", DataManager.session.login_bonus.event_bonus.chara_img);
			assetBundleNecessary = true;
		}
		if (DataManager.session.login_bonus.return_bonus != null)
		{
			// A return bonus uses the current party leader's card ID for its character image.
			PartyManager party = new PartyManager(false);
			if (party != null)
			{
				PartyManager.MemberData memberData = party.GetLeaderData();
				if (memberData != null)
				{
					_assetBundleName[(int)AssetBundleType.ReturnChara] = string.Format("cha_2d_whole_{0:D5}", memberData._cardInfo.ID);
					assetBundleNecessary = true;
				}
			}
		}
		if (assetBundleNecessary) {
			RequestAssetBundle ();
		}
	}

	private bool _assetBundleReady = false;
	
	/// <summary>
	/// Queues a high-priority load for each named texture the bundle manager does not already hold,
	/// then starts polling for all of them.
	/// </summary>
	void RequestAssetBundle()
	{
		_assetBundleReady = false;
		AssetBundleManager assetBundleMgr = AssetBundleManager.Get ();
		for (int i = 0; i < _assetBundleName.Length; ++i) {
			if (_assetBundleName[i].Length > 0) {
				Texture2D tex = assetBundleMgr.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;
				if ( tex == null ) {
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
				}
			}
		}
		StartCoroutine("LoadAssetBundle");
	}
	
	/// <summary>
	/// Handles the names in order, asking the manager once per frame until each texture is
	/// returned. Only after every named texture is available does it set the ready flag.
	/// </summary>
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get ();
		Texture2D tex = null;
		for ( int i = 0; i < _assetBundleName.Length; ++i ) {
			if (_assetBundleName[i].Length == 0) {
				continue;
			}
			tex = null;
			while (tex == null) {
				tex = bundleManager.GetObject (typeof(Texture2D), _assetBundleName [i], null) as Texture2D;
				yield return null;
			}
		}
		_assetBundleReady = true;
		yield return null;
	}
	
	void OnDestroy()
	{
		// Stops the polling coroutine by the same name it was started with.
		StopCoroutine("LoadAssetBundle");
	}

	/// <summary>
	/// Transitions run at once and may chain: entering an In state sets up its popup and calls
	/// ChangeSequence again, so one call can pass through several states. Asking for the current
	/// state does nothing.
	/// </summary>
	public void ChangeSequence(SequenceType type, int param)
	{
		if (_currentType == type)
		{
			return;
		}

		_lastType = _currentType;
		_currentType = type;
		// Resetting the counter restarts both the timing and the skip guard for the new state.
		_sequenceCounter = 0f;

		// ポップアップを閉じる事前処理
		if (_lastType == SequenceType.TodayBonusWait)
		{
			// Leaving a wait state closes its popup: the message tweeners play in reverse, and the
			// complete bonus plays its out animation.
			_tweenerMessage[(int)MessageType.TodayBonus].Play(false);
		}
		if (_lastType == SequenceType.TotalStampBonusWait)
		{
			_tweenerMessage[(int)MessageType.TotalStampBonus].Play(false);
		}
		if (_lastType == SequenceType.NextWeeksWait)
		{
			_tweenerMessage[(int)MessageType.NextBonus].Play(false);
		}
		if (_lastType == SequenceType.CompleteBonusWait)
		{
			_nullCompleteBonus.GetComponent<Animation>().Play("LoginBonus_Get_Out");
		}

		switch (_currentType)
		{
			case SequenceType.None:
				break;
			case SequenceType.WindowIn:
				{
					SoundManager.GetSePlayer().PlaySE("SE_CHARA_SLIDE_01");
				}
				break;
			case SequenceType.StampIn:
				{
					// 今日のスタンプ
					_itemList[0].UpdateStamp(_index);
					for (int i = 0; i < _labelStampNum.Length; i++)
					{
						_labelStampNum[i].text = string.Empty + _totalStampNum;
					}

					ChangeSequence(SequenceType.StampWait, 0);
				}
				break;
			case SequenceType.StampWait:
				break;
			case SequenceType.TodayBonusIn:
				{
					_nullTodayBonus.SetActive(true);
					InitTodayBonus();
					ChangeSequence(SequenceType.TodayBonusWait, 0);
				}

				break;
			case SequenceType.TodayBonusWait:
				break;
			case SequenceType.TotalStampBonusIn:
				{
					// Without a total stamp bonus here, or without a complete bonus below, the
					// sequence falls through to the next popup within the same call.
					if (DataManager.session.login_bonus.total_stamp_bonus != null)
					{
						_nullTotalStampBonus.SetActive(true);
						InitTotalStampBonus();

						ChangeSequence(SequenceType.TotalStampBonusWait, 0);
					}
					else
					{
						ChangeSequence(SequenceType.CompleteBonusIn, 0);
					}
				}
				break;
			case SequenceType.TotalStampBonusWait:
				break;
			case SequenceType.CompleteBonusIn:
				{
					if (DataManager.session.login_bonus.complete_bonus != null)
					{
						_nullCompleteBonus.SetActive(true);
						InitCompleteBonus();
						_nullCompleteBonus.GetComponent<Animation>().Play("LoginBonus_Get_In");
						ChangeSequence(SequenceType.CompleteBonusWait, 0);
					}
					else
					{
						ChangeSequence(SequenceType.NextBonusIn, 0);
					}
				}
				break;
			case SequenceType.CompleteBonusWait:
				break;
			case SequenceType.NextBonusIn:
				{
					// On the week's final day the next bonus comes from next week's sheet, so the
					// sheet swap runs instead of the plain next-bonus popup.
					if (IsLastDay())
					{
						ChangeSequence(SequenceType.NextWeekIn, 0);
					}
					else
					{
						_nullNextBonus.SetActive(true);
						InitNextBonus();

						ChangeSequence(SequenceType.NextBonusWait, 0);
					}
				}
				break;
			case SequenceType.NextBonusWait:
				break;
			case SequenceType.NextWeekIn:
				{
					_nullNextBonus.SetActive(true);
					InitNextWeek();

					ChangeSequence(SequenceType.NextWeeksWait, 0);
				}
				break;
			case SequenceType.NextWeeksWait:
				break;
			case SequenceType.WindowOut:
				{
					// Hands control back to the caller; the panel itself stays until Dismiss is
					// called.
					_callback(false);
				}
				break;
			case SequenceType.Max:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Compares only the calendar year, month and day of server time and week end, ignoring the
	/// time of day.
	/// </summary>
	bool IsLastDay()
	{
		int server_time = DataManager.getServerTime();
		int end_time = DataManager.session.login_bonus.week_end_time;
		DateTime dt_server = DataManager.getDateTime ((int)server_time);
		DateTime dt_end = DataManager.getDateTime((int)end_time);
		if(dt_server.Year == dt_end.Year && dt_server.Month == dt_end.Month && dt_server.Day == dt_end.Day)
		{
			return true;
		}
		return false;
	}

	void InitTodayBonus()
	{
		SoundManager.GetSePlayer().PlaySE("SE_MESSAGE_01");

		// Values of _index above 4 read row 4.
		int i = Mathf.Min(4, _index);

		// Height grows by 43.2 per large entry and 36 per small entry, and the base is that plus
		// 150, capped at 310. One large and two small entries give 43.2 + 72 + 150 = 265.2.
		float totalHeight = 0;
		ItemDetail item1 = DataManager.session.login_bonus.this_week[i][0];
		if (item1 != null)
		{
			GameObject obj = NGUITools.AddChild(_nullTodayBonus_L, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_L") as GameObject);
			LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
			bonusTextComponent.Initialize(item1.type, item1.id, item1.val, _texManager, _dummyIcon);
			totalHeight += 43.2f;
		}

		for (int j = 1; j < DataManager.session.login_bonus.this_week[i].Length; j++)
		{
			ItemDetail itemJ = DataManager.session.login_bonus.this_week[i][j];
			if (itemJ != null)
			{
				GameObject obj = NGUITools.AddChild(_nullTodayBonus_S.gameObject, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_S") as GameObject);
				LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
				bonusTextComponent.Initialize(itemJ.type, itemJ.id, itemJ.val, _texManager, _dummyIcon);
				totalHeight += 36f;
			}
		}
		// Lays out the small entries once all of them are added.
		_nullTodayBonus_S.Reposition();

		Vector3 scale = _spriteTodayBonus_Base.cachedTransform.localScale;
		scale.y = Mathf.Min(310f, totalHeight+150f);
		_spriteTodayBonus_Base.cachedTransform.localScale = scale;

		scale = _nullTodayBonusText.transform.localScale;
		scale.x = 0.9f;
		scale.y = 0.9f;
		_nullTodayBonusText.transform.localScale = scale;
	}

	void InitTotalStampBonus()
	{
		SoundManager.GetSePlayer().PlaySE("SE_LOGIN_STAMP_CLEAR");

		_labelTotalStampBonus.text = "通算スタンプ" + _totalStampNum + "個達成！！\n特別ボーナスをプレゼントするよ！ ";

		int m = 0;
		float totalHeight = 0;
		ItemDetail item1 = DataManager.session.login_bonus.total_stamp_bonus[0];
		if (item1 != null)
		{
			GameObject obj = NGUITools.AddChild(_nullTotalStampBonus_L, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_L") as GameObject);
			LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
			bonusTextComponent.Initialize(item1.type, item1.id, item1.val, _texManager, _dummyIcon);
			totalHeight += 43.2f;
			m++;
		}
		
		for (int j = 1; j < DataManager.session.login_bonus.total_stamp_bonus.Length; j++)
		{
			ItemDetail itemJ = DataManager.session.login_bonus.total_stamp_bonus[j];
			if (itemJ != null)
			{
				GameObject obj = NGUITools.AddChild(_nullTotalStampBonus_S.gameObject, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_S") as GameObject);
				LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
				bonusTextComponent.Initialize(itemJ.type, itemJ.id, itemJ.val, _texManager, _dummyIcon);
				totalHeight += 36f;
				m++;
			}
		}
		_nullTotalStampBonus_S.Reposition();

		Vector3 scale = _spriteTotalStampBonus_Base.cachedTransform.localScale;
		scale.y = Mathf.Min(310f, totalHeight+150f);
		_spriteTotalStampBonus_Base.cachedTransform.localScale = scale;

		// Five or more entries shrink the text to 90%. One large and four small make m = 5 and a
		// height of min(310, 337.2) = 310.
		if (m >= 5)
		{
			scale = _nullTotalStampBonusText.transform.localScale;
			scale.x = 0.9f;
			scale.y = 0.9f;
			_nullTotalStampBonusText.transform.localScale = scale;
		}
	}

	void InitCompleteBonus()
	{
		SoundManager.GetSePlayer().PlaySE("SE_BONUS_ALL_GET");

		ItemDetail item1 = DataManager.session.login_bonus.complete_bonus[0];
		if (item1 != null)
		{
			string assetBundleName = string.Empty;
			string itemName = string.Empty;
			// Fetches the display name; the icon itself is set up by the CommonItemIcon.
			ItemTreasureBox.GetIconName(item1.type, item1.id, item1.val, out assetBundleName, out itemName);
			_commonItemIcon.Initialize(item1.type, item1.id, _texManager, _dummyIcon);
			string unit = string.Empty;
			// The unit suffix depends on the reward kind; items take theirs from item data, and
			// unlisted kinds get none.
			switch (item1.type)
			{
				case TreasureKind.card: //カード
				case TreasureKind.chara_rf: //キャラ限界突破
				case TreasureKind.weapon_rf: //武器限界突破
				case TreasureKind.weapon_ev: //武器EVO
				case TreasureKind.chara_lb: //キャラ限界突破
					unit = "枚";
					break;
				case TreasureKind.item: //アイテム
					unit = DataManager.item.GetUnit(item1.id);
					break;
				case TreasureKind.stone: //熟練度石
					unit = "個";
					break;
				case TreasureKind.event_point: //イベントポイント
					unit = "pt";
					break;
				default:
					break;
			}
			_labelCompleteBonusItem.text = itemName + "　" + item1.val + unit + "をプレゼント";
			Vector3 scale = _labelCompleteBonusItem.cachedTransform.localScale;
			Vector2 size = _labelCompleteBonusItem.font.CalculatePrintedSize(_labelCompleteBonusItem.text, true, UIFont.SymbolStyle.None);
			// Printed width times the vertical scale gives the on-screen width, and above 600 only
			// the x scale is squeezed. With scale.y 30 and printed width 25, the width is 750 and
			// scale.x becomes 30 × 600 / 750 = 24.
			float width = scale.y*size.x;
			if (width > _maxTextWidth)
			{
				scale.x = scale.y*(_maxTextWidth/width);
			}
			else
			{
				scale.x = scale.y;
			}
			_labelCompleteBonusItem.cachedTransform.localScale = scale;
		}
	}

	void InitNextBonusText()
	{
		// Variant 1 is used on the last day or when _index is 4 or 5, and variant 0 otherwise.
		// Variant 1 uses a 150 base height and may shrink its text, while variant 0 uses 120.
		int messageIndex = 0;
		if (IsLastDay())
		{
			_nullNextBonus_Root[0].SetActive(false);
			_nullNextBonus_Root[1].SetActive(true);
			_labelNextMessage[1].text = "来週からはシートが変わるよ！\n次のボーナスもお楽しみに♪";
			messageIndex = 1;
		}
		else
		{
			if ((_index == 4)||(_index == 5))
			{
				_nullNextBonus_Root[0].SetActive(false);
				_nullNextBonus_Root[1].SetActive(true);
				messageIndex = 1;
			}
			else
			{
				_nullNextBonus_Root[0].SetActive(true);
				_nullNextBonus_Root[1].SetActive(false);
				messageIndex = 0;
			}
		}

		// Tomorrow's row, clamped to 4; on the last day the first row of next week is shown
		// instead.
		int i = Mathf.Min(4, _index+1);
		ItemDetail[] itemDetail;
		if (IsLastDay())
		{
			itemDetail = DataManager.session.login_bonus.next_week[0];
		}
		else
		{
			itemDetail = DataManager.session.login_bonus.this_week[i];
		}

		int m = 0;
		float totalHeight = 0;
		ItemDetail item1 = itemDetail[0];
		if (item1 != null)
		{
			GameObject obj = NGUITools.AddChild(_nullNextBonus_L[messageIndex], Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_L") as GameObject);
			LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
			bonusTextComponent.Initialize(item1.type, item1.id, item1.val, _texManager, _dummyIcon);
			totalHeight += 43.2f;
			m++;
		}
		
		for (int j = 1; j < itemDetail.Length; j++)
		{
			ItemDetail itemJ = itemDetail[j];
			if (itemJ != null)
			{
				GameObject obj = NGUITools.AddChild(_nullNextBonus_S[messageIndex].gameObject, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_S") as GameObject);
				LoginBonusText bonusTextComponent = obj.GetComponent<LoginBonusText>();
				bonusTextComponent.Initialize(itemJ.type, itemJ.id, itemJ.val, _texManager, _dummyIcon);
				totalHeight += 36f;
				m++;
			}
		}

		Vector3 scale = _spriteNextBonus_Base[messageIndex].cachedTransform.localScale;
		scale.y = Mathf.Min(310f, totalHeight+((messageIndex == 0)? 120f : 150f));
		_spriteNextBonus_Base[messageIndex].cachedTransform.localScale = scale;
		_nullNextBonus_S[messageIndex].Reposition();

		if ((messageIndex == 1)&&(m >= 5))
		{
			scale = _nullNextBonusText[messageIndex].transform.localScale;
			scale.x = 0.9f;
			scale.y = 0.9f;
			_nullNextBonusText[messageIndex].transform.localScale = scale;
		}
	}

	void InitNextBonus()
	{
		InitNextBonusText();
		// Marks the next day's slot on this week's sheet.
		_itemList[0].InitNextArrow(_index+1);
	}

	void InitNextWeek()
	{
		InitNextBonusText();
		SoundManager.GetSePlayer().PlaySE("SE_NEW_SHEET");

		// 一週間のリストをスワップ
		_nullLoginBonusList[1].SetActive(true);
		// Slides this week's sheet out and next week's sheet in, then marks the new sheet's first
		// day.
		_itemList[0].GetComponent<Animation>().Play("LoginBonus_Reward_Out");
		_itemList[1].GetComponent<Animation>().Play("LoginBonus_Reward_In");
		_itemList[1].InitNextArrow(0);

		// Fades the date label out; OpenMessage fades it back in and calls SetNextWeekDate, so the
		// new range appears during the swap.
		CloseMessage(true, gameObject, "SetNextWeekDate");
	}

	void SetNextWeekDate()
	{
		SetDate(DataManager.session.login_bonus.week_end_time + TIME_SEVEN_DAY);
	}

	void SetDate(int end)
	{
		// Start is six days before end, so the label spans seven calendar days inclusive, shown
		// with two-digit months and days.
		int start = end - TIME_SIX_DAY;
		DateTime dtStart = DataManager.getDateTime((int)start);
		DateTime dtEnd = DataManager.getDateTime((int)end);
		_bonusDate.text = string.Format("{0:D2}月{1:D2}日～{2:D2}月{3:D2}日",dtStart.Month, dtStart.Day, dtEnd.Month, dtEnd.Day);
	}

	#region Animation

	/// <summary>
	/// Stores the listener, then plays the date tween backwards; when it finishes, OpenMessage runs
	/// on this object.
	/// </summary>
	public void CloseMessage(bool open, GameObject eventListener, string eventFunction)
	{
		_eventListener = eventListener;
		_eventFunction = eventFunction;
		_tweenerDate.delay = 0f;
		_tweenerDate.eventReceiver = gameObject;
		_tweenerDate.callWhenFinished = "OpenMessage";
		_tweenerDate.Play(false);
	}

	public void OpenMessage()
	{
		_tweenerDate.delay = 0f;
		_tweenerDate.eventReceiver = gameObject;
		_tweenerDate.callWhenFinished = "FinishPlay";
		_tweenerDate.Play(true);

		if (_eventListener != null)
		{
			// The notification comes after the reopen has started, so the label text changes while
			// it reappears.
			_eventListener.SendMessage(_eventFunction);
		}
	}

	/// <summary>
	/// Must follow Initialize. Subscribes the tap handler that drives the wait states and shows the
	/// touch prompt; Dismiss removes both.
	/// </summary>
	public void BringIn(Action<bool> callback)
	{
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
 		_selected = false;

		FingerGestures.OnFingerTap += PanelLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease (true);
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);

		_destroy = destroy;

		FingerGestures.OnFingerTap -= PanelLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease (false);
	}
	
	/// <summary>
	/// Acts only after Dismiss(true), and only while the window tween is not pointing forward; it
	/// then deactivates and destroys the panel.
	/// </summary>
	void TweenEventReceiver()
	{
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
	#endregion Animation
	public void OnFinishStampBonus()
	{
		// Plays the total stamp effect only while that popup's tweener points forward, not while
		// it is closing.
		if (_tweenerMessage[(int)MessageType.TotalStampBonus].direction == AnimationOrTween.Direction.Forward)
		{
			_nullEffectTotalStampBonus.GetComponent<Animation>().Play("PostEff01_LoginBonus");
		}
	}

	/// <summary>
	/// Each tap plays a sound. In a wait state older than half a second it advances to the next
	/// popup, and NextBonusWait or NextWeeksWait lead on to WindowOut.
	/// </summary>
	private void PanelLoginBonus_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (_selected) { return; }
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		switch (_currentType)
		{
			case SequenceType.None:
				break;
			case SequenceType.WindowIn:
				break;
			case SequenceType.StampIn:
				break;
			case SequenceType.StampWait:
				break;
			case SequenceType.TodayBonusIn:
				break;
			case SequenceType.TodayBonusWait:
				{
					if (_sequenceCounter < DISABLE_SKIP_TIME)
					{
						return;
					}
					ChangeSequence(SequenceType.TotalStampBonusIn, 0);
				}
				break;
			case SequenceType.TotalStampBonusIn:
				break;
			case SequenceType.TotalStampBonusWait:
				{
					if (_sequenceCounter < DISABLE_SKIP_TIME)
					{
						return;
					}
					ChangeSequence(SequenceType.CompleteBonusIn, 0);
				}
				break;
			case SequenceType.CompleteBonusIn:
				break;
			case SequenceType.CompleteBonusWait:
				{
					if (_sequenceCounter < DISABLE_SKIP_TIME)
					{
						return;
					}
					ChangeSequence(SequenceType.NextBonusIn, 0);
				}
				break;
			case SequenceType.NextBonusIn:
				break;
			case SequenceType.NextBonusWait:
				{
					if (_sequenceCounter < DISABLE_SKIP_TIME)
					{
						return;
					}
					ChangeSequence(SequenceType.WindowOut, 0);
				}
				break;
			case SequenceType.NextWeekIn:
				break;
			case SequenceType.NextWeeksWait:
				{
					if (_sequenceCounter < DISABLE_SKIP_TIME)
					{
						return;
					}
					ChangeSequence(SequenceType.WindowOut, 0);
				}
				break;
			case SequenceType.WindowOut:
				break;
			case SequenceType.Max:
				break;
			default:
				break;
		}
	}
}
