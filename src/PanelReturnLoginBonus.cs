/*
 * Shows the returning-player login bonus popup from DataManager.session.login_bonus.return_bonus.
 * Initialize fills the title, day, message, and current and next rewards. It also requests the
 * leader's whole-body picture, which a coroutine waits for. BringIn plays the tween forward and
 * listens for taps; the first tap after one second, or an Android back press while shown, calls
 * the callback with false once. Dismiss plays the tween back and, when asked, lets the tween event
 * handler destroy the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class PanelReturnLoginBonus : MonoBehaviour
{
	private enum AssetBundleType
	{
		Chara,
		Max
	}

	public UITweener _tweener;

	public GameObject _touchBlock;

	private Action<bool> _callback;

	private bool _destroy;

	private bool _selected;

	public UILabel _labelBonusTitle;

	public UILabel _labelTodayDate;

	public UISprite _spriteBonus_Base;

	public GameObject _nullBonus_Item;

	public GameObject _nullBonusText_L;

	public UIGrid _nullBonusText_S;

	public UILabel _labelMessage;

	public GameObject _nullNext;

	public UILabel _labelItem;

	public CommonItemIcon _commonItemIcon;

	private CardResourceManager _texManager;

	private Texture2D _dummyIcon;

	private float _sequenceCounter;

	public UITexture[] _AssetBundleTexture;

	/// <summary>
	/// The default name is replaced by the party leader's card when a leader exists; the name and
	/// path arrays pair by index.
	/// </summary>
	private string[] _assetBundleName = new string[1] { "cha_2d_whole_00048" };

	private string[] _assetBundlePath = new string[1] { "Bundle/Trimmed_Whole" };

	private bool _assetBundleReady;

	private readonly float _maxTextWidth = 260f;

	private readonly float _maxMessageWidth = 440f;

	/// <summary>
	/// Taps within this many seconds of Initialize are ignored.
	/// </summary>
	private readonly float DISABLE_SKIP_TIME = 1f;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}

	private void Update()
	{
		// Back acts as a tap only while the panel plays forward with a callback set and nothing
		// blocks input.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
		{
			PanelReturnLoginBonus_OnFingerTap(0, new Vector2(0f, 0f));
		}
		// Counts from Initialize, which resets it to zero.
		_sequenceCounter += Time.deltaTime;
	}

	public void Initialize()
	{
		// Sound management
		SoundManager.GetSePlayer().PlaySE("SE_CHARA_SLIDE_01");
		SoundManager.GetSePlayer().PlaySE("SE_MESSAGE_01");

		_sequenceCounter = 0f;
		_texManager = base.gameObject.GetComponent<CardResourceManager>();
		_dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		PartyManager partyManager = new PartyManager(false);
		if (partyManager != null)
		{
			PartyManager.MemberData leaderData = partyManager.GetLeaderData();
			if (leaderData != null)
			{
				// Card ID 48 gives cha_2d_whole_00048, zero-padded to five digits.
				_assetBundleName[0] = string.Format("cha_2d_whole_{0:D5}", leaderData._cardInfo.ID);
			}
		}
		_labelMessage.text = DataManager.session.login_bonus.return_bonus.text;
		Vector2 messageSize = _labelMessage.font.CalculatePrintedSize(_labelMessage.text, true, UIFont.SymbolStyle.None);
		Vector3 messageScale = _labelMessage.cachedTransform.localScale;
		// Printed width is scaled by the y scale; past 440 only x is squeezed, so 550 wide gives x
		// = y * 0.8, otherwise x is reset to y.
		float messageWidth = messageScale.y * messageSize.x;
		if (messageWidth > _maxMessageWidth)
		{
			messageScale.x = messageScale.y * (_maxMessageWidth / messageWidth);
		}
		else
		{
			messageScale.x = messageScale.y;
		}
		_labelMessage.cachedTransform.localScale = messageScale;
		SetDate(DataManager.session.login_bonus.return_bonus.total_day);
		SetToday(DataManager.session.login_bonus.return_bonus.index, DataManager.session.login_bonus.return_bonus.end_time);
		int bonusNum = 0;
		float textHeight = 0f;
		// The first reward uses the large text prefab and adds 43.2 units of height; each later
		// non-null reward goes into the grid with the small prefab and 36 units.
		ItemDetail headBonus = DataManager.session.login_bonus.return_bonus.crnt_bonus[0];
		if (headBonus != null)
		{
			LoginBonusText bonusText = NGUITools.AddChild(_nullBonusText_L, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_L") as GameObject).GetComponent<LoginBonusText>();
			bonusText.Initialize(headBonus.type, headBonus.id, headBonus.val, _texManager, _dummyIcon);
			textHeight += 43.2f;
			bonusNum++;
		}
		for (int i = 1; i < DataManager.session.login_bonus.return_bonus.crnt_bonus.Length; i++)
		{
			ItemDetail bonus = DataManager.session.login_bonus.return_bonus.crnt_bonus[i];
			if (bonus != null)
			{
				LoginBonusText bonusText = NGUITools.AddChild(_nullBonusText_S.gameObject, Resources.Load("2D/Prefab/LoginBonus/LoginBonusText_S") as GameObject).GetComponent<LoginBonusText>();
				bonusText.Initialize(bonus.type, bonus.id, bonus.val, _texManager, _dummyIcon);
				textHeight += 36f;
				bonusNum++;
			}
		}
		_nullBonusText_S.Reposition();
		Vector3 baseScale = _spriteBonus_Base.cachedTransform.localScale;
		// The backing grows from a base of 120 and is capped at 240; one large and two small
		// rewards give 43.2 + 72 + 120 = 235.2.
		baseScale.y = Mathf.Min(240f, textHeight + 120f);
		_spriteBonus_Base.cachedTransform.localScale = baseScale;
		// Four or five rewards shrink the item group to 0.9 or 0.75, and five also moves it to y
		// 30; other counts keep the prefab's scale.
		if (bonusNum == 4)
		{
			Vector3 itemGroupScale = _nullBonus_Item.transform.localScale;
			itemGroupScale.x = 0.9f;
			itemGroupScale.y = 0.9f;
			_nullBonus_Item.transform.localScale = itemGroupScale;
		}
		else if (bonusNum == 5)
		{
			Vector3 itemGroupScale = _nullBonus_Item.transform.localScale;
			itemGroupScale.x = 0.75f;
			itemGroupScale.y = 0.75f;
			_nullBonus_Item.transform.localScale = itemGroupScale;
			Vector3 localPosition = _nullBonus_Item.transform.localPosition;
			localPosition.y = 30f;
			_nullBonus_Item.transform.localPosition = localPosition;
		}
		if (DataManager.session.login_bonus.return_bonus.next_bonus != null)
		{
			_nullNext.SetActive(true);
			// Only the first next-bonus entry is shown.
			ItemDetail nextBonus = DataManager.session.login_bonus.return_bonus.next_bonus[0];
			string filename = string.Empty;
			string itemName = string.Empty;
			ItemTreasureBox.GetIconName(nextBonus.type, nextBonus.id, nextBonus.val, out filename, out itemName);
			_commonItemIcon.Initialize(nextBonus.type, nextBonus.id, _texManager, _dummyIcon);
			string text = string.Empty;
			// Picks the unit text appended after the count; kinds not listed get none, and items
			// use their own unit from the item data.
			switch (nextBonus.type)
			{
			case TreasureKind.card:
			case TreasureKind.chara_rf:
			case TreasureKind.weapon_rf:
			case TreasureKind.weapon_ev:
			case TreasureKind.chara_lb:
				text = "枚";
				break;
			case TreasureKind.item:
				text = DataManager.item.GetUnit(nextBonus.id);
				break;
			case TreasureKind.stone:
				text = "個";
				break;
			case TreasureKind.event_point:
				text = "pt";
				break;
			}
			// Name, a full-width space, then count and unit; the label is narrowed like the
			// message but to a width of 260.
			_labelItem.text = itemName + "\u3000" + nextBonus.val + text;
			Vector2 itemTextSize = _labelItem.font.CalculatePrintedSize(_labelItem.text, true, UIFont.SymbolStyle.None);
			Vector3 itemTextScale = _labelItem.cachedTransform.localScale;
			float itemTextWidth = itemTextScale.y * itemTextSize.x;
			if (itemTextWidth > _maxTextWidth)
			{
				itemTextScale.x = itemTextScale.y * (_maxTextWidth / itemTextWidth);
			}
			else
			{
				itemTextScale.x = itemTextScale.y;
			}
			_labelItem.cachedTransform.localScale = itemTextScale;
		}
		else
		{
			_nullNext.SetActive(false);
		}
		RequestAssetBundle();
	}

	private void RequestAssetBundle()
	{
		_assetBundleReady = false;
		AssetBundleManager assetBundleManager = AssetBundleManager.Get();
		// Cached textures are shown at once; missing ones are requested at high priority and
		// hidden, which marks them for the coroutine.
		for (int i = 0; i < _assetBundleName.Length; i++)
		{
			Texture2D texture2D = assetBundleManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;
			if (texture2D == null)
			{
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
				_AssetBundleTexture[i].enabled = false;
				_AssetBundleTexture[i].cachedGameObject.SetActive(false);
			}
			else
			{
				_AssetBundleTexture[i].mainTexture = texture2D;
				_AssetBundleTexture[i].enabled = true;
				_AssetBundleTexture[i].MarkAsChangedLite();
				_AssetBundleTexture[i].cachedGameObject.SetActive(true);
			}
		}
		StartCoroutine("LoadAssetBundle");
	}

	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		for (int i = 0; i < _assetBundleName.Length; i++)
		{
			// A disabled texture marks a slot still loading; the inner loop polls once per frame
			// until the manager returns it.
			if (_AssetBundleTexture[i].enabled)
			{
				continue;
			}
			Texture2D tex = null;
			while (tex == null)
			{
				tex = (bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D);
				yield return null;
			}
			_AssetBundleTexture[i].mainTexture = tex;
			_AssetBundleTexture[i].enabled = true;
			_AssetBundleTexture[i].MarkAsChangedLite();
			_AssetBundleTexture[i].cachedGameObject.SetActive(true);
		}
		_assetBundleReady = true;
		yield return null;
	}

	private void OnDestroy()
	{
		StopCoroutine("LoadAssetBundle");
	}

	private void SetDate(int max)
	{
		_labelBonusTitle.text = string.Format("{0}日間 毎日ガチャチケットGET！", max);
	}

	private void SetToday(int index, int date)
	{
		DateTime dateTime = DataManager.getDateTime(date);
		// Index is 0-based, so index 2 shows day 3; the month and day of end_time are zero-padded
		// to two digits.
		_labelTodayDate.text = string.Format("{0}日目({1:D2}月{2:D2}日まで）", index + 1, dateTime.Month, dateTime.Day);
	}

	public void BringIn(Action<bool> callback)
	{
		_callback = callback;
		// The tween is rewound before playing forward, and _selected is cleared so a new tap can
		// fire the callback.
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
		FingerGestures.OnFingerTap += PanelReturnLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease(true);
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
		// Unsubscribing here keeps taps during the reverse tween from reaching the handler.
		FingerGestures.OnFingerTap -= PanelReturnLoginBonus_OnFingerTap;
		SequenceManager.ShowTouchPlease(false);
	}

	private void TweenEventReceiver()
	{
		// The object is hidden and destroyed only after Dismiss(true), and only once the tween is
		// no longer going forward.
		if (_destroy && _tweener.direction != AnimationOrTween.Direction.Forward)
		{
			base.gameObject.SetActive(false);
			NGUITools.Destroy(base.gameObject);
		}
	}

	private void PanelReturnLoginBonus_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (_sequenceCounter < DISABLE_SKIP_TIME)
		{
			return;
		}
		// _selected makes the callback fire once per BringIn.
		if (!_selected)
		{
			_selected = true;
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_callback(false);
		}
	}
}
