using MiniJSON;
using UnityEngine;

/// <summary>
/// データTW（総合勢力戦）情報.
/// </summary>
public class TotalWarData
{
	public enum ContinuousStatus : int
	{
		Continuous = 0,			// まだ連日判定期間外
		ContinuousDone = 1,		// 連日判定の期間内で、まだ清算されていない状態
		NoContinuous = 2,		// 連日でない
		GetReward = 3,			// 清算済み
		Chance = 4,				// 最後の1日チャージ挑戦日
		// Client-side states of the menu: no stored state, the event's first day, a later day.
		Default = -1,
		First = 5,
		Update = 6,
	}

	public int totalwar_id = -1;						// 総合勢力戦ID
	public int expired_at = -1;							//	参戦申請の清算期限
	public int request_cnt = 0;							// ※廃止 total-war-reward.idのアイテム受け取りによる廃止 挑戦者申請者数
	public bool pending = false;						// ※廃止 total-war-reward.idのアイテム受け取りによる廃止 未清算（参戦申請者との交代）フラグ
	public bool ring_enabled = false;					// ※廃止 total-war-reward.idのアイテム受け取りによる廃止 清算時に決めるリング作成の可否
	public int continuous_status = -1;					// 連日ステータス。サーバーで管理することにより追加。
	public bool reward_earned;							// ※廃止 total-war-reward.idのアイテム受け取りによる廃止 清算済みの判定用
	public int next_border_ap = 0;						//	次の達成報酬に必要なAP数値
	public int consumed_ap = 0;							//	全マッチングに参加した時の消費AP
	public int event_today_days = 0; 					// 現在の日数
	public bool is_first_time = false;					// ユーザーの連日開催のサーバー管理用初回判定
	public int remain_request_cnt = 0;					// スライド処理での残りのリクエスト数

	public TotalWarData()
	{
		totalwar_id = -1;
		expired_at = -1;
		request_cnt = 0;
		pending = false;
		ring_enabled = false;
		continuous_status = -1;
		reward_earned = false;
		next_border_ap = 0;
		consumed_ap = 0;
		event_today_days = 0;
		is_first_time = false;
		remain_request_cnt = 0;
	}

    /// <summary>
    /// ステータスの値を取得
    /// </summary>
    public int GetContinuousStatus()
	{
		// Reads the global instance's expiry time, not this object's expired_at field.
		int eventendtime = DataManager.totalwar.data.expired_at;
		int servertime = DataManager.getServerTime();
		int difftime = eventendtime - servertime;

		// Before expiry the stored status is returned unchanged; the remapping below only applies
		// once the time has passed.
		if (difftime > 0)
		{
			//終了前はそのままの連日ステータスの状態を返却する
			return this.continuous_status;
		}
		else
		{
			switch (continuous_status)
			{
				case (int)ContinuousStatus.Continuous: //まだ連日判定外且つ、期間終了後
					{
						return (int)ContinuousStatus.NoContinuous; //期間終了後に連日判定外の場合は、連日でない状態にする（順序上起こり得ないはず）
					}
				case (int)ContinuousStatus.ContinuousDone: //値のすり替え・特殊な演出情報
					{
						//値が連日判定期間内だが、終了時間後24時間以内
						if ((int)difftime > (-1 * 24 * 60 * 60))
						{
							// event_today_days appears to count from zero, so +1 equal to
							// event_days means the last day. For example, with 7 days, day index 6
							// gives Chance.
							if (this.event_today_days + 1 == DataManager.gameinfo.totalWar.event_days)
							{
								return (int)ContinuousStatus.Chance; //連日スタンプラリー対象で、最終挑戦日
							}
							else
							{
								return (int)ContinuousStatus.Continuous;//連日スタンプラリー期間中で、非最終挑戦日
							}
						}
						else
						{
							return (int)ContinuousStatus.NoContinuous; //値が連日判定的期間で、終了後24時間過ぎている。
						}
					}
				case (int)ContinuousStatus.NoContinuous: //連日判定時、勢力戦終了後の残活動（連日ではない状態）
					{
						return this.continuous_status;
					}
				case (int)ContinuousStatus.GetReward: //連日獲得済みで終了後
					{
						return this.continuous_status;
					}
				case (int)ContinuousStatus.Chance:  //最終挑戦日の状態
					{
						return continuous_status;
					}
				default:
					// -1 is the unset value from the constructor, and unknown values also end up
					// here.
					return -1;
			}
		}
	}
}
