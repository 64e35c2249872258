/*
 * Drives an event status panel with the event title, victory points, points left to the next
 * reward with its item icon, a fever banner with time left, and an info button that opens a web
 * dialog. Initialize must run before SetVictoryPoint, because it fetches the texture manager and
 * placeholder icon and resets the cached values to -1. SetFeverInfo and HideFeverInfo share the
 * object's Animation component. _isInfoOpen stays true while a web dialog is shown, so a second
 * tap does not open another one.
 */
using System;
using UnityEngine;

public class AreaCompState : MonoBehaviour
{
	private void Awake()
	{
		this._nullFeverInfo.SetActive(false);
	}

	public void Initialize(string eventName)
	{
		this._texManager = base.gameObject.GetComponent<CardResourceManager>();
		this._dummyIcon = (Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D);
		// Built-in default title, used when eventName is null or empty.
		string text = "戦の年代記イベント";
		if (eventName != null && eventName.Length > 0)
		{
			text = eventName;
		}
		this._eventName.text = text;
		this._winPoint.text = "0pt";
		this._rewardRestPt.text = "0pt";
		// The -1 sentinels make the first SetVictoryPoint call differ from the cache even when the
		// point is 0, so the labels are always written once.
		this._point = -1;
		this._rewardPt = -1;
		this._time = string.Empty;
		this._isInfoOpen = false;
	}

	public void SetVictoryPoint(int point, int rewardPt)
	{
		// Labels are redrawn only when a value changes. A changed point also forces the
		// remaining-points label to be recalculated.
		bool pointChanged = this._point != point;
		if (pointChanged)
		{
			this._winPoint.text = point.ToString() + "pt";
			this._point = point;
		}
		if (this._rewardPt != rewardPt || pointChanged)
		{
			// Example: point 120 and rewardPt 200 give 80, so the next-reward group shows "80pt".
			// A rewardPt of 0, or a point at or above rewardPt, shows the disabled group instead.
			int num = rewardPt - point;
			if (rewardPt > 0 && num > 0)
			{
				this._nullNextEnable.SetActive(true);
				this._nullNextDisable.SetActive(false);
				this._rewardRestPt.text = num.ToString() + "pt";
				// Only the first item of the next reward is shown. With no item list the icon
				// keeps whatever it showed before.
				if (DataManager.cover.next_reward != null && DataManager.cover.next_reward.item_list != null && DataManager.cover.next_reward.item_list.Length > 0)
				{
					ItemDetail itemDetail = DataManager.cover.next_reward.item_list[0];
					if (itemDetail != null)
					{
						this._commonItemIcon.Initialize(itemDetail.type, itemDetail.id, this._texManager, this._dummyIcon);
					}
				}
			}
			else
			{
				this._nullNextEnable.SetActive(false);
				this._nullNextDisable.SetActive(true);
			}
			this._rewardPt = rewardPt;
		}
	}

	public void HideInfoButton(bool hide)
	{
		this._btnInfo.SetActive(!hide);
	}

	public void SetFeverInfo(FeverType type, string timeLeft)
	{
		// The animation starts only if it is not already playing, so repeated calls do not restart
		// it.
		if (!base.GetComponent<Animation>().isPlaying)
		{
			base.GetComponent<Animation>().Play();
		}
		if (type == FeverType.None)
		{
			this._nullFeverInfo.SetActive(false);
		}
		else
		{
			this._nullFeverInfo.SetActive(true);
			// GreatFever shows the special child, and any other non-None type shows the normal
			// one.
			if (type == FeverType.GreatFever)
			{
				this._normalFever.SetActive(false);
				this._spFever.SetActive(true);
			}
			else
			{
				this._normalFever.SetActive(true);
				this._spFever.SetActive(false);
			}
		}
		if (this._time != timeLeft)
		{
			this._feverTimeLeft.text = "あと " + timeLeft;
		}
	}

	public void HideFeverInfo()
	{
		if (this._nullFeverInfo.activeSelf)
		{
			base.GetComponent<Animation>().Stop();
			// Sampling the clip at time 0 after stopping puts the animated objects back in their
			// first-frame pose, so the next Play starts from a known state.
			base.GetComponent<Animation>().clip.SampleAnimation(base.gameObject, 0f);
			this._nullFeverInfo.SetActive(false);
		}
	}

	private bool IsFeverInfoActive()
	{
		return this._nullFeverInfo.activeSelf;
	}

	private void OnTapInfo()
	{
		// Ignores taps while a dialog from an earlier tap is still open.
		if (this._isInfoOpen)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._isInfoOpen = true;
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		gameObject.name = "Panel_Web";
		PanelWebDialog webDialog = gameObject.GetComponent<PanelWebDialog>();
		string webTitle = "【戦の年代記イベント情報！】";
		webDialog.SetWebViewDialog(delegate(bool sel)
		{
			// The callback can run after this component is destroyed. Unity's overloaded == makes
			// this == null true for a destroyed object, so the callback then returns without
			// touching fields.
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			if (webDialog == null)
			{
				return;
			}
			webDialog.Dismiss(true);
			// Clearing the captured reference makes any later call of the same callback return
			// early.
			webDialog = null;
			this._isInfoOpen = false;
			DataManager.session.setNewsShown();
		}, webTitle, DataManager.accessor.getWebURL("web/cover"));
	}

	public GameObject _btnInfo;

	public UILabel _eventName;

	public UILabel _winPoint;

	public UILabel _rewardRestPt;

	public GameObject _nullRewardInfo;

	public Transform _infoBase;

	public Transform _feverEffect;

	public GameObject _nullFeverInfo;

	public GameObject _normalFever;

	public GameObject _spFever;

	public UILabel _feverTimeLeft;

	public CommonItemIcon _commonItemIcon;

	public GameObject _nullNextEnable;

	public GameObject _nullNextDisable;

	private int _point;

	private int _rewardPt;

	private string _time;

	private bool _isInfoOpen;

	private CardResourceManager _texManager;

	private Texture2D _dummyIcon;
}
