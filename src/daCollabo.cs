/*
 * Answers questions about collaboration events from masterData against
 * DataManager.getServerTime(). An entry is live when start <= now < end, so it ends at its end
 * time exactly. getCurrentInfo returns the first live entry for an area and place, and
 * isCollaboTown and getRandomBGM build on it. isCollaboOpen checks time only, for any town. The
 * BGM pick uses one static Random shared by all instances.
 */
using System;

/// <summary>
/// コラボイベントのマスター（開催期間中に背景とBGMを差し替える町）.
/// </summary>
public class daCollabo
{
	public CollaboInfo[] masterData = null;

	private static System.Random _random = new System.Random();

	public void ClearMaster()
	{
		masterData = null;
	}

	/// <summary>
	/// 今開催中のコラボイベントがあるか
	/// </summary>
	public bool isCollaboOpen()
	{
		if (masterData == null) {
			return false;
		}
		int now = DataManager.getServerTime();
		foreach (CollaboInfo info in masterData) {
			if (info.start <= now && now < info.end) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 今開催中のコラボイベントの対象の町か
	/// </summary>
	public bool isCollaboTown(int areaId, int placeId)
	{
		return getCurrentInfo(areaId, placeId) != null;
	}

	/// <summary>
	/// 町に今開催中のコラボイベント情報。無ければ null
	/// </summary>
	public CollaboInfo getCurrentInfo(int areaId, int placeId)
	{
		if (masterData == null) {
			return null;
		}
		int now = DataManager.getServerTime();
		foreach (CollaboInfo info in masterData) {
			if (info.area_id == areaId && info.place_id == placeId && info.start <= now && now < info.end) {
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 町に今開催中のコラボイベントのBGMから１曲選ぶ。無ければ空文字
	/// </summary>
	public string getRandomBGM(int areaId, int placeId)
	{
		CollaboInfo info = getCurrentInfo(areaId, placeId);
		if (info == null || info.bgm == null || info.bgm.Length == 0) {
			return string.Empty;
		}
		// Next(n) gives 0 to n - 1, so with three tracks the index is 0, 1 or 2; the length check
		// above keeps n at 1 or more.
		return info.bgm[_random.Next(info.bgm.Length)];
	}
}
