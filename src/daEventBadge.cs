/*
 * Holds badge entries, each tied to a menu position code and a time window. GetMenuNo turns the
 * code into a BadgeNo, or Invalid for unknown codes, and the Is* helpers test single codes.
 * daEventBadge stores the array, and GetNowEventBadgeList keeps the entries whose window holds the
 * current server time.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventBadgeData
{
	/// <summary>
	/// Information through Menu count up from Invalid = 0, so they are 1–8. The Arcana sub-screens
	/// use 201–203.
	/// </summary>
	public enum BadgeNo : int {
		Invalid = 0,					// 無効なデータ
		Information					,	// お知らせ
		Arcana						,	// アルカナ
		Alchemy						,	// アルケミア
		Search						,	// 探索
		Gacha						,	// ガチャ
		Friend						,	// フレンド
		Shop						,	// ショップ
		Menu						,	// メニュー
		Arcana_Party			= 201,	// アルカナ（パーティ）
		Arcana_Compose			= 202,	// アルカナ（強化）
		Arcana_Sell				= 203,	// アルカナ（売却）
	};

	public int       position;					// 表示位置
	public int       start	;					// 期間開始
	public int		 end	;					// 期間終了
	public string    text	;					// 文言

	// 表示位置
	public BadgeNo GetMenuNo() {
		// Codes 1–8 and 201–203 map straight onto the enum, so 5 gives Gacha. Any other code, such
		// as 100, gives Invalid.
		if(((int)BadgeNo.Information <= position && position <= (int)BadgeNo.Menu) ||
		   ((int)BadgeNo.Arcana_Party <= position && position <= (int)BadgeNo.Arcana_Sell)) {
			return (BadgeNo)position;
		}
		return BadgeNo.Invalid;
	}
	public bool IsInformation()				{ return (position == (int)BadgeNo.Information); }
	public bool IsArcana()					{ return (position == (int)BadgeNo.Arcana); }
	public bool IsArcana_Party()			{ return (position == (int)BadgeNo.Arcana_Party); }
	public bool IsArcana_Compose()			{ return (position == (int)BadgeNo.Arcana_Compose); }
	public bool IsArcana_Sell()				{ return (position == (int)BadgeNo.Arcana_Sell); }
	public bool IsAlchemy()					{ return (position == (int)BadgeNo.Alchemy); }
	public bool IsSearch()					{ return (position == (int)BadgeNo.Search); }
	public bool IsGacha()					{ return (position == (int)BadgeNo.Gacha); }
	public bool IsFriend()					{ return (position == (int)BadgeNo.Friend); }
	public bool IsShop()					{ return (position == (int)BadgeNo.Shop); }
	public bool IsMenu()					{ return (position == (int)BadgeNo.Menu); }
}

// イベント情報のデータベース
public class daEventBadge
{
	// イベント表示のデータ
	public EventBadgeData[] event_badge = null;

	/*************************************************************************
	 * Methods
	 **************************************************************************/

	// マスターデータの削除
	public void ClearMaster() {
		// Clears the array on the instance reached through DataManager.eventBadge.
		DataManager.eventBadge.event_badge = null;
	}

	// 表示できる内容の取得
	public List<EventBadgeData> GetNowEventBadgeList() {
		// Returns null when no master is loaded and an empty list when nothing is active. The
		// window is start <= now < end.
		if(event_badge != null) {
			List<EventBadgeData> lst = new List<EventBadgeData>();

			foreach(EventBadgeData bd in event_badge) {
				if(bd.start <= DataManager.getServerTime() && 
				   DataManager.getServerTime() < bd.end) {
					lst.Add(bd);
				}
			}
			return lst;
		}
		return null;
	}

}
