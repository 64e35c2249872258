/*
 * Holds mission master data and progress records. MissionDigest and RepeatMissionDigest carry the
 * definitions, and their DeepCopy methods give each copy its own reward object. MissionCurrent and
 * RepeatMissionCurrent hold per-mission progress. CurRepMissionList merges the active daily and
 * weekly entries with those waiting for reward pickup into one list, and marks which ones are
 * waiting.
 */
using System.Collections.Generic;

/*
	ミッション
 */
public class MissionDigest
{
	public int			id			= 0;	//	ミッションID
	public int			type		= 0;	//	タイプ
	public string		title;				//	タイトル名
	public int			max_num		= 1;	//	最大回数
	public int 			cur_num		= 0;	//	クリアした回数
	public int[]		quest_id	= null;	//	クエストリスト
	public int			start_time	= 0;	//	ゲーム内期限（JST） 
	public int			end_time	= 0;	//	ゲーム内期限（JST）
	public ItemDetail	reward		= null;	//	報酬
	public string		help;				//	ヘルプ文
	public string		sub_id;				//	管理画面用UID
	public MissionStatus status;			//	進行ステータス

	// データをコピーした新しいインスタンスを作る
	public MissionDigest DeepCopy(){
		MissionDigest copy		= new MissionDigest();
		copy.id					= id;
		copy.type				= type;
		copy.title				= title;
		copy.max_num			= max_num;
		copy.cur_num			= cur_num;
		copy.quest_id			= quest_id;
		copy.start_time			= start_time;
		copy.end_time			= end_time;
		copy.help				= help;
		copy.sub_id				= sub_id;
		copy.status				= status;
		
		// The reward gets a new ItemDetail holding type, id and val, so changing the copy's reward
		// leaves the source untouched. A null reward stays null.
		if(reward != null) {
			copy.reward			= new ItemDetail();
			copy.reward.type	= reward.type;
			copy.reward.id		= reward.id;
			copy.reward.val		= reward.val;
		}
		return copy;
	}
}

/*
	デイリーミッション
*/
public class RepeatMissionDigest
{
	public int id;				//	ミッションID
	public int type;			//	タイプ
	public string title;		//	タイトル名
	public int max_num;			//	最大回数
	public int cur_num;			//	クリアした回数
	public ItemDetail reward;	//	報酬
	public string help;			//	ヘルプ文
	public string sub_id;		//	管理画面用UID
	public MissionStatus status;//	進行ステータス
	public int start_time;		//	ゲーム内期限（JST） 
	public int end_time;		//	ゲーム内期限（JST）
	public int limit_time;		//	デイリーミッションのクエストを開始できなくなる時間
	public bool isWaiting;		//	報酬受取待ちかどうか

	// データをコピーした新しいインスタンスを作る
	public RepeatMissionDigest DeepCopy(){
		RepeatMissionDigest copy	= new RepeatMissionDigest();
		copy.id						= id;
		copy.type					= type;
		copy.title					= title;
		copy.max_num				= max_num;
		copy.cur_num				= cur_num;
		copy.help					= help;
		copy.sub_id					= sub_id;
		copy.status					= status;
		copy.start_time				= start_time;
		copy.end_time				= end_time;
		copy.limit_time				= limit_time;
		copy.isWaiting				= isWaiting;
		
		if(reward != null) {
			copy.reward				= new ItemDetail();
			copy.reward.type		= reward.type;
			copy.reward.id			= reward.id;
			copy.reward.val			= reward.val;
		}
		return copy;
	}
}

public class MissionCurrent
{
	public int		mission_id	= 0;	// ミッションID
	public int 		num			= 0;	// クリアした回数
	public int		status		= 0;	// 進捗状況
};

// デイリーミッション: 進捗管理
public class RepeatMissionCurrent
{
	public int mission_id;	// ミッションID
	public int num;			// クリアした回数
	public int status;		// 進捗状況
	public int type;		// ミッションタイプ
	public int start;		// ミッション開始時間
	public int end;			// ミッション終了時間
	public int limit_time;		//	デイリーミッションのクエストを開始できなくなる時間
	public bool isWaiting;		//	報酬受取待ちかどうか
};

// デイリーミッション: 報酬受け取り待ち
public class RepeatReceiveWaiting
{
	public RepeatMissionCurrent[] daily;		// デイリーミッションのデータ
	public RepeatMissionCurrent[] weekly;	// ウィークリーミッションのデータ
}

// デイリーミッション: 現在のデータリスト
public class CurRepMissionList
{
	public RepeatMissionCurrent[] daily;			// デイリーミッションのデータ
	public RepeatMissionCurrent[] weekly;		// ウィークリーミッションのデータ
	public RepeatReceiveWaiting receives_waiting;	// 報酬受取待ちの情報群

	// デイリーもウィークリーも報酬受取待ちも一緒くたにしたリストを返す
	public List<RepeatMissionCurrent> GetCombList(){
		List<RepeatMissionCurrent> list = new List<RepeatMissionCurrent>();
		if(daily != null){
			for(int i = 0 ; i < daily.Length ; ++i){
				// Active entries are always marked not waiting, even if an earlier call had set
				// the flag.
				daily[i].isWaiting = false;
				list.Add(daily[i]);
			}
		}
		if(weekly != null){
			for(int i = 0 ; i < weekly.Length ; ++i){
				weekly[i].isWaiting = false;
				list.Add(weekly[i]);
			}
		}
		if(receives_waiting != null){
			if(receives_waiting.daily != null){
				for(int i = 0 ; i < receives_waiting.daily.Length ; ++i){
					// Entries under receives_waiting are forced to waiting = true, which is the
					// only way the flag is set here.
					receives_waiting.daily[i].isWaiting = true;
					list.Add(receives_waiting.daily[i]);
				}
			}
			if(receives_waiting.weekly != null){
				for(int i = 0 ; i < receives_waiting.weekly.Length ; ++i){
					receives_waiting.weekly[i].isWaiting = true;
					list.Add(receives_waiting.weekly[i]);
				}
			}
		}
		return list;
	}
}
