/*
 * Keeps mission definitions (digests) together with the player's progress on them, and answers
 * which missions to show. Progress arrives in two stages. UpdateCurrent and UpdateRepeatCurrent
 * write server results into the "next" lists and record first-seen mission ids as new.
 * UpdateMission and UpdateRepeatMission then copy those lists into the "current" lists that every
 * query reads. The query methods pair each digest with its current entry through deep copies, then
 * filter by status and by server-time windows. Progress lists exist only after ClearProgress, and
 * the repeat digest list only after clearRepeatMission.
 */
using UnityEngine;
using System.Collections.Generic;
using AppJson = MiniJSON;

// ミッション関連データ
public class daMission
{

	// ミッションリスト
	private List<MissionDigest>			_missionList;

	/// <summary>
	/// Only the digest list is created here; the progress, next, new-mission and last-challenged
	/// lists stay null until ClearProgress runs, so SaveLastChallengedQuestMission and
	/// IsExistNewMission need ClearProgress called first.
	/// </summary>
	public daMission()
	{
		// clear() only sets up the normal digest list, so _repMissionList stays null until
		// clearRepeatMission runs, and CreateRepeatMissionList would fail to add entries before
		// that.
		clear();
	}

	// ミッション達成状態が更新されたか？
	public bool isMissionUpdated
	{
		// UpdateMission copies next into current only while this is true, and then resets it to
		// false, so callers set it after feeding new progress.
		get;
		set;
	}

	// 繰り返しミッション達成状態が更新されたか？
	public bool isRepMissionUpdated
	{
		// Same gate as isMissionUpdated, but for UpdateRepeatMission and the repeat lists.
		get;
		set;
	}

	// 選択したクエストで表示されるミッションのリスト(イベントミッション一時保存用)
	private List<MissionCurrent>		_missionCurrent;

	// 次回ミッション情報リスト
	private List<MissionCurrent>		_missionNext;

	// 新規のミッションが入っている可能性のあるリスト
	private List<int>					_newNormalMission;

	// 新規のイベントミッションが入っている可能性のあるリスト
	private List<int>					_newEventMission;

	// 繰り返しミッションリスト
	private List<RepeatMissionDigest>	_repMissionList;

	// 繰り返しミッションの達成状況リスト
	private List<RepeatMissionCurrent>	_repMissionCurrent;

	// 繰り返しミッションの次回情報リスト
	private List<RepeatMissionCurrent>	_repMissionNext;

	// 直前に挑戦したイベントミッションの保存
	private List<MissionDigest>			_lastChallengedMission;
	/// <summary>
	/// Holds copies from GetDigestProgress, so later progress updates do not change these entries.
	/// </summary>
	public List<MissionDigest> lastChallengedMission
	{
		get{ return _lastChallengedMission; }
	}

	// [OS連携]クリア作成以外のノーマルミッションリストを返す
	public List<MissionDigest> GetNormalMissionList()
	{
		// Returns null only when there is no digest list at all; an empty result list means no
		// normal mission passed the filters.
		if( _missionList == null)
		{
			return null;
		}

		List<MissionDigest> list = new List<MissionDigest>();
		MissionDigest digest = null;

		for( int i = 0;i < _missionList.Count;++i)
		{
			if(_missionList[i].type != (int)MissionType.NormalMission)
			{
				continue;
			}
			// [OS連携]人力バスタで未挑戦のクリア作成以外のミッションをリストに加える
			int tmp_start = _missionList[i].start_time;
			int tmp_end = _missionList[i].end_time;
			// A mission is a candidate only once it has an entry in the current list, so nothing
			// is listed until UpdateMission has copied progress in.
			int idx = IsExistInCurrent(_missionList[i].id);
			if(idx >= 0)
			{
				digest = GetDigestProgress(_missionList[i].id);
				if(digest != null)
				{
					// A mission whose reward has been collected is dropped whatever its time
					// window.
					if(digest.status == MissionStatus.GotReward)
						continue;

					// A cleared mission stays listed until end plus the grace period so its reward
					// can still be claimed; any other status needs the plain start-to-end window.
					if(digest.status == MissionStatus.Cleared)
					{
						if(IsInExtendedTime(tmp_start, tmp_end))
							list.Add(digest);
					}
					else
					{
						if(IsTimeActive(tmp_start, tmp_end))
							list.Add(digest);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Counts every normal digest whatever its progress or time window, and assumes the digest list
	/// is not null.
	/// </summary>
	public int GetTotalNormalMissionNum()
	{
		int total = 0;
		for(int i = 0; i < _missionList.Count; i++)
		{
			if(_missionList[i].type == (int)MissionType.NormalMission)
			{
				total ++;
			}
		}
		return total;
	}

	// [OS連携]人力バスタで未挑戦のイベントミッションリストを返す
	public List<MissionDigest> GetEventMissionList()
	{
		if( _missionList == null)
		{
			return null;
		}

		List<MissionDigest> list = new List<MissionDigest>();
		MissionDigest digest = null;

		for( int i = 0;i < _missionList.Count;++i)
		{
			MissionDigest tmp	= _missionList[i];
			if(tmp.type != (int)MissionType.EventMission)
			{
				continue;
			}

			int tmp_start = tmp.start_time;
			int tmp_end = tmp.end_time;

			int idx = IsExistInCurrent(tmp.id);
			if(idx >= 0)
			{
				digest = GetDigestProgress(tmp.id);
				if(digest != null)
				{
					// Any status inside the plain window is listed, GotReward included. Cleared
					// entries also stay through the grace period. Example: end 1000, grace 3600,
					// now 2000: a Cleared mission is kept, but a Challenge mission is not.
					if(IsTimeActive(tmp_start, tmp_end) || ((digest.status == MissionStatus.Cleared) && (IsInExtendedTime(tmp_start, tmp_end))))
					{
						list.Add(digest);
					}
				}
			}
		}
		return list;
	}

	// リピートミッションで今受けていいミッションリストを返す(waitingは除く)
	public List<RepeatMissionDigest> GetRepeatMissionList()
	{
		// 受け取ってない報酬も表示する
		return GetRepeatMissionList(false);
	}
	
	// リピートミッションで今受けていいミッションリストを返す
	public List<RepeatMissionDigest> GetRepeatMissionList(bool includeGotReward)
	{
		// The current repeat list is null until ClearProgress runs, and then this returns null
		// instead of an empty list.
		if( _repMissionCurrent == null )
			return null;

		List<RepeatMissionDigest> list = new List<RepeatMissionDigest>();
		RepeatMissionDigest digest = null;

		for( int i = 0;i < _repMissionCurrent.Count;++i)
		{
			int tmp_start = _repMissionCurrent[i].start;
			int tmp_end = _repMissionCurrent[i].end;
			
			// リミットの時刻を取得
			int tmp_limit_time = _repMissionCurrent[i].limit_time;

			// Each current entry yields its own copy, so one repeat digest can appear several
			// times, once per period or waiting entry.
			digest = GetRepDigestProgress(_repMissionCurrent[i]);

			// A Cleared entry is judged only by limit_time, with no start check. Example: limit
			// 5000 is listed while the server time is 4999 and dropped at 5000. Other statuses use
			// IsTimeActive on the entry's own start and end.
			if( digest != null )
			{
				// 受け取り済みの報酬では参照しない
				if( !includeGotReward && digest.status == MissionStatus.GotReward )
					continue;

				// ステータスがClearの場合はタイムリミットまで表示
				// それ以外はstart_time ～ end_timeでステータスが secret だったら表示されません
				if( digest.status == MissionStatus.Cleared )
				{
					// limit_timeまでに解放時は延長猶予なしのend_timeで判定
					if( tmp_limit_time > DataManager.getServerTime() )
						list.Add(digest);
				}
				else if( IsTimeActive( tmp_start, tmp_end ) )
				{
					list.Add(digest);
				}
			}
		}

		return list;
	}

	// クリアしたミッションが存在するかのチェック
	public bool IsExistClearedMission()
	{
		if( _missionList == null || _missionList.Count == 0 )
			return false;

		// Checks normal, then event, then repeat lists, and returns true at the first Cleared
		// entry. Each list already carries its own time-window filtering.
		List<MissionDigest> normalMissionList = GetNormalMissionList();
		if( normalMissionList != null && normalMissionList.Count > 0 )
		{
			for( int i=0; i<normalMissionList.Count; i++ )
			{
				if( normalMissionList[i].status == MissionStatus.Cleared )
					return true;
			}
		}

		List<MissionDigest> eventMissionList = GetEventMissionList();
		if( eventMissionList != null && eventMissionList.Count > 0 )
		{
			for( int i=0; i<eventMissionList.Count; i++ )
			{
				if( eventMissionList[i].status == MissionStatus.Cleared )
					return true;
			}
		}

		List<RepeatMissionDigest> repeatMissionList = GetRepeatMissionList();
		if( repeatMissionList != null && repeatMissionList.Count > 0 )
		{
			for( int i=0; i<repeatMissionList.Count; i++ )
			{
				if( repeatMissionList[i].status == MissionStatus.Cleared )
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 全ミッションクリアチェック
	/// </summary>
	/// <returns><c>true</c>, if all mission was completed, <c>false</c> otherwise.</returns>
	public bool CompleteAllMission()
	{
		if( _missionList == null || _missionList.Count == 0 )
			return false;

		// ミッション達成をサーバに送信前(ローカル)に全ミッションクリアか判別
		if (DataManager.user.player.mission > 0)
		{
			// 未取得(未クリア、クリア)のクリア作成以外のミッションリストを返す
			List<MissionDigest> normalMission = GetNormalMissionList();
			// GetNormalMissionList leaves out collected rewards, so any remaining entry means a
			// normal mission is still in progress or awaiting its reward.
			if( normalMission != null && normalMission.Count > 0 )
			{
				// 未取得のクリア作成以外のミッションが存在するので全ミッション未クリア
				return false;
			}
			// 未取得のイベントミッションリストを返す
			List<MissionDigest> eventMission = GetEventMissionList();
			if (eventMission != null)
			{
				// 挑戦中のイベントミッションが在るので全ミッション未クリア
				for (int i=0; i<eventMission.Count; i++)
				{
					// Event missions only block completion while in Challenge or Cleared; other
					// statuses, such as GotReward, do not.
					if (eventMission[i].status == MissionStatus.Challenge ||
						eventMission[i].status == MissionStatus.Cleared)
						return false;
				}
			}

			// 全ミッションのクリア
			return true;
		}
		return false;
	}

	// クエストに対してのミッションクリア状況を保存(別で挑戦しても有効にする)
	public void SaveLastChallengedQuestMission(int questId)
	{
		// クリア状況のクリア
		_lastChallengedMission.Clear();

		// Only event missions in Challenge that include this quest are saved, each as a deep copy
		// of its current progress.
		List<int> mission = GetActiveQuestMissions(questId);
		if(mission != null)
		{
			MissionDigest digest = null;

			for(int i = 0;i < mission.Count;++i)
			{
				digest = GetDigestProgress(mission[i]);
				if(digest != null)
					_lastChallengedMission.Add(digest);
			}
		}
	}

	// 擬似クエストのクリア状況のクリア
	public void ClearLastChallengedMission()
	{
		_lastChallengedMission.Clear();
	}

	// ミッションリストの初期化
	public void clear()
	{
		// Replaces rather than empties the list, so CreateMissionList starts its duplicate check
		// from nothing.
		_missionList					= new List<MissionDigest>();
	}
	public void clearRepeatMission()
	{
		_repMissionList					= new List<RepeatMissionDigest>();
	}
	/// <summary>
	/// Must run before any progress update or query that touches the next, current, new-mission or
	/// last-challenged lists, because those stay null until here.
	/// </summary>
	public void ClearProgress()
	{
		_missionCurrent = new List<MissionCurrent>();
		_missionNext = new List<MissionCurrent>();

		// 新規のミッションIDの可能性のあるリストの初期化
		_newNormalMission = new List<int>();
		_newEventMission = new List<int>();

		// 直前に挑戦したイベントミッションの保存
		_lastChallengedMission = new List<MissionDigest>();

		// 繰り返しミッションの項目初期化
		_repMissionCurrent				= new List<RepeatMissionCurrent>();
		_repMissionNext					= new List<RepeatMissionCurrent>();
	}

	/// <summary>
	/// Keeps the first digest seen for each id; later duplicates, even with newer data, are
	/// dropped.
	/// </summary>
	public void CreateMissionList( object data)
	{
		// A null conversion result leaves the existing digest list unchanged.
		MissionDigest[] list = AppJson.Json.ToObjectArray2<MissionDigest>(data);
		if(list == null)
			return;

		for(int i = 0;i < list.Length;++i)
		{
			if(list[i] == null)
				continue;

			// すでに情報があったら読み込まない
			if(IsExistInDigest(list[i].id) >= 0)
				continue;

			// The check above compares ids against entries already in the list, including ones
			// added earlier in this same loop.
			_missionList.Add(list[i]);
		}
	}
	
	// 無限ミッションリストの作成
	public void CreateRepeatMissionList( object data)
	{
		RepeatMissionDigest[] list = AppJson.Json.ToObjectArray2<RepeatMissionDigest>(data);
		if(list == null)
			return;

		for(int i = 0;i < list.Length;++i)
		{
			if(list[i] == null)
				continue;

			// すでに情報があったら読み込まない
			if(IsExistInRepeatDigest( list[i].id , list[i].type) >= 0)
				continue;

			// Repeat digests are unique by id and type together, so the same id may be stored once
			// per type.
			_repMissionList.Add(list[i]);
		}
	}

	// 指定するIDのミッションの情報を返す
	public MissionDigest FindDigest(int missionId)
	{
		for(int i = 0;i < _missionList.Count;++i)
		{
			if(_missionList[i].id == missionId)
			{
				return _missionList[i];
			}
		}
		return null;
	}

	// ミッションの進捗状況を返す
	public MissionCurrent FindCurrent(int missionId)
	{
		int idx = IsExistInCurrent(missionId);
		if(idx >= 0)
		{
			return _missionCurrent[idx];
		}
		return null;
	}
	
	public int IsMissionExist(int questId)
	{
		// Defaults to looking for missions still in Challenge.
		return IsMissionExist(questId, MissionStatus.Challenge);
	}

	// ミッションが存在するかどうかのチェック
	public int IsMissionExist(int questId, MissionStatus status)
	{
		if(_missionList == null)
			return -1;

		List<MissionDigest> list = GetEventMissionList();
		if(list != null)
		{
			// id starts at -1 and only moves to a smaller matching mission id. Example: event
			// missions 12 and 7 both include the quest and are in Challenge, so 7 is returned. The
			// result stays -1 when nothing matches.
			int id = -1;
			for(int i = 0;i < list.Count;++i)
			{
				MissionDigest digest = list[ i];
				if(digest.quest_id == null || digest.quest_id.Length == 0)
					continue;
				if(digest.status != status)
					continue;

				for(int j = 0;j < digest.quest_id.Length;++j)
				{
					if(digest.quest_id[j] == questId)
					{
						// idが小さいほう優先
						if(id < 0 || digest.id < id)
						{
							id = digest.id;
							break;
						}
					}
				}
			}
			return id;
		}
		return -1;
	}

	/// <summary>
	/// Collects the ids of event missions in Challenge that contain this quest; returns null only
	/// when the digest list is null.
	/// </summary>
	public List<int> GetActiveQuestMissions(int questId)
	{
		if(_missionList == null)
			return null;

		// The list is empty rather than null when the digest list exists but no event mission
		// matches.
		List<int> array = new List<int>();
		List<MissionDigest> list = GetEventMissionList();
		if(list != null)
		{
			for(int i = 0;i < list.Count;++i)
			{
				MissionDigest digest = list[ i];
				if(digest.quest_id == null || digest.quest_id.Length == 0)
					continue;
				// 挑戦していないと見做す
				if(digest.status != MissionStatus.Challenge)
					continue;

				for(int j = 0;j < digest.quest_id.Length;++j)
				{
					if(digest.quest_id[j] == questId)
					{
						array.Add(digest.id);
						break;
					}
				}
			}
		}
		return array;
	}

	// 保存してあったNextとDigestのクエストIDの重なり検索
	public List<MissionDigest> GetMissionDiff()
	{
		// Gathers digests for next entries whose id is already in the current list, in
		// _missionNext order. It returns the shared digest objects, not copies.
		List<MissionDigest> missionDigest = new List<MissionDigest>();
		for(int i=0; i<_missionNext.Count; i++)
		{
			if(IsExistInCurrent(_missionNext[i].mission_id) >= 0)
			{
				MissionDigest digest = FindDigest(_missionNext[i].mission_id);
				if(digest != null)
				{
					missionDigest.Add(digest);
				}
			}
		}
		return missionDigest;
	}

	// 予定していたミッションの最新の情報を確定する
	public void ClearCurrent( RES_TYPE type)
	{
		// Collects ids first and removes them in a second pass, so removing from _missionNext does
		// not shift indices during the scan. Only next entries with a known digest are removed.
		List<int> disableList = new List<int>();
		for(int i = 0;i < _missionNext.Count;++i)
		{
			int digestIndex = IsExistInDigest(_missionNext[i].mission_id);
			if(digestIndex >= 0)
			{
				disableList.Add(_missionNext[i].mission_id);
			}
		}
		
		for(int i = 0;i < disableList.Count;++i)
		{
			RemoveNext( disableList[i]);
		}
	}

	// 新規ミッションIDのリストの初期化
	public void ClearNewMissionList(MissionType type)
	{
		if(type == MissionType.NormalMission)
		{
			// ノーマルミッションリストの初期化
			if(_newNormalMission != null)
				_newNormalMission.Clear ();
		}
		else
		{
			// イベントミッションリストの初期化
			if(_newEventMission != null)
				_newEventMission.Clear ();
		}
	}

	// 新規ミッションIDのリストの取得
	public List<int> GetNewMissionList(MissionType type)
	{
		if(type == MissionType.NormalMission)
		{
			// ノーマルミッションリストの取得
			return _newNormalMission;
		}
		else
		{
			// イベントミッションリストの取得
			return _newEventMission;
		}
	}

	// 新規のミッションIDが入っているかを確認
	public bool IsExistNewMission( MissionType type)
	{
		if(type == MissionType.NormalMission)
		{
			return _newNormalMission.Count > 0;
		}
		else
		{
			return _newEventMission.Count > 0;
		}
	}

	private void RemoveNext( int missionId )
	{
		// Removes only the first entry with this id.
		for(int i = 0;i < _missionNext.Count;++i)
		{
			if(_missionNext[i].mission_id == missionId)
			{
				_missionNext.RemoveAt(i);
				break;
			}
		}
	}

	// ミッションの達成状況の最新情報のインポート
	public void UpdateCurrent( RES_TYPE type, List<object> missions)
	{
		for(int i = 0;i < missions.Count;++i)
		{
			MissionCurrent tmp = new MissionCurrent();
			// tmp is created just above, so the null check after this never fires; ToObject fills
			// the fields of the existing object.
			AppJson.Json.ToObject< MissionCurrent>( tmp, missions[i]);
			if(tmp == null)
				continue;

			// Progress for ids with no digest is ignored, so digests must be loaded before
			// progress arrives.
			if(IsExistInDigest(tmp.mission_id) < 0)
				continue;

			// An id counts as new only when it has no next entry yet. After ClearCurrent or
			// RemoveMission drops that entry, the same id is recorded as new again. Any digest
			// type other than NormalMission goes to the event list.
			int existIndex = IsExistInNext(tmp.mission_id);
			if(existIndex < 0)
			{
				// 新規に設定
				_missionNext.Add(tmp);

				// 新規ミッションリストに追加
				MissionDigest existflg = FindDigest(tmp.mission_id);
				if(existflg != null)
				{
					if(existflg.type == (int)MissionType.NormalMission)
					{
						_newNormalMission.Add(tmp.mission_id);
					}
					else
					{
						_newEventMission.Add(tmp.mission_id);
					}
				}
			}
			else
			{
				// An existing next entry is filled in place, so the object already in the list
				// keeps its identity.
				AppJson.Json.ToObject( _missionNext[ existIndex], missions[i]);
			}
		}
	}

	// ミッションの達成状況の削除
	public void RemoveCurrent( RES_TYPE type, List<object> missions)
	{
		// Assumes the conversion never returns null; a null result would throw on Length.
		MissionCurrent[] currents = AppJson.Json.ToObjectArray2<MissionCurrent>(missions);
		// Each returned entry is removed from the next, current and new-mission lists through
		// RemoveMission.
		for(int i = 0;i < currents.Length;++i)
		{
			RemoveMission(currents[i].mission_id);
		}
	}

	// ミッションの達成状態の反映処理
	public bool UpdateMission()
	{
		if(isMissionUpdated == false)
		{
			return false;
		}

		if(_missionNext == null)
		{
			_missionCurrent = new List<MissionCurrent>();
		}
		else
		{
			// The copy is a new list holding the same MissionCurrent objects as _missionNext.
			// In-place changes to next entries therefore also show in current, but later adds and
			// removes do not.
			_missionCurrent = new List<MissionCurrent>(_missionNext);
		}

		if(_missionCurrent != null)
		{
			MissionDigest digest = null;
			for(int i = 0;i < _missionCurrent.Count;++i)
			{
				// The digest's own progress fields are also written so FindDigest callers see the
				// new values.
				digest = FindDigest(_missionCurrent[ i].mission_id);
				if(digest != null)
				{
					digest.cur_num	= _missionCurrent[ i].num;
					digest.status	= (MissionStatus)_missionCurrent[ i].status;
				}
			}
		}
		isMissionUpdated = false;
		return true;
	}

	// ミッションの達成状態の反映処理
	public bool UpdateRepeatMission()
	{
		if(isRepMissionUpdated == false)
		{
			return false;
		}
		
		if(_repMissionNext == null)
		{
			_repMissionCurrent = new List<RepeatMissionCurrent>();
		}
		else
		{
			_repMissionCurrent = new List<RepeatMissionCurrent>(_repMissionNext);
		}

		isRepMissionUpdated = false;
		
		return true;
	}
	
	// ミッションの進捗を返す
	public MissionDigest GetDigestProgress(int missionId)
	{
		// Returns null unless both the digest and a current entry exist. The result is a deep
		// copy, so changing it does not touch the stored digest.
		MissionDigest digest = null;
		int digestIndex = IsExistInDigest( missionId );
		if(digestIndex >= 0)
		{
			MissionCurrent current = FindCurrent( missionId );
			if(current != null)
			{
				digest = _missionList[ digestIndex].DeepCopy();
				digest.cur_num	= current.num;
				digest.status	= (MissionStatus)current.status;
			}
		}
		return digest;
	}

	// ミッションを削除する
	public void RemoveMission( int id)
	{
		// Unknown ids are ignored. Otherwise the first matching entry is dropped from each of
		// next, current and the two new-mission lists.
		if(IsExistInDigest( id ) >= 0)
		{
			int index = IsExistInNext(id);
			if(index >= 0)
			{
				_missionNext.RemoveAt(index);
			}
			index = IsExistInCurrent(id);
			if(index >= 0)
			{
				_missionCurrent.RemoveAt(index);
			}

			// 新規ミッションリストからも削除する
			if(_newNormalMission != null)
			{
				for(int i = 0; i < _newNormalMission.Count; i++)
				{
					if(_newNormalMission[i] == id)
					{
						_newNormalMission.RemoveAt(i);
						break;
					}
				}
			}
			if(_newEventMission != null)
			{
				for(int i = 0; i < _newEventMission.Count; i++)
				{
					if(_newEventMission[i] == id)
					{
						_newEventMission.RemoveAt(i);
						break;
					}
				}
			}
		}
		else
		{
		}
	}

	// ミッションのステータスの変更
	public void ChangeStatus( int id, MissionStatus status)
	{
		// 概要情報の値を変更(通常発生させてはいけないバグ用処理)
		int digestIndex = IsExistInDigest( id );
		// Writes the status to the digest and to matching next and current entries, so every view
		// agrees after the change.
		if(digestIndex >= 0)
		{
			_missionList[ digestIndex].status = status;

			// そして次の情報を変更
			int existIndex = IsExistInNext(id);
			if(existIndex >= 0)
			{
				_missionNext[ existIndex].status = (int)status;
			}
			
			// 最後に現在の情報を変更
			existIndex = IsExistInCurrent( id );
			if(existIndex >= 0)
			{
				_missionCurrent[ existIndex].status = (int)status;
			}
		}
		else
		{
		}
	}
	
	// ミッションのステータスの変更
	public void ChangeRepeatStatus( RepeatMissionCurrent mission, MissionStatus status)
	{
		if(mission != null)
		{
			// Changes the passed entry itself, then the next entry with the same id, type, start
			// and waiting key.
			mission.status = (int)status;

			RepeatMissionCurrent tmp = FindRepeatNext(mission);
			if(tmp != null)
			{
				// (本来存在しないパターンだがバグ防止の為の変更)
				tmp.status = (int)status;
			}
		}
	}

	// ミッションの概要情報に存在しているかどうか？
	private int IsExistInDigest( int cmp)
	{
		// Returns the index of the first digest with this id, or -1.
		if(_missionList == null)
		{
			return -1;
		}
		for(int i = 0;i < _missionList.Count;++i)
		{
			if(_missionList[i].id == cmp)
			{
				return i;
			}
		}
		return -1;
	}

	// ミッションの達成状況リストに存在しているかどうか？
	private int IsExistInCurrent(int id)
	{
		if(_missionCurrent == null)
			return -1;
		for(int i = 0;i < _missionCurrent.Count;++i)
		{
			if(_missionCurrent[i].mission_id == id)
			{
				return i;
			}
		}
		return -1;
	}

	// ミッションの次回達成状況に存在しているかどうか？
	private int IsExistInNext(int id)
	{
		if(_missionNext == null)
			return -1;
		for(int i = 0;i < _missionNext.Count;++i)
		{
			if(_missionNext[i].mission_id == id)
			{
				return i;
			}
		}
		return -1;
	}

	// 開始日時～終了日時を考慮しアクティブかどうか判定する
	private bool IsTimeActive(int start, int end)
	{
		// Zero for start or end means that side is open. The && operators bind before ||. Example:
		// start 0, end 1000, now 900 gives true. Start 100, end 0, now 50 fails both open checks
		// and the closed check, so it gives false.
		if(start==0 && end==0)
		{
			return true;
		}
		
		int now = DataManager.getServerTime();
		if(start == 0 && now < end || start <= now && end == 0)
		{
			return true;
		}
		if(start <= now && now < end)
		{
			return true;
		}
		
		return false;
	}

	// 開始日時～(終了日時 + 延長猶予期間)を考慮しアクティブかどうか判定する
	private bool IsInExtendedTime(int start, int end)
	{
		// Extends only a non-zero end by the configured grace period. Example: end 1000, grace
		// 3600, now 2000 is inside. An open end of 0 stays open.
		if(start==0 && end==0)
		{
			return true;
		}
		
		int now = DataManager.getServerTime();
		
		// 達成ミッションは延長期間があるのでend値を一時的に加算する
		if(end != 0)
			end += DataManager.config.mission_grace_period;
		
		if(start == 0 && now < end || start <= now && end == 0)
		{
			return true;
		}
		if(start <= now && now < end)
		{
			return true;
		}
		
		return false;
	}

#region Repere
	// 繰り返しミッションの達成状態反映処理
	public void UpdateRepeatCurrent( RES_TYPE type, object rep_missions )
	{
		CurRepMissionList jsonList = new CurRepMissionList();
		AppJson.Json.ToObject( jsonList, rep_missions );
		if( jsonList == null )
			return;

		List<RepeatMissionCurrent> array = jsonList.GetCombList();
		int existIndex = 0;
		for(int i = 0;i < array.Count;++i)
		{
			// Entries for repeat missions with no matching id and type digest are skipped.
			if(IsExistInRepeatDigest( array[i].mission_id , array[i].type ) < 0)
				continue;
			
			// Matched on the full key, so one repeat mission can have several entries with
			// different start times or waiting states.
			existIndex = IsExsitInRepeatNext( array[i] );
			if(existIndex < 0)
			{
				// 新規に設定
				_repMissionNext.Add(array[i]);
			}
			else
			{
				// Only progress, status, end and limit are copied, because id, type, start and
				// waiting state already match the key used to find this entry.
				_repMissionNext[existIndex].num = array[i].num;
				_repMissionNext[existIndex].status = array[i].status;
				_repMissionNext[existIndex].end = array[i].end;
				_repMissionNext[existIndex].limit_time = array[i].limit_time;
			}
		}
	}
	
	// 繰り返しミッションの達成状態の削除
	public void RemoveRepeatCurrent( RES_TYPE type, object rep_missions )
	{
		CurRepMissionList jsonList = new CurRepMissionList();
		AppJson.Json.ToObject( jsonList, rep_missions );
		if( jsonList == null )
			return;
		
		List<RepeatMissionCurrent> array = jsonList.GetCombList();
		for(int i = 0;i < array.Count;++i)
		{
			RemoveRepeatMission(array[ i] );
		}
	}
	
	// 繰り返しミッションの削除
	public void RemoveRepeatMission( RepeatMissionCurrent mission )
	{
		// Removes the next and current entries whose id, type, start and waiting key match the
		// given one, but only when the repeat digest exists.
		if(IsExistInRepeatDigest( mission.mission_id , mission.type) >= 0)
		{
			RepeatMissionCurrent next = FindRepeatNext( mission ) ;
			if( next != null && _repMissionNext != null )
				_repMissionNext.Remove( next );

			RepeatMissionCurrent cur = FindRepeatCurrent( mission );
			if( cur != null && _repMissionCurrent != null )
				_repMissionCurrent.Remove( cur );
		}
		else
		{
		}
	}

	// 決定から次回情報を削除
	public void ClearRepeatCurrent( RES_TYPE type)
	{
		if(_repMissionNext == null)
			return;

		// Collects first and removes afterwards, so the list being scanned is not changed during
		// the loop.
		List<RepeatMissionCurrent> disableList = new List<RepeatMissionCurrent>();
		for(int i = 0;i < _repMissionNext.Count;++i)
		{
			int digestIndex = IsExistInRepeatDigest(_repMissionNext[i].mission_id , _repMissionNext[i].type);
			if(digestIndex >= 0)
			{
				disableList.Add(_repMissionNext[i]);
			}
		}
		
		for(int i = 0;i < disableList.Count;++i)
		{
			RemoveRepNext( disableList[i]);
		}
	}

	// ミッションの次回達成状況から削除
	private void RemoveRepNext( RepeatMissionCurrent next )
	{
		if(_repMissionNext == null)
			return;

		for(int i = 0;i < _repMissionNext.Count;++i)
		{
			// Removes the first entry equal to the collected one.
			if(_repMissionNext[i] == next)
			{
				_repMissionNext.RemoveAt(i);
				break;
			}
		}
	}


	// ミッションの概要情報に存在しているかどうか？
	private int IsExistInRepeatDigest( int id , int type)
	{
		if(_repMissionList == null)
		{
			return -1;
		}
		for(int i = 0;i < _repMissionList.Count;++i)
		{
			// A repeat digest matches only when both id and type agree.
			if(_repMissionList[i].id == id && _repMissionList[i].type == type)
			{
				return i;
			}
		}
		return -1;
	}

	// ミッションの概要情報から指定した情報を取得
	private RepeatMissionDigest FindRepeatDigest(int id , int type)
	{
		if(_repMissionList == null)
		{
			return null;
		}
		for(int i = 0;i < _repMissionList.Count;++i)
		{
			if(_repMissionList[i].id == id && _repMissionList[i].type == type)
			{
				return _repMissionList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a copy with the per-period start, end, limit and waiting state of the matching
	/// current entry, or null when the digest or current entry is missing. Throws when tgt is null.
	/// </summary>
	public RepeatMissionDigest GetRepDigestProgress(RepeatMissionCurrent tgt)
	{
		RepeatMissionDigest digest = null;
		int digestIndex = IsExistInRepeatDigest( tgt.mission_id , tgt.type );
		if(digestIndex >= 0)
		{
			RepeatMissionCurrent current = FindRepeatCurrent( tgt );
			if(current != null)
			{
				digest = _repMissionList[ digestIndex].DeepCopy();
				digest.cur_num	= current.num;
				digest.status	= (MissionStatus)current.status;
				digest.start_time = current.start;
				digest.end_time = current.end;
				digest.limit_time = current.limit_time;
				digest.isWaiting = current.isWaiting;
			}
		}
		return digest;
	}

	// 引数を元に登録しているミッション情報検索
	public RepeatMissionCurrent FindRepeatCurrent(RepeatMissionCurrent tgt)
	{
		if(_repMissionCurrent == null || tgt == null)
			return null;

		// A null target or missing current list returns null here instead of throwing.
		return FindRepeatCurrent(tgt.mission_id , tgt.type ,tgt.start ,tgt.isWaiting);
	}
	// 現在のミッションの達成状況から前回情報を検索する
	public RepeatMissionCurrent FindRepeatCurrent( int id , int type , int start , bool isWaiting)
	{
		if(_repMissionCurrent == null)
			return null;

		for(int i = 0;i < _repMissionCurrent.Count;++i)
		{
			// An entry matches only on all four of id, type, start and waiting state.
			if(_repMissionCurrent[i].mission_id == id && _repMissionCurrent[i].type == type 
			   && _repMissionCurrent[i].start == start && _repMissionCurrent[i].isWaiting == isWaiting)
			{
				return _repMissionCurrent[i];
			}
		}
		return null;
	}

	// 現在のミッション途中経過に存在しているかどうか？
	private int IsExsitInRepeatNext( RepeatMissionCurrent tgt)
	{
		if(_repMissionNext == null)
			return -1;

		for(int i = 0;i < _repMissionNext.Count;++i)
		{
			// Uses the same four-part key as FindRepeatCurrent, so next and current entries pair
			// up one to one.
			if(_repMissionNext[i].mission_id == tgt.mission_id && _repMissionNext[i].type == tgt.type 
			   && _repMissionNext[i].start == tgt.start && _repMissionNext[i].isWaiting == tgt.isWaiting)
			{
				return i;
			}
		}
		return -1;
	}
	
	// ミッション途中経過リストから指定の情報を返す
	private RepeatMissionCurrent FindRepeatNext( RepeatMissionCurrent tgt)
	{
		if(_repMissionNext == null)
			return null;

		for(int i = 0;i < _repMissionNext.Count;++i)
		{
			if(_repMissionNext[i].mission_id == tgt.mission_id && _repMissionNext[i].type == tgt.type 
			   && _repMissionNext[i].start == tgt.start && _repMissionNext[i].isWaiting == tgt.isWaiting)
			{
				return _repMissionNext[i];
			}
		}
		return null;
	}

#endregion
}
