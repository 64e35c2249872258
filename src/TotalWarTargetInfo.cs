/*
 * Holds the total-war target definitions and the flags kept for each battle.
 * TotalWarTargetData.setData converts a MiniJSON list of lists into a jagged array in which the
 * outer index becomes each target's difficulty, and getTargetInfo searches that array by
 * target_id.
 */
using MiniJSON;

/// <summary>
/// ターゲット情報
/// </summary>
public class TotalWarTargetInfo
{
	public int target_id;
	public int level;
	public string eneset_icon;
	public string eneset_text;
	public string reward_icon;
	public string reward_text;
	public int bg;
	public bool isRare;
	public int difficulty;
}

/// <summary>
/// バトルクライアント情報
/// </summary>
public class TotalWarClientData
{
	public int selected_target_id = -1;
	public bool cutin = false;		//カットイン表示しているか判定用
	public bool lose = false;		//試合に負けて撤退した判定用
	public int unixTime = 0;        // 期間中にサーバーからunixTimeを受け取って、現在サーバー時刻を計測する

	public TotalWarClientData()
	{
		selected_target_id = -1;
		cutin = false;
		lose = false;
		unixTime = 0;
	}
}

/// <summary>
/// ターゲット毎の報酬情報.
/// </summary>
public class TotalWarTargetData
{
	public TotalWarTargetInfo[][] targetInfo;

	public TotalWarTargetData()
	{
	}

	/// <summary>
	/// data must be non-null, and each element must be a List&lt;object&gt;; an empty list returns
	/// early and keeps the previous targets.
	/// </summary>
	public void setData(System.Collections.Generic.List<object> data)
	{
		if(data.Count == 0)
		{
			return;
		}

		if(targetInfo == null)
		{
			targetInfo = new TotalWarTargetInfo[data.Count][];
		}

		for( int i=0; i<data.Count; i++)
		{
			if(targetInfo[i] == null)
			{
				var _data = data[i] as System.Collections.Generic.List<object>;
				targetInfo[i] = new TotalWarTargetInfo[_data.Count];
			}

			// Each row is replaced by the freshly converted array, so rows reflect the newest
			// payload.
			this.targetInfo[i] = MiniJSON.Json.ToObjectArray2<TotalWarTargetInfo>(data[i]);

			// 難易度とレア判定
			for(int k=0; k<this.targetInfo[i].Length; k++)
			{
				// Difficulty is the outer index, so targets in the third inner list get difficulty
				// 2; isRare is reset to false for every target.
				targetInfo[i][k].difficulty = i;
				targetInfo[i][k].isRare = false;
			}
		}
	}

	/// <summary>
	/// ターゲット情報を取得
	/// </summary>
	/// <returns>The target info.</returns>
	/// <param name="targetID">ターゲットID</param>
	public TotalWarTargetInfo getTargetInfo( int targetID )
	{
		if(this.targetInfo == null)
		{
			return null;
		}

		// Scans rows in order and returns the first target with this id; it returns null when
		// there is no match.
		for(int i=0; i < this.targetInfo.Length; i++)
		{
			for(int k=0; k < this.targetInfo[i].Length; k++)
			{
				if(this.targetInfo[i][k].target_id == targetID)
				{
					return this.targetInfo[i][k];
				}
			}
		}

		return null;
	}
}
