/// <summary>
/// クライアント専用の所持報酬
/// </summary>
public class ClientTeacherData
{
	public ItemDetail cheer_reward; // 応援報酬を受け取った時
	public bool activeTeacherRegist; // 師匠登録の遷移判定用
	/// <summary>
	/// Zero means normal; other values are error kinds.
	/// </summary>
	public int offer_err_type; // オフラインエラーフラグ0は通常
}

/// <summary>
/// 報酬一覧
/// </summary>
public class TeacherRewardList 
{
	public int table_id; // 課題ID
	public int suceeded;
	public ItemDetail[] list;
	public string[] comment_list;
}

/// <summary>
/// 交代報酬
/// </summary>
public class RankupThanksItem
{
	public int lv; // 交代報酬判定用のLV数値
	public string comment; // 交代コメント
	public ItemDetail item; // 交代報酬
}

/// <summary>
/// 卒業報酬
/// </summary>
public class GraduateThanksItem
{
	public string comment; // 卒業コメント
	public ItemDetail item; // 卒業報酬
}

/// <summary>
/// TEACHERマスターデータ設定数値
/// </summary>
public class MasterTeacherSettingData
{
	public int disciple_resetable_noplay_interval; // 「生徒」が長期間の間、プレイ管理
	public int teacher_resetable_nologin_interval; // 「先生」が長期間の間、ログイン管理
	public int graduate_rank; // 卒業判定
	public int teacher_eligible_level; // 師匠資格
}

/// <summary>
/// TEACHERマスターデータ
/// </summary>
public class MasterTeacherData
{
	public TeacherRewardList[] daily_reward; // 課題一覧
	public RankupThanksItem[] rankup_thanks; // 交代報酬一覧
	public GraduateThanksItem graduate_thanks; // 卒業報酬
	public MasterTeacherSettingData setting; // 設定数値

	/// <summary>
	/// 師匠報酬から一覧を取得
	/// </summary>
	/// <returns>報酬一覧からID判定して返す</returns>
	/// <param name="tableID">一覧IDの判定</param>
	public TeacherRewardList GetRewardList(int tableID)
	{
		// Returns the first entry whose table_id matches; any later duplicates are ignored.
		if (this.daily_reward == null) { return null; }
		for (int i = 0; i < this.daily_reward.Length; i++)
		{
			if (this.daily_reward[i].table_id == tableID)
			{
				return this.daily_reward[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 交代報酬一覧を取得
	/// </summary>
	public RankupThanksItem GetRankupThanksItem(int lv)
	{
		if (this.rankup_thanks == null) { return null; }
		for (int i = 0; i < this.rankup_thanks.Length; i++)
		{
			// Exact level match only. A level with no entry of its own returns null and does not
			// fall back to a lower one.
			if (this.rankup_thanks[i].lv == lv)
			{
				return this.rankup_thanks[i];
			}
		}
		return null;
	}
}

/// <summary>
/// 「先生」システムの管理.
/// </summary>
public class daTeacher
{
	/// <summary> 弟子の最大管理数. </summary>
	public static readonly int STUDENT_NUM = 3;

	public TeacherData data; // TEACHERデータ.
	public ClientTeacherData clientData; // クライアント専用の所持報酬
	public MasterTeacherData masterData; // マスターデータ

	/// <summary>
	/// 先生状態フラグ
	/// </summary>
	public enum TeacherStatus
	{
		Unregist = 0,
		Regist = 1,
	}

	public daTeacher()
	{
		// masterData is left null until it is loaded, and ClearMaster resets it to null again.
		this.clientData = new ClientTeacherData();
		this.data = new TeacherData();
	}

	public void ClearAll()
	{
		// ClearAll resets the TeacherData contents but keeps both the object and the client data.
		if ( this.data != null ) this.data.ClearAll();
	}

	public void ClearMaster()
	{
		this.masterData = null;
	}
}
