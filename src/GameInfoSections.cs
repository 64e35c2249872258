/*
 * Plain data holders for server-sent settings: banners, character experience boosts, notices,
 * client feature flags and raid events. RaidEvent_J receives the raw raid fields and ToObject
 * copies them into a RaidEvent, which keeps several values in MemShuffle holders behind
 * properties. RaidEvent's isOpen, isBefore and isAfter compare its event window with
 * DataManager.getServerTime(). SpecialCharaInfo follows the same holder pattern for the raid's
 * special cards, with 0 meaning unset.
 */
using UnityEngine;



// バナー情報
public class BannerInfo
{
	public BannerType type;			// バナー種類
	public string name;				// Canvasの名前
	public int quest_id;			// クエストならクエストID等ゲームコード
	public int area_id;				// イベントの場合エリアID
	public int place_id;			// イベントの場合プレイスID
	public bool isArea;				// タイプがURLならエリアとプレイスの指定かURLの指定か
	public string url;				// URLならURL
	public int start;				// 期間開始
	public int end;					// 期間終了
	public BannerTarget target;		// nullの場合全部 
	public string position;			// 表示位置
}

// 経験値UP情報
public class CharaExpUpInfo
{
	// キャラクターの経験値が上昇します
	public int id;					// scriptのためのID
	public int start;				// 期間開始
	public int end;					// 期間終了
	public float exp_rate;			// 経験値倍率
	public int[] cids;				// 対象キャラクターID
}

// お知らせ情報（サーバーから来る日付が指定数値以下でお知らせを上げる）
public class SpecialInfomation 
{
	public int id;
	public int time;
}

// クライアントに使える設定
public class GlobalInfo
{
	public int tmp_interval;			// エラーダイヤログで接続した時の再アクセス時間
	public bool purchase;				// 課金を制限する機能　端末に余裕がない場合 true:制限しない false:制限する
	public bool review;					// レビュー機能　端末に余裕がない場合 true:機能使用可 false:機能使用不可
	public bool noah;					// システム記録　端末に余裕がない場合 true:機能使用可 false:機能使用不可
	public bool compose_up;
	public int raid_item;
}


// レイドイベント
public class RaidEvent {
	/// <summary>
	/// raid_id, name, both pirica times and the four multipliers sit in MemShuffle holders; the
	/// matching properties below read and write them only through .Value, so ToObject and other
	/// callers go through those properties.
	/// </summary>
	private MemShuffle.ParamS_int      _raid_id = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_string   _name = new MemShuffle.ParamS_string(string.Empty);
	public int                  bg;						// 背景データの指定ﾌｧｲﾙのindex
	public int                  event_start;				// 開始日
	public int                  event_end;					// 終了日
	public int                  close;						// 退室ボタンを表示する残りのHP率
	public string               banner;						// バナー画像
	private MemShuffle.ParamS_int      _full_pirica_time = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int      _part_pirica_time = new MemShuffle.ParamS_int(0);
	public MemShuffle.ParamS_float    _atk_up = new MemShuffle.ParamS_float(0);
	public MemShuffle.ParamS_float    _hp_up = new MemShuffle.ParamS_float(0);
	public MemShuffle.ParamS_float    _anger_atk_up = new MemShuffle.ParamS_float(0);
	public MemShuffle.ParamS_float    _anger_hp_up = new MemShuffle.ParamS_float(0);
	public int                  full_time;
	public int                  part_time;
	public bool                 disable_continue;
	public SpecialCharaInfo[]   sp_cards;

	public int raid_id{ get { return _raid_id.Value; } set { _raid_id.Value = value; } }
	public string name{ get { return _name.Value; } set { _name.Value = value; } }
	public int full_pirica_time{ get { return _full_pirica_time.Value; } set { _full_pirica_time.Value = value; } }
	public int part_pirica_time{ get { return _part_pirica_time.Value; } set { _part_pirica_time.Value = value; } }
	public float atk_up{ get { return _atk_up.Value; } set { _atk_up.Value = value; } }
	public float hp_up{ get { return _hp_up.Value; } set { _hp_up.Value = value; } }
	public float anger_atk_up{ get { return _anger_atk_up.Value; } set { _anger_atk_up.Value = value; } }
	public float anger_hp_up{ get { return _anger_hp_up.Value; } set { _anger_hp_up.Value = value; } }
	/// <summary>
	/// Open means start &lt;= now &lt; end. With event_start 100 and event_end 200, a server time
	/// of 100 is open and 200 is not. A raid_id of 0 or less means no event, so it is never open.
	/// </summary>
	public bool isOpen
	{
		get{
			if(raid_id <= 0) return false;
			int nowtime = DataManager.getServerTime();
			return (event_start <= nowtime && nowtime < event_end);
		}
	}
	/// <summary>
	/// With no event (raid_id &lt;= 0) the raid counts as still ahead. A start of 0 is read as
	/// having no start, so it is never before.
	/// </summary>
	public bool isBefore
	{
		get{
			if(raid_id <= 0) return true;
			int start = event_start;
			if(start == 0) return false;
			return (DataManager.getServerTime() < start);
		}
	}
	/// <summary>
	/// An end of 0 is read as having no end, so the raid never counts as finished. At now ==
	/// event_end, both isOpen and isAfter are false, because this test needs end &lt; now.
	/// </summary>
	public bool isAfter
	{
		get{
			if(raid_id <= 0) return true;
			int end = event_end;
			if(end == 0) return false;
			return (end < DataManager.getServerTime());
		}
	}
}

/// <summary>
/// Plain-field form of RaidEvent, with names matching the incoming data, so it can be filled
/// directly and then turned into the holder-based object.
/// </summary>
public class RaidEvent_J
{
	// グローバルと変数名を合わせる
	public int			raid_id;				// レイドイベントID
	public int			bg;						// 背景データの指定ﾌｧｲﾙのindex
	public int			event_start;			// 開始日
	public int			event_end;				// 終了日
	public int			close;					// 退室ボタンを表示する残りのHP率
	public string		name;					// 名前
	public string		banner;					// バナー画像
	public int			full_time;					// フルのぴりか残量
	public int			part_time;					// 途中から開始した場合のぴりか残量
	public int			full_pirica_time;					// 1歩辺りのぴりか消費量
	public int			part_pirica_time;					// 途中から参加した場合の1歩辺りのぴりか消費量
	public float		atk_up;					// 攻撃力N倍補正値
	public float		hp_up;					// ＨP補正値
	public float		anger_atk_up;			// 怒り状態攻撃力N倍補正値
	public float		anger_hp_up;			// 怒り状態ＨP補正値
	public bool			disable_continue;		// ぴりか終了時にぴりかを支払って続行することへの制限
	public SpecialCharaInfo_J[]       sp_cards;

	/// <summary>
	/// Each value goes through the RaidEvent properties, so it lands in the holders. The
	/// special-card array is rebuilt, not shared: each entry gets a new SpecialCharaInfo filled by
	/// its own ToObject. A null or empty source array leaves obj.sp_cards null, never empty.
	/// </summary>
	public void ToObject(RaidEvent obj)
	{
		obj.raid_id = raid_id;
		obj.bg = bg;
		obj.event_start = event_start;
		obj.event_end = event_end;
		obj.close = close;
		obj.name = name;
		obj.banner = banner;
		obj.full_time = full_time;
		obj.part_time = part_time;
		obj.full_pirica_time = full_pirica_time;
		obj.part_pirica_time = part_pirica_time;
		obj.atk_up = atk_up;
		obj.hp_up = hp_up;
		obj.anger_atk_up = anger_atk_up;
		obj.anger_hp_up = anger_hp_up;
		obj.disable_continue = disable_continue;

		if(sp_cards != null && sp_cards.Length > 0){
			obj.sp_cards = new SpecialCharaInfo[sp_cards.Length];
			for(int i = 0;i < sp_cards.Length;i++){
				obj.sp_cards[i] = new SpecialCharaInfo();
				sp_cards[i].ToObject(obj.sp_cards[i]);
			}
		}else obj.sp_cards = null;
	}
}


/// <summary>
/// 0 stands for unset in both properties: the holder is dropped to null and the getter maps null
/// back to 0.
/// </summary>
public class SpecialCharaInfo
{
	/// <summary>
	/// Setting 5 on a fresh object creates a holder, setting 7 then updates that holder in place,
	/// and setting 0 discards it.
	/// </summary>
	internal int cid{
		get{ return _cid!=null ? _cid.Value : 0; }
		set{
			if(value == 0) _cid = null;
			else if(_cid != null) _cid.Value = value;
			else if(_cid == null) _cid = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skill_id{
		get{ return _skill_id!=null ? _skill_id.Value : 0; }
		set{
			if(value == 0) _skill_id = null;
			else if(_skill_id != null) _skill_id.Value = value;
			else if(_skill_id == null) _skill_id = new MemShuffle.ParamS_int(value);
		}
	}

	public MemShuffle.ParamS_int _cid;             // 登場キャラID
	public MemShuffle.ParamS_int _skill_id;    // アルカナIDとしてあるが、常時系スキルIDと同じ。  このＩＤがアクティベートスキルに設定されているカードを渡さなければならない
}
