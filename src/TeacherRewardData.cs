/*
 * Holds the client's teacher and student relationship state and turns MiniJSON-parsed payloads
 * into queues that other code reads. Most Create...List methods take a parsed object, allocate
 * their target queue on first use, clear it and enqueue the converted entries. A null payload
 * returns early and leaves the previous contents in place. Reward payloads are flattened so that
 * each reward item becomes its own TeacherRewardData carrying the sender's info. The candidate and
 * eligibility checks read the global DataManager.user and DataManager.teacher state, so those must
 * be loaded before the checks can return true.
 */
using System.Collections.Generic;

/// <summary>
/// 「先生」報酬のデータ構造管理
/// </summary>
public class TeacherRewardData
{
	/// <summary>
	/// 報酬種別
	/// </summary>
	public enum AchivementType
	{
		Normal = 0, //定期報酬
		Graduatiton, //卒業報酬
	}

	/// <summary>
	/// 応援報酬タイプ
	/// </summary>
	public enum CheerType
	{
		Reward,
		Message,
	}

	/// <summary>
	/// When built by TeacherData from a payload, every entry split from that payload shares this
	/// same FriendInfo instance.
	/// </summary>
	public FriendInfo user_info; //「生徒」プレイヤー情報
	/// <summary>
	/// Holds exactly one item: a payload with several items is split into several TeacherRewardData
	/// entries.
	/// </summary>
	public TeacherRewardItem rewardItem;
}
/// <summary>
/// Shape of one reward payload as deserialized by MiniJSON: one sender plus any number of items,
/// later split into TeacherRewardData entries.
/// </summary>
public class TeacherRewardData_JSON
{
	public FriendInfo user_info;
	public TeacherRewardItem[] items;
}
public class TeacherRewardItem
{
	public int category;
	public string[] texts;
	public ItemDetail item;
}

/// <summary>
/// TEACHERデータ.
/// </summary>
public class TeacherData
{
	/// <summary>
	/// GetStudentNum reports 0 while this is null, but ReleaseStudent, GetStudentInfo and
	/// CreateResetableStudentList require it to be non-null.
	/// </summary>
	public FriendInfo[] studentList = null; //弟子一覧
	public Queue<FriendInfo> lostStudentList; //消えた弟子一覧
	public Queue<FriendInfo> getStudentList; //再稼働した弟子一覧
	public Queue<FriendInfo> resetableStudentList; //破棄できる弟子一覧
	public Queue<TeacherRewardData> achivementDataList; //卒業報酬一覧

	public FriendInfo teacherInfo = null; //師匠情報
	public FriendInfo lostTeacherInfo = null; //消えた師匠情報
	public FriendInfo[] teacherCandidateList = null; //師匠候補一覧

	public Queue<TeacherRewardData> rewardDataList; //応援報酬一覧
	public bool disciple_reward_not_sent; //未送信の弟子報酬あり
	public bool not_cheered; //未応援報酬あり
	public bool graduate_thanks_pending; //卒業報酬あり
	/// <summary>
	/// Filled by CreateRankupPresentList; hasRankupPresentList treats null and empty the same way.
	/// </summary>
	public Queue<int> rankupPresesntList; //交代報酬一覧リスト

	/// <summary>
	/// 全データ削除
	/// </summary>
	public void ClearAll()
	{
		// Collections are dropped rather than cleared, so a caller still holding a reference keeps
		// the old contents; the Create methods reallocate them on their next call.
		studentList = null;
		lostStudentList = null;
		getStudentList = null;
		resetableStudentList = null;
		achivementDataList = null;
		teacherInfo = null;
		lostTeacherInfo = null;
		teacherCandidateList = null;
		rewardDataList = null;
		disciple_reward_not_sent = false;
		not_cheered = false;
		graduate_thanks_pending = false;
		rankupPresesntList = null;
	}

	/// <summary>
	/// イメージ更新
	/// </summary>
	public void UpdateCard()
	{
		// Refreshes every FriendInfo held here (teacher, students, lost teacher and the three
		// student queues), skipping null fields and null entries; the candidate list and reward
		// senders are not refreshed.
		if (teacherInfo != null)
		{
			teacherInfo.UpdateCard();
		}
		
		if (studentList != null)
		{
			for (int i = 0; i < studentList.Length; i++)
			{
				if (studentList[i] != null)
				{
					studentList[i].UpdateCard();
				}
			}
		}
		
		if (lostTeacherInfo != null)
		{
			lostTeacherInfo.UpdateCard();
		}
		
		UpdateCard(lostStudentList);
		UpdateCard(getStudentList);
		UpdateCard(resetableStudentList);
	}
	
	/// <summary>
	/// イメージ更新
	/// </summary>
	/// <param name="queue"></param>
	private void UpdateCard(Queue<FriendInfo> queue)
	{
		if (queue != null)
		{
			// ToArray copies the elements in dequeue order without removing them, so refreshing
			// the copies leaves the queue's contents and order unchanged.
			FriendInfo[] array = queue.ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] != null)
				{
					array[i].UpdateCard();
				}
			}
		}
	}

	/// <summary>
	/// 交代報酬が存在しているか判定
	/// </summary>
	/// <returns>交代報酬リストが存在:true</returns>
	public bool hasRankupPresentList()
	{
		if (rankupPresesntList != null && rankupPresesntList.Count > 0) { return true; }
		return false;
	}

	/// <summary>
	/// 生徒数.
	/// </summary>
	public int GetStudentNum()
	{
		if ( this.studentList != null )
		{
			return this.studentList.Length;
		}
		return 0;
	}

	/// <summary>
	/// 復活した弟子一覧リスト作成
	/// </summary>
	/// <param name="obj">動的型データ受け取り</param>
	public void CreateGetStudentList(object obj)
	{
		// A null payload returns before the clear, so the old list survives; a payload that
		// converts to null leaves the list empty instead.
		if (obj == null) { return; }
		if (getStudentList == null) { getStudentList = new Queue<FriendInfo>(); }
		getStudentList.Clear();
		
		FriendInfo[] array = MiniJSON.Json.ToObjectArray2<FriendInfo>(obj);
		if ( array != null )
		{
			for (int i = 0; i < array.Length; i++)
			{
				// Each card is refreshed before the student is added to the queue.
				array[i].UpdateCard();
				getStudentList.Enqueue(array[i]);
			}
		}
	}
	
	/// <summary>
	/// 消えた弟子一覧リスト作成
	/// </summary>
	/// <param name="obj">動的型データ受け取り</param>
	public void CreateLostStudentList(object obj)
	{
		// Follows the same null and empty rules as CreateGetStudentList.
		if (obj == null) { return; }
		if (lostStudentList == null) { lostStudentList = new Queue<FriendInfo>(); }
		lostStudentList.Clear();
		
		FriendInfo[] array = MiniJSON.Json.ToObjectArray2<FriendInfo>(obj);
		if ( array != null )
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i].UpdateCard();
				lostStudentList.Enqueue(array[i]);
			}
		}
	}

	/// <summary>
	/// 破棄できる弟子一覧リスト作成
	/// </summary>
	public void CreateResetableStudentList()
	{
		// Rebuilt from studentList rather than from a payload, keeping only students whose
		// resetable flag is set, in array order.
		if (resetableStudentList == null) { resetableStudentList = new Queue<FriendInfo>(); }
		resetableStudentList.Clear();

		for (int i = 0; i < studentList.Length; i++)
		{
			if (studentList[i].resetable)
			{
				studentList[i].UpdateCard();
				resetableStudentList.Enqueue(studentList[i]);
			}
		}
	}

	/// <summary>
	/// 師匠候補のフレンドのみを取得.
	/// </summary>
	/// <returns>師匠候補一覧</returns>
	public FriendInfo[] GetTeacherCandidateInFriend()
	{
		// Returns null when the global friend list is null, but an empty array when no friend is a
		// candidate, so callers must handle both.
		FriendInfo[] array = DataManager.user.friendList;

		if ( array == null ) { return null; }

		List<FriendInfo> list = new List<FriendInfo>();

		for ( int i = 0; i < array.Length; i++ )
			if ( array[i].teacher_candidate )
				list.Add( array[i] );

		return list.ToArray();
	}

	/// <summary>
	/// 生徒解放
	/// </summary>
	/// <param name="uid">The identifier.</param>
	public void ReleaseStudent( int uid )
	{
		// Removes only the first student with a matching uid and stores a new array; e.g. uids [5,
		// 8, 5] with uid 5 become [8, 5]. An unknown uid keeps the same contents in a new array.
		List<FriendInfo> list = new List<FriendInfo>( this.studentList );

		for ( int i=0; i<list.Count; i++ )
		{
			if ( list[i].uid == uid )
			{
				list.RemoveAt( i );
				break;
			}
		}

		this.studentList = list.ToArray();
	}

	/// <summary>
	/// 生徒情報を取得.
	/// </summary>
	/// <returns>The student info.</returns>
	/// <param name="uid">User ID.</param>
	public FriendInfo GetStudentInfo( int uid )
	{
		// Linear search that returns the first student with the given uid, or null.
		List<FriendInfo> list = new List<FriendInfo>( this.studentList );

		for ( int i=0; i<list.Count; i++ )
		{
			if ( list[i].uid == uid ) return list[i];
		}

		return null;
	}

	/// <summary>
	/// 応援報酬リスト作成
	/// </summary>
	/// <param name="obj">動的型データ受け取り</param>
	public void CreateRewardDataList(object obj)
	{
		// The payload is a single object rather than an array; one sender with three items yields
		// three queue entries that share one user_info reference.
		if (obj == null) { return; }
		if (rewardDataList == null) { rewardDataList = new Queue<TeacherRewardData>(); }
		rewardDataList.Clear();

		TeacherRewardData_JSON rewardData = new TeacherRewardData_JSON();
		MiniJSON.Json.ToObject(rewardData, obj);
		// Refreshed once, before it is shared; the payload must contain user_info.
		rewardData.user_info.UpdateCard();
		if (rewardData.items != null)
		{
			for (int i = 0; i < rewardData.items.Length; i++)
			{
				TeacherRewardData data = new TeacherRewardData();
				data.user_info = rewardData.user_info;
				data.rewardItem = rewardData.items[i];
				rewardDataList.Enqueue(data);
			}
		}
	}
	
	/// <summary>
	/// 卒業報酬一覧作成
	/// </summary>
	/// <param name="obj">動的型データ受け取り</param>
	public void CreateAchivementDataList(object obj)
	{
		if (obj == null) { return; }
		if (achivementDataList == null) { achivementDataList = new Queue<TeacherRewardData>(); }
		achivementDataList.Clear();

		// This payload is an array of sender objects; e.g. two senders with 2 and 1 items give
		// three entries in payload order. A sender whose items are null adds nothing.
		TeacherRewardData_JSON[] array = MiniJSON.Json.ToObjectArray2<TeacherRewardData_JSON>(obj);
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].items != null)
				{
					for (int j = 0; j < array[i].items.Length; j++)
					{
						// Only senders with at least one item get their card refreshed.
						array[i].user_info.UpdateCard();
						TeacherRewardData data = new TeacherRewardData();
						data.user_info = array[i].user_info;
						data.rewardItem = array[i].items[j];
						achivementDataList.Enqueue(data);
					}
				}
			}
		}
	}

	/// <summary>
	/// 交代報酬リスト作成
	/// </summary>
	/// <param name="obj"></param>
	public void CreateRankupPresentList(object obj)
	{
		if (obj == null) { return; }
		if (rankupPresesntList == null) { rankupPresesntList = new Queue<int>(); }
		rankupPresesntList.Clear();

		// Each int is enqueued in payload order.
		int[] array = MiniJSON.Json.ToObjectArray2<int>(obj);
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				rankupPresesntList.Enqueue(array[i]);
			}
		}
	}

	/// <summary>
	/// 師匠候補登録解除.
	/// </summary>
	/// <param name="uid">User ID.</param>
	public void ExcludeTeacherCandidate( int uid )
	{
		// Clears the candidate flag on every friend with this uid, then removes the uid from
		// teacherCandidateList too, so both views agree.
		FriendInfo[] array = DataManager.user.friendList;
		
		if ( array != null )
		{
			for ( int i = 0; i < array.Length; i++ )
			{
				if ( array[i].uid == uid )
					array[i].teacher_candidate = false;
			}
		}
		
		this.RemoveTeacherCandidate( uid );
	}

	/// <summary>
	/// フレンド一覧から師匠候補一覧を削除.
	/// </summary>
	public void RemoveFriendInTeacherCandidate()
	{
		// Strips every friend's uid from teacherCandidateList, leaving only candidates who are not
		// friends; the friends' own flags are left as they are.
		if ( DataManager.user.friendList != null )
		{
			for ( int i=0; i<DataManager.user.friendList.Length; i++ )
			{
				FriendInfo friend = DataManager.user.friendList[i];
				
				if ( friend != null )
					this.RemoveTeacherCandidate( friend.uid );
			}
		}
	}

	/// <summary>
	/// 師匠候補から削除.
	/// </summary>
	/// <param name="uid">User ID.</param>
	public void RemoveTeacherCandidate( int uid )
	{
		if ( this.teacherCandidateList != null )
		{
			// After a removal, i is decremented so the element shifted into slot i is still
			// checked; this removes every duplicate of the uid.
			List<FriendInfo> list = new List<FriendInfo>( this.teacherCandidateList );
			
			for ( int i=0; i<list.Count; i++ )
			{
				if ( list[i].uid == uid )
				{
					list.RemoveAt( i );
					--i;
				}
			}
			
			// An emptied list is stored as null, not as an empty array.
			if ( list.Count > 0 )
				this.teacherCandidateList = list.ToArray();
			else
				this.teacherCandidateList = null;
		}
	}

	/// <summary>
	/// 師匠候補であるか判定用
	/// </summary>
	/// <returns>師匠候補判定</returns>
	public bool IsTeacherCandidate()
	{
		// Every link in the DataManager chain is checked for null. True for a player at or above
		// teacher_eligible_level with no teacherInfo; e.g. level 30 against a threshold of 30 is
		// true. It reads DataManager.teacher.data, not this instance.
		if (DataManager.user != null && DataManager.user.player != null && DataManager.teacher != null && DataManager.teacher.masterData != null && DataManager.teacher.masterData.setting != null)
		{
			// 師匠資格のLvに達したか
			if (DataManager.user.player.lv >= DataManager.teacher.masterData.setting.teacher_eligible_level)
			{
				// プレイヤーのTeacherデータ取得後、teacher_infoなしで生存判定
				if (DataManager.teacher.data != null && DataManager.teacher.data.teacherInfo == null)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 生徒候補であるか判定用
	/// </summary>
	/// <returns>生徒候補判定</returns>
	public bool IsStudentCandidate()
	{
		// True only while the level is strictly below graduate_rank; with graduate_rank 50, level
		// 49 is true and level 50 is false. Missing global data gives false.
		if (DataManager.user != null && DataManager.user.player != null && DataManager.teacher != null && DataManager.teacher.masterData != null && DataManager.teacher.masterData.setting != null)
		{
			// 卒業Lv未満か
			if (DataManager.user.player.lv < DataManager.teacher.masterData.setting.graduate_rank)
			{
				return true;
			}
		}
		return false;		
	}
	
	/// <summary>
	/// 師匠が存在しているか判定用
	/// </summary>
	/// <returns>師匠存在判定</returns>
	public bool IsExistTeacher()
	{
		if (teacherInfo != null) { return true; }
		return false;
	}

	/// <summary>
	/// 師匠が破棄できるか判定用
	/// </summary>
	/// <returns>師匠破棄判定</returns>
	public bool IsTeacherResetable()
	{
		// Without a teacher there is nothing to discard, so this returns false.
		if (teacherInfo != null) { return teacherInfo.resetable; }
		return false;
	}

	/// <summary>
	/// 消えた師匠が存在しているか判定用
	/// </summary>
	/// <returns>消えた師匠存在判定</returns>
	public bool IsLostTeacher()
	{
		if (lostTeacherInfo != null) { return true; }
		return false;
	}
}
