/*
 * One teacher list row: it shows name, comment, rank, time since last play and an icon created
 * once. Tapping OK plays a sound and sends SelectTeacher with the stored FriendInfo to the owner
 * given to Initialize.
 */
using UnityEngine;

/// <summary>
/// 先生一覧画面のアイテム.
/// </summary>
public class TeacherListItem : MonoBehaviour 
{
	public UILabel 		_friendName;
	public UILabel		_friendRank;
	public UILabel		_friendMessage;
	public UILabel		_lastPlayTime;	// 最終更新日.

	public	GameObject	_nullFriendInfoIcon;
	private FriendInfoIcon	_friendInfoIcon;

	private GameObject	_owner;
	private FriendInfo	_friendInfo;		// このアイテムが持つサポートの情報.

	// Use this for initialization
	private void Awake () 
	{
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="info">持たせる情報.</param>
	public void Initialize(GameObject owner, FriendInfo info)
	{
		// A null info returns before the owner is stored, so OnTapOK keeps any earlier owner and
		// info, or sends nothing if no owner was ever set.
		if (info == null)
		{
			return;
		}

		_owner = owner;
		_friendInfo = info;
		_friendName.text = info.name;
		if (info.comment == null)
		{
			// A null comment shows PlayerInfo.INIT_COMMENT instead.
			_friendMessage.text = PlayerInfo.INIT_COMMENT;
		}
		else
		{
			_friendMessage.text = info.comment;
		}
		_friendRank.text = info.lv.ToString();
		_lastPlayTime.text = DataManager.getDiffTime(info.lasttime, false);

		if (_friendInfoIcon == null)
		{
			GameObject obj = NGUITools.AddChild(_nullFriendInfoIcon, Resources.Load("2D/Prefab/Friend/FriendInfoIcon") as GameObject);
			_friendInfoIcon = obj.GetComponent<FriendInfoIcon>();
		}

		if (_friendInfoIcon != null)
		{
			_friendInfoIcon.Initialize(info);
		}
	}

	/// <summary>
	/// OKタップ時のメッセージ受信.
	/// </summary>
	private void OnTapOK()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if (_owner != null)
		{
			// Unity SendMessage calls SelectTeacher on components of the owner object, passing
			// this row's FriendInfo.
			_owner.SendMessage("SelectTeacher", _friendInfo);
		}
	}
}
