/*
 * Builds the scroll list of normal missions followed by repeat missions, reusing the
 * MissionListItem instances kept in _missionItem. New instances are added from a prefab that is
 * loaded at most once per build, and any pooled instances left unused are destroyed. Each item's
 * name gets a two-digit sort number and a six-digit id, and then the table is told to reposition.
 * OnUpdate rebuilds the list when _updateList is set and the panel is in the Update state, and
 * every build ends by clearing the new-mission list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 通常課題.
/// </summary>
public class PanelMissionNormal : PanelMissionBase {
    public UILabel _successNum;				// 通常課題達成度
	public GameObject _noMissionInfo;	// 課題がないとき

	public override void Initialize() {
		base.Initialize();
		CreateMissionList();
	}

    protected override void CreateMissionList() {
        // +++++ 通常課題 +++++
		List<MissionDigest> normalList = DataManager.missionlist.GetNormalMissionList();
		List<int> newList = DataManager.missionlist.GetNewMissionList(MissionType.NormalMission);
		int sucessNum = DataManager.user.player.mission;
        int maxCount = DataManager.missionlist.GetTotalNormalMissionNum();

		// itemCount is the pool size before the rebuild, and itemIndex counts the pool slots used
		// so far.
		int itemCount = _missionItem.Count;
		GameObject item = null;
		MissionListItem script = null;
		int sortNum = 0;
		GameObject parent = _uiTable.gameObject;
		GameObject prefab = null;
		int itemIndex = 0;	// ヒエラルキー上でのアイテムの数

		// 通常課題
		if (normalList != null) {
			// Normal missions fill pool slots 0 through Count-1, and repeat missions continue from
			// itemIndex.
			itemIndex = normalList.Count;	// 数を保持
			for (int i = 0; i < itemIndex; i++) {
				if (i >= itemCount) {
					if (prefab == null) prefab = Resources.Load("2D/Prefab/Map/MissionItem") as GameObject;
					item = NGUITools.AddChild(parent, prefab);
					script = item.GetComponent<MissionListItem>();
					_missionItem.Add(script);
				} else {
					script = _missionItem[i];
				}
				// Sort numbers are 2 for a cleared normal mission and 5 for any other, 0 plus type
				// for a cleared repeat mission and 3 plus type for a challenged one. For example,
				// cleared normal id 123 is named "02_MissionItem_000123".
				if (normalList[i].status == MissionStatus.Cleared) {
					script.Initialize(this, i, normalList[i], MissionListItem.ClearState.Cleared);
					sortNum = 2;
				} else {
					script.Initialize(this, i, normalList[i], MissionListItem.ClearState.Active);
					sortNum = 5;
				}
				script.gameObject.name = string.Format("{0:D2}_MissionItem_{1:D6}", sortNum, normalList[i].id);
				// 新規通常課題かどうか
				bool isNewMission = false;
				// Linear search of the new ids; a match marks the item with SetReady.
				if (newList != null) {
					for (int j = 0; j < newList.Count; j++) {
						if (newList[j] == normalList[i].id) {
							isNewMission = true;
							break;
						}
					}
				}
				// 新規なら通知
				if (isNewMission) {
					script.SetReady();
				}
			}
		}
        // +++++ ここまで +++++

		// 繰り返し課題
		List<RepeatMissionDigest> repeatList = DataManager.missionlist.GetRepeatMissionList();
		if (repeatList != null) {
			for (int i = 0; i < repeatList.Count; i++) {
				if (itemIndex >= itemCount) {
					if (prefab == null) prefab = Resources.Load("2D/Prefab/Map/MissionItem") as GameObject;
                    item = NGUITools.AddChild(parent, prefab);
                    script = item.GetComponent<MissionListItem>();
					_missionItem.Add(script);
				} else {
					script = _missionItem[itemIndex];
				}
				itemIndex++;

				if (repeatList[i].status == MissionStatus.Cleared) {
					// Passes i, the mission's position in repeatList, rather than its pool slot.
					script.InitRepetMission(this, i, repeatList[i], MissionListItem.ClearState.Cleared);
					sortNum = 0 + repeatList[i].type;
				} else if (repeatList[i].status == MissionStatus.Challenge) {
					script.InitRepetMission(this, i, repeatList[i], MissionListItem.ClearState.Active);
					sortNum = 3 + repeatList[i].type;
				}
                script.gameObject.name = string.Format("{0:D2}_MissionItem_{1:D6}", sortNum, repeatList[i].id);
			}
		}

		_uiTable.repositionNow = true;

		// 達成度
		_successNum.text = sucessNum.ToString() + "/" + maxCount.ToString();

		// 上限で生成したスクロールビューのアイテムのインスタンスをクリア
		for (int i = itemCount - 1; i >= itemIndex; i--) {
			_missionItem[i].DestroyItem();
			_missionItem.RemoveAt(i);
		}
		// 0件でメッセージを表示
		if (itemIndex == 0) {
			_noMissionInfo.SetActive(true);
		} else {
			_noMissionInfo.SetActive(false);
		}

		// Cleared only after every normal item has been checked against the list.
		DataManager.missionlist.ClearNewMissionList(MissionType.NormalMission);
		_updateList = false;
	}
    
	protected override void OnUpdate() {
		// Rebuilds only when flagged and while the panel is in the Update state.
		if (_updateList && _state == PanelState.Update) {
			CreateMissionList();
			_updateList = false;
		}
	}

	protected override bool IsLastItem(MissionListItem item) {
		List<Transform> list = _uiTable.children;
		if (list == null) return false;
		// An item is last when it matches the table's final child transform.
		if (list[list.Count - 1] == item.transform) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True if any normal or repeat mission has the status Cleared.
	/// </summary>
	public override bool IsExistClearedMission() {
		List<MissionDigest> missionList = DataManager.missionlist.GetNormalMissionList();
		if (missionList == null) return false;
		for (int i = 0; i < missionList.Count; i++) {
			if (missionList[i].status == MissionStatus.Cleared) {
				return true;
			}
		}
		List<RepeatMissionDigest> repeatList = DataManager.missionlist.GetRepeatMissionList();
		if (repeatList == null) return false;
		for (int i = 0; i < repeatList.Count; i++) {
            if (repeatList[i].status == MissionStatus.Cleared) {
				return true;
			}
		}
		return false;
	}
}
