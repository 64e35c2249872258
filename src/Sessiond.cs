/*
 * Holds session, login-bonus and shop values received as data, with small checks over them.
 * LoginBonus fills its this-week and next-week reward grids from a dictionary. daSession keeps the
 * session ID and passes it to a native plugin, stores the consecutive-login count in PlayerPrefs,
 * and tracks one-shot displays. Some displays are tracked by nulling a field and some by setting a
 * flag in clientData. The shop classes decide whether goods are on sale or buyable by comparing
 * their times with DataManager.getServerTime().
 */
using System.Collections.Generic;

public class LoginBonus
{
	public	int	crmt_date;	/** 導入日時 */
	public	int	bonus_idx;	/** ボーナスインデックス */
	public	int	total_bonus_cnt;	/** 連続ログインボーナス抽選回数 */
	public	int	week_end_time;	/** 週終了時間 */
	public	int	continuous_total;	/** 連続ログイン日数 */
	public	ItemDetail[][]	this_week;	/** 連続ログイン報酬配布アイテム（今週分） */
	public ItemDetail[][]	next_week;	/** 連続ログイン報酬配布アイテム（来週分） */
	public	EventLoginBonus	event_bonus;		// イベント連続ログイン
	public	ReturnLoginBonus	return_bonus;	// 復帰ログイン
	public ItemDetail[] total_stamp_bonus; // トータルスタンプボーナス
	public ItemDetail[] complete_bonus; // コンプボーナス

	public LoginBonus()
	{
		crmt_date = 0;
		bonus_idx = 0;
		total_bonus_cnt = 0;
		week_end_time = 0;
		continuous_total = 0;
	}
	/// <summary>
	/// An empty dictionary changes nothing. Otherwise both keys are read with the dictionary
	/// indexer, so each must be present even when its value is null. A value that is not a
	/// List&lt;object&gt; leaves that week as it was.
	/// </summary>
	public void SetData(Dictionary<string, object> data)
	{
		if (data.Count == 0)
			return;

		// 今週分
		List<object> crnt_week_items = data["crnt_week_items"] as List<object>;
		if (crnt_week_items != null)
		{
			if (this_week == null)
				this_week = new ItemDetail[crnt_week_items.Count][];
			for (int i = 0; i < crnt_week_items.Count; ++i)
			{
				if (this_week[i] == null) {
					List<object> cnt_item = crnt_week_items[i] as List<object>;
					this_week[i] = new ItemDetail[cnt_item.Count];
				}
				// Whatever row was there before, the row is replaced by the array converted from
				// this list element, so each row ends up with the converted length.
				this_week[i] = MiniJSON.Json.ToObjectArray2<ItemDetail>(crnt_week_items[i]);
			}
		}
		// 来週分
		List<object> next_week_items = data["next_week_items"] as List<object>;
		if (next_week_items != null)
		{
			if (next_week == null)
				next_week = new ItemDetail[next_week_items.Count][];
			for (int i = 0; i < next_week_items.Count; ++i)
			{
				if (next_week[i] == null) {
					List<object> cnt_item = next_week_items[i] as List<object>;
					next_week[i] = new ItemDetail[cnt_item.Count];
				}
				next_week[i] = MiniJSON.Json.ToObjectArray2<ItemDetail>(next_week_items[i]);
			}
		}
	}
}

// スタンプ帳導入前
public class OldLoginBonus
{
	public string	text;	/** ログインボーナス */
	public	int	continuous_total;	/** 連続ログイン日数 */
}

// 端末に保存するセッション情報
public class SessionClientData
{
	// ボーナス受け取り
	public bool old_login_bonus_done = false;
	/// <summary>
	/// Every flag starts false for each new SessionClientData, so a fresh daSession allows each
	/// bonus to be shown again.
	/// </summary>
	public bool login_bonus_done = false;
	public bool event_bonus_done = false;
	public bool return_bonus_done = false;
}

public class daSession
{
	public	string	sid;	/** セッションID */
	public	int	uid;	/** ユーザID */
	public	int	svrtime;	/** サーバー時間（送信時刻）*/
	public	string	news;	/** 新着情報文 */

	// スタンプ帳導入前
	public	OldLoginBonus	old_login_bonus;	/** スタンプ帳導入前ログインボーナス */

	// スタンプ帳
	public	LoginBonus	login_bonus;	/** スタンプ帳 */

	// ヘルプボーナスの有無
	public	string	day_to_bonus;	// 何日経つとボーナスが発生するのか
	public	string	help_bonus;	// ボーナスが発生するかしているか

	public string noahID;

	public int offset_sec;

	public SessionClientData clientData;
	public daSession()
	{
		// hasLoginBonus reads clientData, so it must be non-null from construction.
		clientData = new SessionClientData();
	}

	public static string str_continuous_total = "ContinuousTotal";					// 連続ログイン日数保持キー

	// セッションID登録
	public void setSID(string _sid)
	{
		sid = _sid;
		// The current uid is sent with the SID, so uid should be set before calling this.
		NativePlugin.updateSID(getSIDArray(), uid);
	}

	// SIDの取得（DataHttpの暗号化書き込み用の機能）
	public byte[] getSIDArray()
	{
		// 無効な場合はnullを返す
		if (sid == "INVALID") {
			// The "INVALID" marker yields null instead of hex-decoding the string.
			return null;
		}
		return sid.HexToBytes();
	}

	// SIDの取得
	public string getSID()
	{
		return sid;
	}

	// 連続ログイン日数取得
	public int GetContinuousTotal()
	{
		// Falls back to 1 when the key is absent, for example right after ClearContinuousTotal.
		return UnityEngine.PlayerPrefs.GetInt(str_continuous_total, 1);
	}
	// 連続ログイン日数設定
	public void SetContinuousTotal(int value)
	{
		UnityEngine.PlayerPrefs.SetInt(str_continuous_total, value);
		// Save writes the change to disk now rather than waiting for PlayerPrefs' own save.
		UnityEngine.PlayerPrefs.Save();
	}
	// 連続ログイン日数削除
	public void ClearContinuousTotal()
	{
		if (UnityEngine.PlayerPrefs.HasKey(str_continuous_total))
		{
			UnityEngine.PlayerPrefs.DeleteKey(str_continuous_total);
		}
	}

	// 新着情報表示判定
	public bool hasNews
	{
		get
		{
			// Both null and an empty string count as no news; setNewsShown nulls the field so this
			// turns false.
			return this.news != null && this.news.Length > 0;
		}
	}
	// 新着情報表示完了
	public void setNewsShown()
	{
		this.news = null;
	}

	// スタンプ帳導入前ログインボーナス表示判定
	public bool hasLoginBonus
	{
		get
		{
			// When old_login_bonus exists, its text must be non-null. Showing is recorded in
			// clientData rather than by clearing the field.
			return	(this.old_login_bonus != null) && (this.old_login_bonus.text.Length > 0)
					&& !this.clientData.old_login_bonus_done;
		}
	}
	// スタンプ帳導入前ログインボーナス表示完了
	public void setLoginBonusShown()
	{
		this.clientData.old_login_bonus_done = true;
	}

	// ヘルプ表示スキップ判定
	public bool hasHelpBonus
	{
		get
		{
			return this.help_bonus != null && this.help_bonus.Length > 0;
		}
	}
	// ヘルプ表示スキップ完了
	public void setHelpBonusShown()
	{
		// Nulling help_bonus makes hasHelpBonus false until the field is set again.
		this.help_bonus = null;
	}
}


public class StoneShopInfo
{
	public string name;
	public string price;
	public int serverPrice;
	public string itemid;
	public int itemnum;
	public int foxid; //Fox専用ID
	public string sale;
	public string bonus;
	public int end;

	/**
	 * sale かどうか
	 * @return bool
	 */
	public bool isSaleItem
	{
		get
		{
			return this.sale != null && this.sale.Length > 0;
		}
	}

	/**
	 * 販売中かどうか。
	 * @return bool
	 */
	public bool onSaleNow
	{
		get
		{
			// An end of 0 or less means not on sale. Otherwise end must still be later than the
			// current server time.
			return	this.end > 0 && this.end > DataManager.getServerTime();
		}
	}
}

/**
 * 石ショップ情報
 */
public class daStoneShopItem
{
	public StoneShopInfo[] itemlist;
}

#region ショップ
/*
 * ショップ商品情報
 */
public class ShopItemDesc
{
	public int		goods_id;		/** アイテムID　*/
	public string	title;			/** タイトル　*/
	public string	text;			/** 商品説明　*/
	public string	img;			/** 商品画像のURL　*/
	public int		start;			/** 開始日時　*/
	public int		end;			/** 終了日時　*/
	public int		limit;			/** 上限　*/
	public int		price;			/** 値段　*/
	public int		bought;			/** 購入回数　*/
	public ItemDetail[] item_list;	/** *アイテムリスト */
	
	/**
	 * 購入可能であるか判定
	 */
	public bool enable
	{
		get
		{
			// 上限チェック
			if(this.limit > 0 && this.bought >= this.limit)
			{
				return false;
			}
			
			// 販売開始チェック
			if(this.start >= 0 && this.start > DataManager.getServerTime())
			{
				return false;
			}
			
			// 販売終了チェック
			if(this.end >= 0 && this.end < DataManager.getServerTime())
			{
				return false;
			}
			
			return true;
		}
	}
}

public class shopStoneInfo
{
	public string	id;
	public int		fox;
	public string	sale;
	public string	bonus;
	public int		end;
	public int		price;
}
public class purchaseItem
{
	public shopStoneInfo[] list;

	public int validtime;
	public int crnt_month_amount;

	/**
	 * Berry Id取得
	 * @return string[]
	 */
	public string[] GetItems()
	{
		List<string> items = new List<string>();
		// list must be non-null. The IDs keep the list's order and duplicates are kept.
		foreach (shopStoneInfo item in this.list)
		{
			items.Add(item.id);
		}

		return items.ToArray();
	}
}

public class daShopItem
{
	public ShopItemDesc[]	list;	/** 商品リスト　*/

	public purchaseItem purchase;	/** berry購入情報 */

	public int validtime;

	/**
	 * goods_idでitemを検索する.
	 * @param int goods_id.
	 * @return ShopItemDesc .
	 */
	public ShopItemDesc findItemByGoodsID (int goods_id)
	{
		// Returns the first match in list order, or null when nothing matches.
		foreach (ShopItemDesc item in this.list)
		{
			if (item.goods_id == goods_id)  return item;
		}
		return null;
	}

	/**
	 * title でItemを検索する
	 * @param string title
	 * @return ShopItemDesc 
	 */
	public ShopItemDesc findItemByTitle (string title)
	{
		foreach (ShopItemDesc item in this.list)
		{
			if (item.title == title)  return item;
		}
		return null;
	}

	/// <summary>
	/// Returns true only if some currently enabled product lists an entry of kind TreasureKind.item
	/// whose id equals the code's integer value. Products that are over their limit or outside
	/// their dates are skipped.
	/// </summary>
	public bool isItemBuyable(ItemCode code)
	{
		foreach (ShopItemDesc desc in this.list)
		{
			if (desc.enable)
			{
				foreach (ItemDetail detail in desc.item_list)
				{
					if (detail.type == TreasureKind.item && detail.id == (int)code)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
#endregion
