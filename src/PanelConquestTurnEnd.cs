/*
 * A Unity panel for the end of a conquest turn. It shows the remaining enemy or bonus base count,
 * a brave gauge with a countdown to the next refill (or a bravery-time countdown instead), and a
 * use-item row that is enabled when the player holds the item. Each button forwards a choice to
 * the parent through SendMessage. The _decided flag allows one choice per showing. InitWindow must
 * run before any button handler because it sets _parent and starts the slide-in. BringIn and
 * Dismiss play the tween forward or backward, and TweenEnd then either keeps the panel, hides it
 * or destroys it.
 */
using UnityEngine;

public class PanelConquestTurnEnd : MonoBehaviour
{
	private void Awake()
	{
		_decided = false;
		_destroyOnDismiss = true;
		_isPlayingTween = false;
		string bundleName = "Bundle/Conquest";
		// The background texture is only requested here. Update polls GetObject every frame and
		// assigns the texture once the bundle has delivered it.
		AssetBundleManager.Get().LoadRequest(typeof(UnityEngine.Texture2D), bundleName, _spriteName, AssetBundleManager.ePriority.High, false, false);
		Vector3 localScale = _braveGage.cachedTransform.localScale;
		if (DataManager.conquest.getCoquestEventData() != null)
		{
			// _soulSize is the gauge scale per brave point, so a full cmdMax fills the prefab's
			// starting width. For example, a width of 260 with cmdMax 10 gives 26 per point.
			_soulSize = localScale.x / DataManager.conquest.getCoquestEventData().cmdMax;
		}
		else
		{
			// Without event data, the starting width is divided by the current brave count
			// instead.
			_soulSize = localScale.x / DataManager.conquest.braveNow;
		}
	}

	private void Update()
	{
		// The back key is ignored while a choice is pending or the panel is still tweening in or
		// out.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && base.gameObject.activeSelf && !_decided && !_isPlayingTween)
		{
			GoHome();
		}
		if (DataManager.conquest.isbraveryTime)
		{
			if (_nullBrave.activeSelf)
			{
				_nullBrave.SetActive(false);
			}
			if (!_nullBraveryTime.activeSelf)
			{
				_nullBraveryTime.SetActive(true);
			}
			int braveryTime = DataManager.conquest.braveryTime;
			int minutes = braveryTime / 60;
			int seconds = braveryTime % 60;
			// {0,2} pads the minutes to two characters with a space, so 125 seconds shows as "
			// 2:05".
			_braveryRestTime.text = string.Format("{0,2}:{1:D2}", minutes, seconds);
		}
		else
		{
			if (!_nullBrave.activeSelf)
			{
				_nullBrave.SetActive(true);
			}
			if (_nullBraveryTime.activeSelf)
			{
				_nullBraveryTime.SetActive(false);
			}
			int braveFillTime = DataManager.conquest.braveFillTime;
			// The refill label is rebuilt only when the remaining fill time changes. The value is
			// cached in _braveFillTime at the end of the block.
			if (braveFillTime != _braveFillTime)
			{
				if (braveFillTime <= 0)
				{
					_txtRefreshTime.text = "--:--";
				}
				else
				{
					int restTime = 0;
					if (DataManager.conquest.getCurrentCoquestEventData() != null)
					{
						// The modulo gives the time until the next single point rather than until
						// full. With recovery_time 300, a fill time of 1000 shows 100 and 900
						// shows 300, because a zero remainder means a whole interval is left.
						// Without current event data, restTime stays 0.
						restTime = braveFillTime % DataManager.conquest.getCurrentCoquestEventData().recovery_time;
						if (restTime == 0)
						{
							restTime = DataManager.conquest.getCurrentCoquestEventData().recovery_time;
						}
					}
					int hours = 0;
					int minutes = 0;
					int seconds = 0;
					hours = restTime / 3600;
					minutes = restTime % 3600 / 60;
					seconds = restTime % 60;
					if (hours > 0)
					{
						_txtRefreshTime.text = string.Format("{0,2}:{1:D2}:{2:D2}", hours, minutes, seconds);
					}
					else
					{
						// This branch runs only when hours is 0, so recomputing minutes from
						// restTime gives the same value as the line above.
						minutes = restTime / 60;
						seconds = restTime % 60;
						_txtRefreshTime.text = string.Format("{0,2}:{1:D2}", minutes, seconds);
					}
				}
				_braveFillTime = braveFillTime;
			}
			int braveNow = DataManager.conquest.braveNow;
			float gaugeWidth = _soulSize * braveNow;
			Vector3 localScale = _braveGage.cachedTransform.localScale;
			localScale.x = gaugeWidth;
			_braveGage.cachedTransform.localScale = localScale;
			if (DataManager.conquest.getCoquestEventData() != null)
			{
				_braveLabel.text = braveNow.ToString() + "/" + DataManager.conquest.getCoquestEventData().cmdMax;
			}
			else
			{
				// Without event data, the maximum shown is the current count itself.
				_braveLabel.text = braveNow.ToString() + "/" + braveNow.ToString();
			}
		}
		// The item row is always shown. Only its look, text, position and button state change with
		// the count held.
		int itemNum = DataManager.user.player.GetItemNum(ItemCode.PIPE_02);
		if (itemNum > 0)
		{
			if (!_nullUseItem.activeSelf)
			{
				_nullUseItem.SetActive(true);
			}
			Color color = new Color(1f, 1f, 1f, 1f);
			_useItemBase.color = useItemBaseDefault;
			_useItemIcon.color = color;
			_useItemText.color = color;
			_useItemButton.isEnabled = true;
			_useItemText.cachedTransform.localPosition = new Vector3(-212f, -3f, -1f);
			_useItemText.text = "目覚めの黄金笛を使う";
			_useItemNumText.text = "（残り：" + itemNum.ToString() + "個）";
		}
		else
		{
			if (!_nullUseItem.activeSelf)
			{
				_nullUseItem.SetActive(true);
			}
			Color color = new Color(1f, 1f, 1f, 1f);
			// The disabled look halves RGB and keeps alpha. The button base gets the same
			// treatment on its own default color.
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			_useItemIcon.color = color;
			_useItemText.color = color;
			color = useItemBaseDefault;
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			_useItemBase.color = color;
			_useItemText.cachedTransform.localPosition = new Vector3(-190f, -3f, -1f);
			_useItemButton.isEnabled = false;
			_useItemText.text = "目覚めの黄金笛をもっていません";
			_useItemNumText.text = string.Empty;
		}
		// The texture is reassigned when it is missing, unnamed, or not the requested sprite. The
		// component is disabled around the swap and then re-enabled.
		if (_bgTexture.mainTexture == null || _bgTexture.mainTexture.name.Length == 0 || _bgTexture.mainTexture.name != _spriteName)
		{
			Texture2D texture2D = null;
			texture2D = (AssetBundleManager.Get().GetObject(typeof(UnityEngine.Texture2D), _spriteName, null) as Texture2D);
			if (texture2D != null)
			{
				_bgTexture.enabled = false;
				_bgTexture.mainTexture = texture2D;
				_bgTexture.enabled = true;
				_bgTexture.color = new Color(1f, 1f, 1f, 1f);
			}
		}
	}

	public void InitWindow(GameObject parent, MapTextureManager mapTexManager)
	{
		_parent = parent;
		_mapTexManager = mapTexManager;
		int expedition_cnt = DataManager.conquest.data.expedition_cnt;
		ConquestBlockData currentBlock = DataManager.conquest.getCurrentBlock(expedition_cnt);
		int notClearNum = DataManager.conquest.getNotClearNum();
		bool flag = DataManager.conquest.isRareBatlteOnly();
		string text = string.Empty;
		if (!flag)
		{
			if (DataManager.conquest.isRareBatlte())
			{
				// In a mixed block, rare battles are subtracted so the count covers normal bases
				// only. In a rare-only block, all uncleared bases are counted against the rare
				// total.
				notClearNum -= DataManager.conquest.getRareBatlteNum();
			}
			_textRest.cachedTransform.localPosition = new Vector3(-99f, -20f, -1f);
			_textRestNum.cachedTransform.localPosition = new Vector3(79f, -20f, -1f);
			_textRest.text = "残り敵拠点数：";
			_soulBg.cachedGameObject.SetActive(true);
			text = notClearNum.ToString() + "/" + currentBlock.occurrence_cnt;
			_cautionText.text = "敵拠点数1つにつきブレイブを1消費します";
		}
		else
		{
			_textRest.cachedTransform.localPosition = new Vector3(-131f, -20f, -1f);
			_textRestNum.cachedTransform.localPosition = new Vector3(111f, -20f, -1f);
			_textRest.text = "残りボーナス拠点数：";
			_soulBg.cachedGameObject.SetActive(true);
			text = notClearNum.ToString() + "/" + DataManager.conquest.getRareBatlteNum().ToString();
			_cautionText.text = "ボーナス拠点数1つにつきブレイブを1消費します";
		}
		_textRestNum.text = text;
		BringIn();
	}

	public void BringIn()
	{
		_nullRoot.SetActive(true);
		// Playing forward makes TweenEnd return early, so the panel stays open. _decided is reset
		// so the buttons work again after a reshow.
		_tweener.Play(true);
		_isPlayingTween = true;
		_decided = false;
	}

	public void Dismiss(bool destroy)
	{
		_tweener.Play(false);
		_isPlayingTween = true;
		// The flag is read by TweenEnd once the backward tween finishes.
		_destroyOnDismiss = destroy;
	}

	public void DestroyWindow()
	{
		base.gameObject.SetActive(false);
		_mapTexManager = null;
		NGUITools.Destroy(base.gameObject);
	}

	/// <summary>
	/// After a backward tween, the panel is destroyed or only hidden. A hidden panel can be shown
	/// again with BringIn.
	/// </summary>
	private void TweenEnd()
	{
		_isPlayingTween = false;
		if (_tweener.direction == AnimationOrTween.Direction.Forward)
		{
			return;
		}
		if (_destroyOnDismiss)
		{
			DestroyWindow();
		}
		else
		{
			_nullRoot.SetActive(false);
		}
	}

	public void setEnableButton(bool flag)
	{
		// Passing false locks SelectConquestHome, GoNextTurn and GoHome. Passing true reopens
		// them.
		_decided = !flag;
	}

	public void SelectConquestHome()
	{
		if (_decided)
		{
			return;
		}
		_decided = true;
		// Unlike GoHome and GoNextTurn, this call passes true as the message argument.
		_parent.SendMessage("SelectConquestHome", true);
	}

	public void GoNextTurn()
	{
		if (_decided)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_decided = true;
		_parent.SendMessage("GoNextTurn");
	}

	public void GoHome()
	{
		if (_decided)
		{
			return;
		}
		_decided = true;
		_parent.SendMessage("GoHome");
	}

	/// <summary>
	/// Unlike the other handlers, this one does not check or set _decided. DontRequireReceiver
	/// means a parent without EntryBraveryTime raises no error.
	/// </summary>
	private void SelectUseItem()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		PanelAreaMap._setRouteOpenEffect = false;
		_parent.SendMessage("EntryBraveryTime", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// This is the item button base color when enabled. Update halves its RGB when the item is not
	/// held.
	/// </summary>
	private static readonly Color useItemBaseDefault = new Color(0.9f, 0.71f, 0.35f, 1f);

	public UILabel _textRest;

	public UILabel _textRestNum;

	public GameObject _nullRoot;

	public UITweener _tweener;

	public GameObject _nullBrave;

	public GameObject _nullBraveryTime;

	public UISlicedSprite _braveGage;

	public UILabel _braveLabel;

	public UITexture _bgTexture;

	private GameObject _parent;

	private ItemDetail _rewardItem;

	public GameObject _nullUseItem;

	public UISlicedSprite _useItemBase;

	public UISprite _useItemIcon;

	public UILabel _useItemText;

	public UILabel _useItemNumText;

	public UIButton _useItemButton;

	public UISprite _soulBg;

	public UILabel _cautionText;

	public Transform _soulIcon;

	public UILabel _txtRefreshTime;

	public UILabel _braveryRestTime;

	private int _braveFillTime;

	private MapTextureManager _mapTexManager;

	private readonly string _spriteName = "TurnEnd_1";

	private ConquestParam _conquestParam;

	private bool _decided;

	private bool _isPlayingTween;

	private bool _destroyOnDismiss;

	/// <summary>
	/// This starting value is always overwritten in Awake.
	/// </summary>
	private float _soulSize = 26f;
}
