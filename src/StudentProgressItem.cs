/*
 * Fills one row of a student progress list from a FriendInfo: name, rank, battle counts and friend
 * icon. It also chooses which of three switch objects is visible. Students with battle history and
 * a reward list get a reward selector, which is created once and reused. Otherwise a student who
 * contracted today shows the New state, and every other student shows the None state with a cheer
 * item. GetTableID and GetCurrentIndex forward to the selector and return 0 while none exists.
 */
using UnityEngine;

/// <summary>
/// 生徒進捗画面のアイテム.
/// </summary>
public class StudentProgressItem : MonoBehaviour 
{
	public	UILabel 				_labelName;
	public	UILabel					_labelRank;
	public	UILabel					_labelQuestNum;
	public	GameObject				_nullFriendInfoIcon;

	private FriendInfoIcon			_friendInfoIcon;

	public	GameObject				_nullSelectStudentReward;

	private SelectStudentReward		_selectStudentReward;
	private CheerStudentItem		_cheerStudentItem;

	/// <summary>
	/// The values index _nullSwitch, so that array needs at least three objects in this order.
	/// </summary>
	private enum SwitchType
	{
		Normal = 0,
		None = 1,
		New = 2
	}
	public	GameObject[]			_nullSwitch;

	private FriendInfo				_friendInfo;		// このアイテムが持つサポートの情報.

	/// <summary>
	/// 友達を取得.
	/// </summary>
	/// <returns>友達の情報.</returns>
	public FriendInfo GetFriendInfo()
	{
		return _friendInfo;
	}

	public int GetTableID()
	{
		if (_selectStudentReward != null)
		{
			return _selectStudentReward.GetTableID();
		}

		return 0;
	}

	public int GetCurrentIndex()
	{
		if (_selectStudentReward != null)
		{
			return _selectStudentReward.GetCurrentIndex();
		}

		return 0;
	}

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
	public void Initialize(FriendInfo info, CardResourceManager texManager, Texture2D dummyIcon)
	{
		// A null info leaves the row untouched, including any earlier _friendInfo.
		if (info == null)
		{
			return;
		}

		_friendInfo = info;

		int total = 0;
		int succeeded = 0;
		if (info.achievement_hist != null)
		{
			// Total challenges are wins plus losses; 7 wins and 3 losses read as 10 battles and 7
			// wins. Without history both are 0.
			total = info.achievement_hist.succeeded + info.achievement_hist.failed;
			succeeded = info.achievement_hist.succeeded;
		}

		_labelName.text = info.name;
		_labelRank.text = "Rank " + info.lv;
		_labelQuestNum.text = "バトルに" + total + "回挑戦！\n" + succeeded + "回勝利しました！";

		// アイコン、リバースパネル、.
		if(_friendInfoIcon == null)
		{
			// The icon is created only once per row, so initializing a reused row refreshes the
			// icon instead of adding another.
			GameObject obj = NGUITools.AddChild(_nullFriendInfoIcon, Resources.Load("2D/Prefab/Friend/FriendInfoIcon") as GameObject);
			_friendInfoIcon = obj.GetComponent<FriendInfoIcon>();
		}

		if (_friendInfoIcon != null)
		{
			_friendInfoIcon.Initialize(info);
		}

		// 報酬受け取り期間内の生徒なら
		if(info.achievement_hist != null && info.achievement_hist.GetSum() > 0 && DataManager.teacher != null && DataManager.teacher.masterData != null && DataManager.teacher.masterData.GetRewardList(info.table_id) != null)
		{
			// Reached only when the battle history sum is above 0 and the teacher master data has
			// a reward list for this table ID.
			if (_selectStudentReward == null)
			{
				GameObject obj = NGUITools.AddChild(_nullSelectStudentReward, Resources.Load("2D/Prefab/Friend/Teacher/SelectStudentReward") as GameObject);
				_selectStudentReward = obj.GetComponent<SelectStudentReward>();
			}

			if (_selectStudentReward != null)
			{
				if (DataManager.teacher != null && DataManager.teacher.masterData != null)
				{
					// The selector starts at index 0 of the reward list.
					_selectStudentReward.Initialize(DataManager.teacher.masterData.GetRewardList(info.table_id), 0, texManager, dummyIcon);
				}
			}

			_nullSwitch[(int)SwitchType.Normal].SetActive(true);
			_nullSwitch[(int)SwitchType.None].SetActive(false);
			_nullSwitch[(int)SwitchType.New].SetActive(false);
		}
		else
		{
			// 今日初回戦闘して契約を結んだなら
			if(info.established_on_today)
			{
				_nullSwitch[(int)SwitchType.Normal].SetActive(false);
				_nullSwitch[(int)SwitchType.None].SetActive(false);
				_nullSwitch[(int)SwitchType.New].SetActive(true);
			}
			else
			{
				if(_cheerStudentItem == null)
				{
					// Created once and placed under the same anchor as the reward selector.
					GameObject obj = NGUITools.AddChild(_nullSelectStudentReward, Resources.Load("2D/Prefab/Friend/Teacher/CheerStudentItem") as GameObject);
					_cheerStudentItem = obj.GetComponent<CheerStudentItem>();
				}

				if(_cheerStudentItem != null)
				{
				}

				_nullSwitch[(int)SwitchType.Normal].SetActive(false);
				_nullSwitch[(int)SwitchType.None].SetActive(true);
				_nullSwitch[(int)SwitchType.New].SetActive(false);
			}
		}
	}
}
