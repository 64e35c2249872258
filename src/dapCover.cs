using UnityEngine;
using MiniJSON;

/// <summary>
/// フィーバー状態
/// </summary>
public class FeverInfo
{
	public FeverType	type;		// フィーバータイプ
	public int			val;		// フィーバー値
	public int			validtime;	// 有効期限
}

public class CoverResult
{
	public int		cover_id;	// 今回の討伐対象ID
	public string	name;		// 討伐対象名
	public string	text;		// ボス討伐後の文章
	public int		rank;		// 順位
	public int		point;		// 討伐ポイント
}

/// <summary>
/// 今回（前回）の報酬
/// </summary>
public class CoverReward
{
	public ItemDetail[] item_list;
}

/// <summary>
/// 懸賞／征伐戦／掃討
/// </summary>
public class daCover
{
	// 募集処理
	public int				cover_id;	// 今回の討伐対象ID
	public int				point;		// 現在の討伐ポイント
	public int				next;
	// 表彰処理
	public FeverInfo		fever;
	public CoverResult[]	result;
	// 暫定処理
	public string			feverText;
	public string			text;		// 令状メッセージ置換文字

	public CoverReward		next_reward;

	// フィーバー状態表示
	private	bool			_dispFeverMode;
	
	/// <summary>
	/// 表彰結果がセットされているか
	/// </summary>
	public bool hasResult
	{
		get { return result != null && result.Length > 0; }
	}

	/// <summary>
	/// データクリア
	/// </summary>
	public void ClearProgress()
	{
		// Only progress and fever state are cleared. The fields next, text and next_reward keep
		// their values.
		cover_id = -1;
		point = -1;
		fever = null;
		result = null;
		feverText = null;
		_dispFeverMode = false;
	}

	/// <summary>
	/// 次回募集フェーバー中
	/// </summary>
	public void setFeverMode(string msg)
	{
		feverText = msg;
		_dispFeverMode = true;
	}

	public void GetResult(object data)
	{
		result = Json.ToObjectArray2<CoverResult>(data);
	}

	/// <summary>
	/// 現在のフィーバーモード取得
	/// </summary>
	public FeverType feverMode
	{
		get
		{
			if (fever == null) return FeverType.None;
			// A fever counts only while validtime is later than server time. An expired fever
			// reads as None even though it is still stored.
			if (fever.validtime > DataManager.getServerTime()) return fever.type;
			return FeverType.None;
		}
	}

	/// <summary>
	/// フィーバーの残り時間
	/// </summary>
	public string timeLeft
	{
		get
		{
			if (fever == null) return string.Empty;
			int sec = fever.validtime - DataManager.getServerTime();
			// The value is clamped so an expired fever shows 0:00. For example, 125 seconds gives
			// " 2:05", because minutes are padded to width 2 with a space.
			if (sec < 0) sec = 0;
			int min = sec / 60;
			int s = sec % 60;
			return string.Format("{0,2}:{1:D2}", min, s);
		}
	}


	/// <summary>
	/// 現在フィーバーが掛かってるか
	/// </summary>
	public bool hasFeverEffect()
	{
		// データ無効化or表示終了
		if (fever == null || (fever.validtime < DataManager.getServerTime())){
			// Once cleared here, the display flag stays off until setFeverMode is called again.
			_dispFeverMode = false;
		}
		return _dispFeverMode;
	}

	/// <summary>
	/// フィーバー状態表示クリア
	/// </summary>
	public void clearFeverModeEffect()
	{
		_dispFeverMode = false;
	}

	public bool isOpen
	{
		get { return DataManager.gameinfo.cover.isOpen; }
	}

	public bool isPlayable
	{
		get { return DataManager.gameinfo.cover.isPlayable; }
	}
}
