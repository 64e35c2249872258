/*
 * Keeps the data for a scheduled stage content and answers queries about it: master arrays
 * (contents with schedules and area positions, per-stage definitions, point rewards), the player's
 * progress per content, and the last battle result. Most queries take a server time, keep only
 * schedules whose start..end window contains it (both ends included), and then match an area id
 * against the schedule's position list. Lookups chain from content id to schedule, then to
 * stage_id, then to content data and its stage list. Map selection, current ids and _selectedInfo
 * are set by callers and read back later, and _uzuResultInfo must be assigned before the result
 * queries return anything. daVarious loads quest-event data from a parsed JSON object and answers
 * bonus queries for events active at the current server time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class daUzu
{
	/// <summary>
	/// Pairs a content id with one of its schedule ids; GetUzuInfoSet returns one of these for each
	/// active schedule that shows in a given area.
	/// </summary>
	public struct UzuInfoSet
	{
		public int _uzuId;
		public int _scheduleId;

		public UzuInfoSet( int uzuId, int scheduleId )
		{
			_uzuId = uzuId;
			_scheduleId = scheduleId;
		}
	}

	/// <summary>
	/// Label text plus a selected and a hidden color for one difficulty id, handed out by
	/// GetBossDifficultSet.
	/// </summary>
	public class BossDifficultSet
	{
		public string _word;
		public Color _selectedColor;
		public Color _hideColor;

		public BossDifficultSet( string word, Color selectedColor, Color hideColor )
		{
			_word = word;
			_selectedColor = selectedColor;
			_hideColor = hideColor;
		}
	}

	public UzuMasterConst info;
	public UzuMasterData[] uzu;
	public UzuMasterContentData[] stage;
	public UzuResultInfo _uzuResultInfo;
	public UzuUserData[] uzuUser;
	/// <summary>
	/// Stays null until SetSelectedUzuInfo first runs and goes back to null in
	/// ClearSelectedUzuInfo; between those calls the same instance is reused.
	/// </summary>
	UzuSelectedInfo _selectedInfo = null;

	/// <summary>
	/// Keys run from 0 with no gaps, and GetBossDifficultSet relies on that by comparing an id with
	/// Count. Entry 0 has an empty word and is the fallback for ids that are too large.
	/// </summary>
	static readonly Dictionary<int, BossDifficultSet> BossDifficultSetDic = new Dictionary<int, BossDifficultSet>
	{
		{ 0, new BossDifficultSet(string.Empty, Color.white, Color.gray) },
		{ 1, new BossDifficultSet("上級", new Color(0.9764706f, 0.7058824f, 0.35686275f), new Color(0.3764706f, 0.27058825f, 0.13725491f)) },
		{ 2, new BossDifficultSet("超上級", new Color(0.8901961f, 0.06666667f, 0.92156863f), new Color(0.29803923f, 0.019607844f, 0.29411766f)) },
		{ 3, new BossDifficultSet("地獄級", new Color(1f, 0f, 0f), new Color(0.29803923f, 0f, 0f)) }
	};

	public static readonly int UzuOpenUserRank = 100;

	public static readonly int UzuPlaceBgId = 3002;
	public static readonly int UzuAreaIconId = 92;
	public static readonly int UzuBattleBgId = 130;
	public static readonly int UzuStageNoMin = 1;

	public static readonly string ChallengeKeyName = "チャレンジ権";

	public static readonly string UzuBannerName = "banner_uzu";

	public static readonly string WebURLSchedule = "web/uzu";
	public static readonly string WebURLOnlyHowToUse = "help/about_uzu.html";
	public static readonly string WebURLScheduleTitle = "【深淵の渦 情報】";
	public static readonly string WebURLOnlyHowToUseTitle = "【深淵の渦 情報】";

	public int MapSelectedUzuId { get; set; }
	public int MapSelectedScheduleId { get; set; }
	public int MapSelectedAreaId { get; set; }

	public int NowUzuId { get; set; }
	public int NowUzuAreaId { get; set; }
	public int NowUzuScheduleId { get; set; }

	public int SelectedStageNo { get; set; }

	/// <summary>
	/// This property and the five like it below read info and give 0 while info is unset, so
	/// callers see zero limits and counts until the constant data is assigned.
	/// </summary>
	public int ResetChallengeNum
	{
		get { return info != null ? info.uzu_key_init : 0; }
	}

	public int ChallengeNumMax
	{
		get { return info != null ? info.uzu_key_max : 0; }
	}

	public int ChallengeIntervalRecoverNum
	{
		get { return info != null ? info.uzu_key_recover_1day : 0; }
	}

	public int ChallengeItemRecoverNum
	{
		get { return info != null ? info.uzu_key_recover_item : 0; }
	}

	public int ChallengeItemUseNum
	{
		get { return info != null ? info.uzu_key_recover_use : 0; }
	}

	public int IntervalRecoverTime
	{
		get { return info != null ? info.uzu_key_update_time : 0; }
	}

	/// <summary>
	/// Pads the id to at least three digits, so id 7 gives "UzuSelectStage_Uzu007" and id 1234
	/// keeps all four digits; each content gets its own key.
	/// </summary>
	public static string GetPlayerPrefsSelectedStageWord(int uzuId)
	{
		return "UzuSelectStage_Uzu" + uzuId.ToString("D3");
	}

	/// <summary>
	/// Returns false while user or player data is absent; otherwise it defers to the rank overload
	/// with the player's lv.
	/// </summary>
	public static bool IsUzuOpen()
	{
		if (DataManager.user == null || DataManager.user.player == null)
		{
			return false;
		}

		return IsUzuOpen(DataManager.user.player.lv);
	}

	public static bool IsUzuOpen(int userRank)
	{
		// The comparison is inclusive, so a rank exactly equal to UzuOpenUserRank already opens
		// the content.
		return userRank >= UzuOpenUserRank;
	}

	/// <summary>
	/// Nulls the two master arrays on the instance held by DataManager.Uzu; info, uzuUser and the
	/// result info are left as they are.
	/// </summary>
	public void ClearMaster()
	{
		DataManager.Uzu.uzu = null;
		DataManager.Uzu.stage = null;
	}

	public bool IsAppear(int areaId)
	{
		List<int> areaUzuList = GetAreaUzuList(areaId);
		if (areaUzuList != null && areaUzuList.Count > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the active contents through DataManager.Uzu at the current server time, then checks
	/// each active schedule with GetMasterArea. An id is added once for every matching schedule, so
	/// one content with two active schedules in the same area appears twice. The result is never
	/// null: it is empty when no master data is loaded.
	/// </summary>
	public List<int> GetAreaUzuList(int areaId)
	{
		List<int> appearList = new List<int>();

		int nowTime = DataManager.getServerTime();
		List<UzuMasterData> masterList = DataManager.Uzu.GetUzuMasterList(nowTime);
		if (masterList == null)
		{
			return appearList;
		}

		foreach (UzuMasterData d in masterList)
		{
			List<UzuMasterSchedule> scheduleList = d.GetMasterScheduleList(nowTime);
			if (scheduleList == null)
			{
				continue;
			}

			foreach (UzuMasterSchedule s in scheduleList)
			{
				if (s.GetMasterArea(areaId) != null)
				{
					appearList.Add(d.uzu_id);
				}
			}
		}

		return appearList;
	}

	/// <summary>
	/// Gives 0 when either the content or the schedule is unknown; GetMasterContent then searches
	/// for stage_id 0.
	/// </summary>
	public int GetMasterStageId(int uzuId, int scheduleId)
	{
		UzuMasterData uzuMasterData = GetUzuMaster(uzuId);
		if (uzuMasterData == null)
		{
			return 0;
		}

		UzuMasterSchedule schedule = uzuMasterData.GetMasterSchedule(scheduleId);
		if (schedule == null)
		{
			return 0;
		}

		return schedule.data.stage_id;
	}

	public UzuMasterContentData GetMasterContent(int uzuId, int scheduleId)
	{
		int stageId = GetMasterStageId(uzuId, scheduleId);
		return GetMasterContent(stageId);
	}

	/// <summary>
	/// Linear search in which the first content with a matching stage_id wins; null when the array
	/// is unset or nothing matches.
	/// </summary>
	public UzuMasterContentData GetMasterContent(int stageId)
	{
		if (stage == null)
		{
			return null;
		}

		foreach (UzuMasterContentData c in stage)
		{
			if (c.stage_id == stageId)
			{
				return c;
			}
		}

		return null;
	}

	/// <summary>
	/// Falls back to StageLv_01 both when there is no stage list and when stageNo is not in it, so
	/// the caller cannot tell a missing stage from a level-1 stage.
	/// </summary>
	public UzuStageLv GetStageLv(int stageId, int stageNo)
	{
		List<UzuMasterStage> stageList = GetStageList(stageId);
		if (stageList == null || stageList.Count == 0)
		{
			return UzuStageLv.StageLv_01;
		}

		foreach (UzuMasterStage s in stageList)
		{
			if (s.stage != stageNo)
			{
				continue;
			}

			return s.lv;
		}

		return UzuStageLv.StageLv_01;
	}

	public bool IsBoss(int stageId, int stageNo)
	{
		List<UzuMasterStage> stageList = GetStageList(stageId);
		if (stageList == null || stageList.Count == 0)
		{
			return false;
		}

		foreach (UzuMasterStage s in stageList)
		{
			if (s.stage != stageNo)
			{
				continue;
			}

			return s.boss_flag;
		}

		return false;
	}

	/// <summary>
	/// Null only when stage is unset; an unknown stageId yields an empty list. Only the first
	/// content with the id is copied, because of the break.
	/// </summary>
	List<UzuMasterStage> GetStageList(int stageId)
	{
		if (stage == null)
		{
			return null;
		}

		List<UzuMasterStage> stageList = new List<UzuMasterStage>();
		foreach (UzuMasterContentData c in stage)
		{
			if (c.stage_id != stageId)
			{
				continue;
			}

			stageList.AddRange(c.stage_list);
			break;
		}

		return stageList;
	}

	/// <summary>
	/// Ids at or above Count fall back to entry 0: with four entries, id 5 returns the set that has
	/// an empty word and white and gray colors.
	/// </summary>
	public static BossDifficultSet GetBossDifficultSet(int difficultId)
	{
		if (BossDifficultSetDic == null)
		{
			return null;
		}

		if (BossDifficultSetDic.Count <= difficultId)
		{
			if (BossDifficultSetDic.Count > 0)
			{
				return BossDifficultSetDic[0];
			}

			return null;
		}
		else
		{
			return BossDifficultSetDic[difficultId];
		}
	}

	/// <summary>
	/// Creates the holder on the first call and overwrites every field after that.
	/// GetSelectedUzuInfo hands out this same object, so references taken earlier see later
	/// changes.
	/// </summary>
	public void SetSelectedUzuInfo(int uzuId, int areaId, int scheduleId, string questName, int stageNo, int home, int homeRate, int needUzuKey)
	{
		if (_selectedInfo == null)
		{
			_selectedInfo = new UzuSelectedInfo();
		}
		_selectedInfo._uzuId = uzuId;
		_selectedInfo._areaId = areaId;
		_selectedInfo._scheduleId = scheduleId;
		_selectedInfo._questName = questName;
		_selectedInfo._stageNo = stageNo;
		_selectedInfo._home = home;
		_selectedInfo._homeRate = homeRate;
		_selectedInfo._needUzuKey = needUzuKey;
	}

	public UzuSelectedInfo GetSelectedUzuInfo()
	{
		return _selectedInfo;
	}

	public void ClearSelectedUzuInfo()
	{
		_selectedInfo = null;
	}

	/// <summary>
	/// Null when uzu is unset; otherwise a list, possibly empty, of contents that have any schedule
	/// covering time.
	/// </summary>
	public List<UzuMasterData> GetUzuMasterList(int time)
	{
		if (uzu == null)
		{
			return null;
		}

		List<UzuMasterData> list = new List<UzuMasterData>();
		foreach (UzuMasterData u in uzu)
		{
			if (u.IsScheduling(time))
			{
				list.Add(u);
			}
		}

		return list;
	}

	/// <summary>
	/// Linear search on uzu_id; the first match wins, and null means no master data or no match.
	/// </summary>
	public UzuMasterData GetUzuMaster(int uzuId)
	{
		if (uzu == null)
		{
			return null;
		}

		foreach (UzuMasterData u in uzu)
		{
			if (u.uzu_id == uzuId)
			{
				return u;
			}
		}

		return null;
	}

	/// <summary>
	/// Same search over the user progress array; null when progress is unset or has no entry for
	/// the id.
	/// </summary>
	public UzuUserData GetUzuUser(int uzuId)
	{
		if (uzuUser == null)
		{
			return null;
		}

		foreach (UzuUserData u in uzuUser)
		{
			if (u.uzu_id == uzuId)
			{
				return u;
			}
		}

		return null;
	}

	/// <summary>
	/// 現在表示できる渦のID + ScheduleIDを返す
	/// 指定されたAreaIDで表示できるものだけを返す
	/// </summary>
	/// <param name="time"></param>
	/// <param name="areaId"></param>
	/// <returns></returns>
	public List<UzuInfoSet> GetUzuInfoSet(int time, int areaId)
	{
		// Null only when uzu is unset; entries and schedules that are null are skipped rather than
		// ending the scan.
		if (uzu == null)
		{
			return null;
		}

		List<UzuInfoSet> infoList = new List<UzuInfoSet>();
		foreach (UzuMasterData master in uzu)
		{
			if (master == null || master.schedule == null)
			{
				continue;
			}

			foreach (UzuMasterSchedule term in master.schedule)
			{
				if (term == null)
				{
					continue;
				}

				// The window includes both start and end, the same test as
				// UzuMasterSchedule.IsScheduling. IsAppear returns false when pos is null.
				if (term.start <= time && time <= term.end)
				{
					if (term.data == null)
					{
						continue;
					}

					if (term.data.IsAppear(areaId))
					{
						// Adds one pair for every matching schedule, so a content can appear more
						// than once with different schedule ids.
						infoList.Add(new UzuInfoSet(master.uzu_id, term.schedule_id));
					}
				}
			}
		}

		return infoList;
	}

	/// <summary>
	/// リザルト表示において新規Openになるステージを返す
	/// </summary>
	/// <param name="uzuId"></param>
	/// <param name="scheduleId"></param>
	public List<int> GetResultNewStageList(int uzuId, int scheduleId)
	{
		// Returns null when there is no result, when the result belongs to another content, when
		// no master stages are found, or when the cleared level did not rise.
		if (_uzuResultInfo == null || _uzuResultInfo.UzuId != uzuId)
		{
			return null;
		}

		UzuMasterContentData masterContent = GetMasterContent(uzuId, scheduleId);
		if (masterContent == null || masterContent.stage_list == null)
		{
			return null;
		}

		if (!_uzuResultInfo.IsLevelUp())
		{
			return null;
		}

		UzuUserData preUserData = _uzuResultInfo.PreResultUzuUser;
		UzuUserData newUserData = _uzuResultInfo.NewResultUzuUser;

		List<int> resultList = new List<int>();
		for (int i = 0; i < masterContent.stage_list.Length; i++)
		{
			UzuMasterStage s = masterContent.stage_list[i];

			// Lists stages whose unlock level is above the previous cleared level and exactly
			// equal to the new one. If the level jumps past an intermediate value, a stage that
			// unlocks at the intermediate level is not listed, while one that unlocks at the new
			// level is.
			if (preUserData.cleared_lv < s.cleared_lv && newUserData.cleared_lv == s.cleared_lv)
			{
				resultList.Add(s.stage);
			}
		}

		return resultList;
	}

	/// <summary>
	/// Gives -1 when user data is missing; otherwise the highest stage number the user's cleared
	/// level unlocks, or 0 when none is unlocked.
	/// </summary>
	public int GetSelecteableStageNoMax(int uzuId, int scheduleId, UzuUserData uzuUserData)
	{
		if (uzuUserData == null)
		{
			return -1;
		}

		UzuMasterContentData masterContent = GetMasterContent(uzuId, scheduleId);
		int stageNoMax = masterContent.GetSelectableStageNoMax(uzuUserData.cleared_lv);
		return stageNoMax;
	}

	/// <summary>
	/// Reads the flag stored on the result info; false when no result is held.
	/// </summary>
	public bool IsNewStageAppear()
	{
		if (_uzuResultInfo == null)
		{
			return false;
		}

		return _uzuResultInfo.IsStageAppeared;
	}

	/// <summary>
	/// True when at least one content has a schedule covering time, whatever the area.
	/// </summary>
	public bool IsSomeUzuAppear(int time)
	{
		List<UzuMasterData> list = GetUzuMasterList(time);
		return list != null && list.Count > 0;
	}

	/// <summary>
	/// クエストに挑戦出来る状態か
	/// </summary>
	public bool IsValid(int uzuId, int scheduleId, int areaId, int time)
	{
		// The local uzu hides the field of the same name. The checks run in order: the content
		// exists, the schedule id belongs to it, the area is among the schedule's positions, and
		// time falls inside the window.
		UzuMasterData uzu = GetUzuMaster(uzuId);
		if (uzu == null)
		{
			return false;
		}

		UzuMasterSchedule schedule = uzu.GetMasterSchedule(scheduleId);
		if (schedule == null)
		{
			return false;
		}

		UzuMasterArea area = schedule.GetMasterArea(areaId);
		if (area == null)
		{
			return false;
		}

		if (!schedule.IsScheduling(time))
		{
			return false;
		}

		return true;
	}
}

/// <summary>
/// Constants read by daUzu's challenge-count properties; while no instance is assigned, those
/// properties report 0.
/// </summary>
public class UzuMasterConst
{
	public int uzu_key_init;
	public int uzu_key_max;
	public int uzu_key_recover_1day;
	public int uzu_key_recover_item;
	public int uzu_key_recover_use;
	public int uzu_key_update_time;
}

/// <summary>
/// Values copied in by SetSelectedUzuInfo and read back by callers through GetSelectedUzuInfo.
/// </summary>
public class UzuSelectedInfo
{
	public int _uzuId;
	public int _areaId;
	public int _scheduleId;
	public string _questName;
	public int _stageNo;
	public int _home;
	public int _homeRate;
	public int _needUzuKey;
}

public class UzuMasterPos
{
	public int area;
	public float posx;
	public float posy;
}

/// <summary>
/// A schedule's payload: stage_id links to UzuMasterContentData.stage_id, and pos lists the areas
/// where the content shows, each with coordinates.
/// </summary>
public class UzuMasterArea
{
	public int uzu_id;
	public UzuMasterPos[] pos;

	public int stage_id;
	public int home;

	public bool IsAppear(int areaId)
	{
		if (pos == null)
		{
			return false;
		}

		foreach (UzuMasterPos p in pos)
		{
			if (p.area == areaId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Both outs are zeroed first, so a false return always leaves them at (0, 0); the first
	/// matching area supplies the coordinates.
	/// </summary>
	public bool GetPos(int areaId, out float posX, out float posY)
	{
		posX = 0.0f;
		posY = 0.0f;

		if (pos == null)
		{
			return false;
		}

		foreach (UzuMasterPos p in pos)
		{
			if (p.area == areaId)
			{
				posX = p.posx;
				posY = p.posy;
				return true;
			}
		}

		return false;
	}
}

public class UzuMasterSchedule
{
	public int start;
	public int end;
	public int schedule_id;
	public UzuMasterArea data;

	/// <summary>
	/// Returns the whole data object when any position matches areaId, so the caller gets stage_id
	/// and home along with the match.
	/// </summary>
	public UzuMasterArea GetMasterArea(int areaId)
	{
		if (data != null)
		{
			foreach (UzuMasterPos p in data.pos)
			{
				if (p.area == areaId)
				{
					return data;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Both ends are inclusive: a time equal to end still counts.
	/// </summary>
	public bool IsScheduling(int time)
	{
		if (start <= time && time <= end)
		{
			return true;
		}

		return false;
	}
}

public class UzuMasterPointRewardItem
{
	public TreasureKind type;
	public int id;
	public int val;
	public int border;
}

/// <summary>
/// The methods below treat reward_list as ordered by ascending border.
/// </summary>
public class UzuMasterPointReward
{
	public UzuMasterPointRewardItem[] reward_list;

	/// <summary>
	/// Takes the border of the last entry as the maximum for one cycle, which relies on that
	/// ascending order.
	/// </summary>
	public int GetOneCyclePointMax()
	{
		if (reward_list == null)
		{
			return 0;
		}

		int lastIndex = reward_list.Length;
		int pointMax = reward_list[lastIndex - 1].border;
		return pointMax;
	}

	/// <summary>
	/// Returns the first entry whose border is above point, that is, the next reward not yet
	/// reached. With borders 100, 200, 300 and a point of 200 it returns the 300 entry; with a
	/// point of 300 or more it returns null.
	/// </summary>
	public UzuMasterPointRewardItem GetNextRewardItem(int point)
	{
		if (reward_list == null)
		{
			return null;
		}

		for (int i = 0; i < reward_list.Length; i++)
		{
			UzuMasterPointRewardItem item = reward_list[i];

			if (item.border > point)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// The same scan, returning the index instead of the item; 99999 is returned once every border
	/// is reached.
	/// </summary>
	public int GetNextRewardNo(int point)
	{
		if (reward_list == null)
		{
			return -1;
		}

		for (int i = 0; i < reward_list.Length; i++)
		{
			UzuMasterPointRewardItem item = reward_list[i];

			if (item.border > point)
			{
				return i;
			}
		}

		// 本当はありえない
		return 99999;
	}
}

public class UzuMasterData
{
	public int uzu_id;
	public string name;
	public int boss_id;
	public int[] boss_border;
	public int open_quest_id;
	public string banner;
	public UzuMasterPointReward[] reward_map;
	public UzuMasterSchedule[] schedule;

	/// <summary>
	/// Indexed by lap: a missing array or a lap past its end gives 0.
	/// </summary>
	public int GetOnCycleSoulPieceMax(int cycleLap)
	{
		if (boss_border == null)
		{
			return 0;
		}

		if (boss_border.Length > cycleLap)
		{
			return boss_border[cycleLap];
		}

		return 0;
	}

	/// <summary>
	/// Per-lap reward table; null when the map is missing or the lap is out of range.
	/// </summary>
	public UzuMasterPointReward GetOneCyclePointReward(int cycleLap)
	{
		if (reward_map == null)
		{
			return null;
		}

		if (reward_map.Length > cycleLap)
		{
			return reward_map[cycleLap];
		}

		return null;
	}

	/// <summary>
	/// True as soon as any schedule's window contains time.
	/// </summary>
	public bool IsScheduling(int time)
	{
		if (schedule == null)
		{
			return false;
		}

		foreach (UzuMasterSchedule s in schedule)
		{
			if (s.IsScheduling(time))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns every active schedule, not just the first; null only when schedule itself is unset.
	/// </summary>
	public List<UzuMasterSchedule> GetMasterScheduleList(int time)
	{
		if (schedule == null)
		{
			return null;
		}

		List<UzuMasterSchedule> list = new List<UzuMasterSchedule>();
		foreach (UzuMasterSchedule s in schedule)
		{
			if (s.start <= time && time <= s.end)
			{
				list.Add(s);
			}
		}

		return list;
	}

	/// <summary>
	/// True when an active schedule's positions include areaId; the schedules are checked in array
	/// order.
	/// </summary>
	public bool IsUzuAppear(int time, int areaId)
	{
		if (schedule == null)
		{
			return false;
		}

		foreach (UzuMasterSchedule s in schedule)
		{
			if (s.start <= time && time <= s.end)
			{
				UzuMasterArea area = s.data;
				foreach (UzuMasterPos p in area.pos)
				{
					if (p.area == areaId)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public UzuMasterSchedule GetMasterSchedule(int scheduleId)
	{
		if (schedule == null)
		{
			return null;
		}

		foreach (UzuMasterSchedule s in schedule)
		{
			if (s.schedule_id == scheduleId)
			{
				return s;
			}
		}

		return null;
	}

	/// <summary>
	/// Gives 0 for an unknown schedule id.
	/// </summary>
	public int GetMasterScheduleStartDate(int scheduleId)
	{
		UzuMasterSchedule uzuSchedule = GetMasterSchedule(scheduleId);
		return uzuSchedule != null ? uzuSchedule.start : 0;
	}
}

public class UzuStageReward
{
	public TreasureKind type;
	public int id;
	public int val;
}

/// <summary>
/// One stage of a content: cleared_lv is the level that must be reached to select it, lv is matched
/// by GetStageLv and GetStageNoByStageLv, and boss_flag is read by IsBoss.
/// </summary>
public class UzuMasterStage
{
	public int stage;
	public string title;
	public UzuStageLv cleared_lv;
	public UzuStageLv lv;
	public int battle_point;
	public int home_rate;
	public int bg;
	public int bgm;
	public int field_type;
	public int difficulty;
	public int df_icon;
	public UzuStageReward reward;
	public bool boss_flag;
}

public class UzuMasterContentData
{
	public int stage_id;
	public int use_key;
	public UzuMasterStage[] stage_list;

	/// <summary>
	/// Sorts a copy in ascending stage order by subtracting stage numbers, so stage_list itself
	/// keeps its order.
	/// </summary>
	public List<UzuMasterStage> GetSortedStageList()
	{
		if (stage_list == null)
		{
			return null;
		}

		List<UzuMasterStage> list = new List<UzuMasterStage>();
		list.AddRange(stage_list);
		list.Sort((UzuMasterStage a, UzuMasterStage b) =>
		{
			return a.stage - b.stage;
		});

		return list;
	}

	public UzuMasterStage GetMasterStage(int stageNo)
	{
		UzuMasterStage masterStage = null;

		if (stage_list != null)
		{
			foreach (UzuMasterStage s in stage_list)
			{
				if (s.stage == stageNo)
				{
					masterStage = s;
					break;
				}
			}
		}

		return masterStage;
	}

	/// <summary>
	/// Seeds the minimum with the first element and then scans them all; 0 when the list is unset.
	/// </summary>
	public int GetStageNoMin()
	{
		if (stage_list == null)
		{
			return 0;
		}

		int min = stage_list[0].stage;
		foreach (UzuMasterStage s in stage_list)
		{
			if (min > s.stage)
			{
				min = s.stage;
			}
		}

		return min;
	}

	public int GetStageNoMax()
	{
		if (stage_list == null)
		{
			return 0;
		}

		int Max = stage_list[0].stage;
		foreach (UzuMasterStage s in stage_list)
		{
			if (Max < s.stage)
			{
				Max = s.stage;
			}
		}

		return Max;
	}

	/// <summary>
	/// Takes the highest stage number among stages whose cleared_lv is at or below clearedLv. For
	/// example, stages 1 to 3 needing levels 1, 1 and 3 give 2 at level 2.
	/// </summary>
	public int GetSelectableStageNoMax(UzuStageLv clearedLv)
	{
		if (stage_list == null)
		{
			return 0;
		}

		int selectableStageMax = 0;
		foreach (UzuMasterStage s in stage_list)
		{
			if (s.cleared_lv <= clearedLv && selectableStageMax < s.stage)
			{
				selectableStageMax = s.stage;
			}
		}

		return selectableStageMax;
	}

	/// <summary>
	/// Stage表示の左から何番目かをマスターから取得する
	/// </summary>
	/// <param name="stageLv"></param>
	/// <returns></returns>
	public int GetStageNoByStageLv(UzuStageLv stageLv)
	{
		// The list is sorted, so when several stages share stageLv the lowest stage number is
		// returned; -1 when there is no list or no match.
		List<UzuMasterStage> stageList = GetSortedStageList();
		if (stageList == null)
		{
			return -1;
		}

		foreach (UzuMasterStage s in stageList)
		{
			if (s.lv == stageLv)
			{
				return s.stage;
			}
		}

		return -1;
	}

	/// <summary>
	/// 指定のレベルがボスかを判定する
	/// </summary>
	/// <param name="stageLv"></param>
	/// <returns></returns>
	public bool IsBossByStageLv(UzuStageLv stageLv)
	{
		// Uses the sorted copy too; true when any stage has this level and is flagged as a boss.
		List<UzuMasterStage> stageList = GetSortedStageList();
		if (stageList == null)
		{
			return false;
		}

		foreach (UzuMasterStage s in stageList)
		{
			if (s.lv == stageLv && s.boss_flag)
			{
				return true;
			}
		}

		return false;
	}
}

public class UzuResultReward
{
	public TreasureKind type;
	public int id;
	public int val;
	public TreasureType treasure;

	/// <summary>
	/// The five kinds accepted here are the same five that GetCardInfoList turns into CardInfo.
	/// </summary>
	public bool IsArcana()
	{
		switch (type)
		{
		case TreasureKind.card:
		case TreasureKind.chara_rf:
		case TreasureKind.weapon_rf:
		case TreasureKind.weapon_ev:
		case TreasureKind.chara_lb:
			return true;
		default:
			return false;
		}
	}
}

public class UzuBattleResultData
{
	public int add_point;
	public int add_soul;
	public UzuResultReward[] point_reward;
	public UzuResultReward[] first_reward;
	public UzuResultReward[] boss_reward;

	/// <summary>
	/// True when anything was gained: points, soul, or a non-empty array in any of the three reward
	/// arrays.
	/// </summary>
	public bool IsValid()
	{
		if (add_point > 0)
		{
			return true;
		}

		if (add_soul > 0)
		{
			return true;
		}

		if (point_reward != null && point_reward.Length > 0)
		{
			return true;
		}

		if (first_reward != null && first_reward.Length > 0)
		{
			return true;
		}

		if (boss_reward != null && boss_reward.Length > 0)
		{
			return true;
		}

		return false;
	}

	public bool IsGetPoint()
	{
		return add_point > 0;
	}

	/// <summary>
	/// Counts only point and first rewards; boss rewards are reported separately by IsGetTemma.
	/// </summary>
	public bool IsGetReward()
	{
		if ((point_reward != null && point_reward.Length > 0) || (first_reward != null && first_reward.Length > 0))
		{
			return true;
		}

		return false;
	}

	public bool IsGetTemma()
	{
		return (boss_reward != null && boss_reward.Length > 0);
	}

	public bool IsGetSoulPiece()
	{
		return add_soul > 0;
	}

	/// <summary>
	/// Counts entries, not their val amounts; boss rewards are left out.
	/// </summary>
	public int GetTreasureBoxNum()
	{
		int num = 0;
		if (point_reward != null)
		{
			num += point_reward.Length;
		}

		if (first_reward != null)
		{
			num += first_reward.Length;
		}

		return num;
	}

	/// <summary>
	/// Trims from the front, keeping the last numMax entries. With 5 entries and a numMax of 3,
	/// over is 2, so indexes 1 and then 0 are removed, leaving the original entries 2, 3 and 4.
	/// Removing from the higher index down keeps the lower indexes valid.
	/// </summary>
	public List<UzuResultReward> GetPointRewardList(int numMax)
	{
		if (point_reward == null)
		{
			return null;
		}

		List<UzuResultReward> list = new List<UzuResultReward>(point_reward);
		if (list.Count > numMax)
		{
			int over = list.Count - numMax;
			for (int i = over - 1; i >= 0; i--)
			{
				list.RemoveAt(i);
			}
		}

		return list;
	}

	/// <summary>
	/// Same trimming as GetPointRewardList, applied to first_reward.
	/// </summary>
	public List<UzuResultReward> GetFirstRewardList(int numMax)
	{
		if (first_reward == null)
		{
			return null;
		}

		List<UzuResultReward> list = new List<UzuResultReward>(first_reward);
		if (list.Count > numMax)
		{
			int over = list.Count - numMax;
			for (int i = over - 1; i >= 0; i--)
			{
				list.RemoveAt(i);
			}
		}

		return list;
	}

	/// <summary>
	/// Point rewards come first and then first rewards; the result is never null, even when both
	/// arrays are unset.
	/// </summary>
	public List<CardInfo> GetPointOrFirstArcana()
	{
		List<CardInfo> list = new List<CardInfo>();

		List<CardInfo> pointList = GetCardInfoList(point_reward);
		if (pointList != null)
		{
			list.AddRange(pointList);
		}

		List<CardInfo> firstList = GetCardInfoList(first_reward);
		if (firstList != null)
		{
			list.AddRange(firstList);
		}

		return list;
	}

	public List<CardInfo> GetBossArcana()
	{
		List<CardInfo> list = new List<CardInfo>();

		List<CardInfo> cardList = GetCardInfoList(boss_reward);
		if (cardList != null)
		{
			list.AddRange(cardList);
		}

		return list;
	}

	/// <summary>
	/// Entries that are not arcana are skipped; a null array gives null, which both callers check.
	/// </summary>
	List<CardInfo> GetCardInfoList(UzuResultReward[] rewards)
	{
		if (rewards == null)
		{
			return null;
		}

		List<CardInfo> list = new List<CardInfo>();
		for (int i = 0; i < rewards.Length; i++)
		{
			UzuResultReward p = rewards[i];
			if (p.IsArcana())
			{
				CardInfo info = null;
				switch (p.type)
				{
				case TreasureKind.card:
					info = new CardInfo(p.id, CardType.Chara);
					break;
				case TreasureKind.chara_rf:
					info = new CardInfo(p.id, CardType.CharaReinforce);
					break;
				case TreasureKind.weapon_rf:
					info = new CardInfo(p.id, CardType.WeaponReinforce);
					break;
				case TreasureKind.weapon_ev:
					info = new CardInfo(p.id, CardType.WeaponEvolve);
					break;
				case TreasureKind.chara_lb:
					info = new CardInfo(p.id, CardType.CharaLimitBreak);
					break;
				}

				if (info != null)
				{
					list.Add(info);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Adds up val over every matching entry in all three arrays, so the same item from several
	/// sources is summed.
	/// </summary>
	public int GetRewardTotalNum(TreasureKind kind, int id)
	{
		int num = 0;

		if (point_reward != null)
		{
			foreach (UzuResultReward r_point in point_reward)
			{
				if (r_point.type == kind && r_point.id == id)
				{
					num += r_point.val;
				}
			}
		}

		if (first_reward != null)
		{
			foreach (UzuResultReward r_first in first_reward)
			{
				if (r_first.type == kind && r_first.id == id)
				{
					num += r_first.val;
				}
			}
		}

		if (boss_reward != null)
		{
			foreach (UzuResultReward r_boss in boss_reward)
			{
				if (r_boss.type == kind && r_boss.id == id)
				{
					num += r_boss.val;
				}
			}
		}

		return num;
	}
}

public class UzuUserData
{
	public int[] clear_list;
	public UzuStageLv cleared_lv;
	public int point;
	public int lap;
	public int total_lap;
	public int soul;
	public int total_soul;
	public int soul_lap;
	public int total_soul_lap;
	public int uid;
	public int uzu_id;
	// 周回済みステージかどうかを判別するのに必要
	// 未クリアステージはclear_list==0で判別可
	public int last_schedule_id;

	/// <summary>
	/// stageNo starts at 1: stage 1 maps to clear_list[0]. An entry above 0 counts as cleared, and
	/// an index past the array counts as not cleared.
	/// </summary>
	public bool IsClear(int stageNo)
	{
		int idx = stageNo - 1;
		if (clear_list == null)
		{
			return false;
		}

		if (clear_list.Length <= idx)
		{
			return false;
		}

		if (clear_list[idx] > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Compares the cleared level against StageLv_09; any higher value also counts.
	/// </summary>
	public bool IsLastLvOpen()
	{
		return cleared_lv >= UzuStageLv.StageLv_09;
	}

	/// <summary>
	/// Zeroes every clear flag, sets the level to StageLv_Invalid and records the new schedule id,
	/// so IsClear reports false for every stage afterwards.
	/// </summary>
	public void ResetCleared(int newScheduleId)
	{
		Array.Clear(clear_list, 0, clear_list.Length);
		cleared_lv = UzuStageLv.StageLv_Invalid;
		last_schedule_id = newScheduleId;
	}
}

public class UzuResultInfo
{
	public int UzuId { get; set; }
	public int ScheduleId { get; set; }
	public int StageNo { get; set; }
	public UzuUserData PreResultUzuUser { get; set; }
	public UzuUserData NewResultUzuUser { get; set; }
	public UzuBattleResultData uzu_result;
	public bool IsStageAppeared { get; set; }
	public List<CardInfo> TemmaCardInfoList { get; set; }

	/// <summary>
	/// Valid only when a battle result exists and reports a gain.
	/// </summary>
	public bool IsValid()
	{
		if (uzu_result != null && uzu_result.IsValid())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Needs both snapshots and the same uzu_id in each; only a strict rise in cleared_lv counts.
	/// </summary>
	public bool IsLevelUp()
	{
		if (PreResultUzuUser == null || NewResultUzuUser == null)
		{
			return false;
		}

		if (PreResultUzuUser.uzu_id != NewResultUzuUser.uzu_id)
		{
			return false;
		}

		return PreResultUzuUser.cleared_lv < NewResultUzuUser.cleared_lv;
	}

	public int GetPoint()
	{
		if (uzu_result == null)
		{
			return 0;
		}

		return uzu_result.add_point;
	}

	public int GetSoulPiece()
	{
		if (uzu_result == null)
		{
			return 0;
		}

		return uzu_result.add_soul;
	}

	public bool IsGetTemma()
	{
		if (uzu_result == null)
		{
			return false;
		}

		return uzu_result.IsGetTemma();
	}
}

public class QuestEventList
{
	public int type;
	public int quest_id;
}

public class QuestEventParam
{
	public float ap;
	public float exp;
	public float chara_exp;
	public float gold;
	public string ap_text;
}

public class QuestEventData
{
	public int start;
	public int end;
	public QuestEventList[] quest_list;
	public QuestEventParam param;

	/// <summary>
	/// Builds one line for each multiplier that differs from 1. A non-empty ap_text replaces the
	/// computed AP line. For example, ap 1.5, exp 1 and gold 2 give two lines, one for AP and one
	/// for gold. Without param the list is empty.
	/// </summary>
	public List<string> GetQuestEventParamTxt()
	{
		List<string> txtList = new List<string>();

		string tmpTxt = string.Empty;

		if (param != null)
		{
			float _difference = 0.0f;
			if (param.ap_text != null && param.ap_text.Length > 0)
			{
				txtList.Add(param.ap_text);
			}
			else
			{
				_difference = param.ap - 1.0f;
				// Mathf.Epsilon is the smallest positive float, so any non-zero difference from 1
				// produces a line.
				if (Math.Abs(_difference) > Mathf.Epsilon)
				{
					tmpTxt = "AP " + param.ap + "倍";
					txtList.Add(tmpTxt);
				}
			}

			_difference = param.exp - 1.0f;
			if (Math.Abs(_difference) > Mathf.Epsilon)
			{
				tmpTxt = "RankEXP " + param.exp + "倍";
				txtList.Add(tmpTxt);
			}

			_difference = param.chara_exp - 1.0f;
			if (Math.Abs(_difference) > Mathf.Epsilon)
			{
				tmpTxt = "キャラEXP " + param.chara_exp + "倍";
				txtList.Add(tmpTxt);
			}

			_difference = param.gold - 1.0f;
			if (Math.Abs(_difference) > Mathf.Epsilon)
			{
				tmpTxt = "ゴールド " + param.gold + "倍";
				txtList.Add(tmpTxt);
			}
		}

		return txtList;
	}
}

/// <summary>
/// Holds the quest-event list and answers bonus queries for events active at the current server
/// time.
/// </summary>
public class daVarious
{
	QuestEventData[] _questEventList;

	public daVarious()
	{
	}

	/// <summary>
	/// Each call replaces the whole list.
	/// </summary>
	public void ToObject(object data)
	{
		_questEventList = MiniJSON.Json.ToObjectArray2<QuestEventData>(data);
	}

	public bool IsExistEventData(int quest_id)
	{
		return GetQuestEventData(quest_id) != null;
	}

	/// <summary>
	/// Skips inactive events and events with no quest list, then returns the first active event
	/// whose list contains quest_id.
	/// </summary>
	public QuestEventData GetQuestEventData(int quest_id)
	{
		if (_questEventList == null)
			return null;

		for (int i = 0; i < _questEventList.Length; i++)
		{
			if (!IsTimeValid(_questEventList[i].start, _questEventList[i].end))
				continue;

			if (_questEventList[i].quest_list == null)
				continue;

			for (int j = 0; j < _questEventList[i].quest_list.Length; j++)
			{
				if (_questEventList[i].quest_list[j].quest_id == quest_id)
				{
					return _questEventList[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Gives 1 when no active event lists the quest or the event has no param; otherwise param.ap
	/// when positive, else 1. For example, ap 0 yields 1.
	/// </summary>
	public float GetAPBonus(int quest_id)
	{
		const float zero = 1.0f;
		float retAp = zero;
		QuestEventData questEventData = GetQuestEventData(quest_id);
		if (questEventData != null)
		{
			if (questEventData.param == null)
				return zero;

			if (questEventData.param.ap > 0)
				return questEventData.param.ap;
		}

		return retAp;
	}

	bool IsTimeValid(int start, int end)
	{
		// Start is inclusive and end exclusive, unlike the uzu schedules, whose end is included;
		// the server time is read once for each bound.
		if (start <= DataManager.getServerTime() && end > DataManager.getServerTime())
		{
			return true;
		}

		return false;
	}
}
