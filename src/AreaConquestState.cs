using UnityEngine;

/// <summary>
/// Header of the area map's conquest event panel: the event name and the first-clear reward.
/// </summary>
public class AreaConquestState : MonoBehaviour
{
	public GameObject _btnInfo;
	public UILabel _eventName;
	public GameObject _nullFirstReward;
	public CommonItemIcon _commonItemIcon;
	public UILabel _rewardNum;

	private CardResourceManager _texManager;

	public void Initialize(string eventName, FirstClearReward firstClearRwd)
	{
		_texManager = gameObject.GetComponent<CardResourceManager>();
		string text = "討伐戦イベント";
		if (eventName != null && eventName.Length > 0) {
			text = eventName;
		}
		_eventName.text = text;

		// A reward without a dropped item is not shown.
		if (firstClearRwd == null || firstClearRwd.treasure == 0) {
			_nullFirstReward.SetActive(false);
			return;
		}
		_nullFirstReward.SetActive(true);
		Texture2D dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		_commonItemIcon.Initialize(firstClearRwd.type, firstClearRwd.id, _texManager, dummyIcon);
		_rewardNum.text = "×" + firstClearRwd.val.ToString();
	}

	public void HideInfoButton(bool hide)
	{
		_btnInfo.SetActive(!hide);
	}
}
