/*
 * Shows the cover event's title and the points left to its next reward, and forwards taps to an
 * owner as a SelectCoverIcon message. Initialize stores the owner and calls UpdatePoint, which
 * picks one of three display groups from DataManager.cover.
 */
using UnityEngine;

public class CoverIcon : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void UpdatePoint()
	{
		int restPoint = DataManager.cover.next - DataManager.cover.point;
		// A negative point shows the initial group. Otherwise a positive remainder shows the next
		// group: for example, next 500 and point 320 show "180pt". A remainder of zero or less
		// shows the reached group.
		if (DataManager.cover.point < 0)
		{
			this._nullNextEnable.SetActive(false);
			this._nullNextDisable.SetActive(false);
			this._nullInit.SetActive(true);
		}
		else if (restPoint > 0)
		{
			this._nullNextEnable.SetActive(true);
			this._nullNextDisable.SetActive(false);
			this._nullInit.SetActive(false);
			this._labelPoint.text = restPoint + "pt";
		}
		else
		{
			this._nullNextEnable.SetActive(false);
			this._nullNextDisable.SetActive(true);
			this._nullInit.SetActive(false);
		}
	}

	public void Initialize(GameObject owner)
	{
		this._owner = owner;
		this._labelTitle.text = DataManager.gameinfo.cover.name;
		this.UpdatePoint();
	}

	public void OnTouch()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._owner.SendMessage("SelectCoverIcon", SendMessageOptions.DontRequireReceiver);
	}

	public UILabel _labelTitle;

	public UILabel _labelPoint;

	public GameObject _nullNextEnable;

	public GameObject _nullNextDisable;

	public GameObject _nullInit;

	private GameObject _owner;
}
