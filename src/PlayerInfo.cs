/*
 * Holds the client-side copy of one player's state and the small data types it is built from:
 * items, owned cards, party formations, timed boosts, friends and the account wrapper. PlayerInfo
 * works out live values such as stamina, power, challenge keys, cost cap and boost time left by
 * comparing stored refill or expiry times with DataManager.getServerTime. Cards are referred to by
 * a per-card index, idx. In formations, -1 marks an empty slot and 0 is asserted invalid.
 * Formation queries resolve these indexes through GetCardIDByIndex on DataManager.user.player.
 * PartyDeck spreads ten formations over flat fields and writes them into that player's forms, and
 * daUser groups the player with the friend and offer lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields are normally filled from outside data; the constructor only sets defaults. Several
/// members below read the global DataManager.user.player instead of this object, so they describe
/// this instance only when it is that player.
/// </summary>
public class PlayerInfo : IComparer<PlayerItemData>
{
	public static readonly string INIT_COMMENT = "よろしくお願いします";
	public string name;             // プレイヤー名
	public string heroName;         // ファースト称号
	public string comment;          // コメント
	public string open_id;
	public string birth_year;
	public string birth_month;
	public string year_month;
	public int amount;
	public int lv;                  // プレイヤーレベル
	public int exp;                 // プレイヤー経験値
	public int disp_exp;            // プレイヤー経験値(表示用)
	public int next_exp;            // 次のレベルまでの経験値
	public int friendCnt;           // 現在の友達の数
	public int friendMax;           // 友達の最大数
	public int staminaMax;          // スタミナの最大値(リフレッシュなし時)
	/// <summary>
	/// staminaFillTime subtracts the server time from this to get the seconds still needed to
	/// refill.
	/// </summary>
	public int stmRefillTime;       // スタミナが全回復する時刻(秒)
	/// <summary>
	/// Added on top of the computed stamina in staminaNow only when positive, which lets the result
	/// go above staminaMax.
	/// </summary>
	public int staminaOver;			// リフレッシュによる上限超え補正値(負の数はあり得ない)
	public int powerMax;            // パワーの最大値(リフレッシュなし時)
	public int pwrRefillTime;       // パワーが全回復する時刻(秒)
	public int mission;             // クリアミッション数
	public int costMax;             // コストの初期値
	public int cardMax;             // カード所持上限初期値
	public int tutorial;            // チュートリアル進行状況
	public int startsale_expire;    // スタートセール期限
	public CardInfo[] card;			// 所持カードリスト
	/// <summary>
	/// Each entry is a card idx, or -1 for an empty slot; the constructor creates four main slots
	/// and two sub slots.
	/// </summary>
	public long[] mainForm;			// パーティー情報(メイン)
	public long[] subForm;			// パーティー情報(サブ)
	public long[] supportersMain;	// サポーターのパーティー情報(メイン)
	public long[] supportersSub;
	/// <summary>
	/// Sized by PartyManager._maxPartySetNum in the constructor. nowFormIdx selects one entry in
	/// GetCurrentForm, and PartyDeck.update writes entries 0 through 9.
	/// </summary>
	public PartyForm[] forms;		// 編成（最大10まで）
	public int nowFormIdx;			// 編成index
	public int curPartyType;		//パーティのタイプ

	/// <summary>
	/// Advanced by one in both AddCard and AddCardDebug. Only AddCardDebug assigns the advanced
	/// value to the new card, so starting from 0 the first debug card gets idx 1.
	/// </summary>
	public long cardIdx;			// 次にコール(作成)されるカードのインデックス

	/// <summary>
	/// SortItem keeps this in item_id order after SetItemNum appends; the lookups scan it linearly.
	/// </summary>
	public PlayerItemData[] item;   // アイテム数

	public int soulStone;			// ソウルストーン（課金プラチナコイン）数

	/// <summary>
	/// Card type IDs searched by IsOwnedCard; null means that no card counts as owned.
	/// </summary>
	public int[] ownedCard;			// 所持しているカードの種類

	public int campaign;			// キャンペーンの所持状況

	public int presentCnt;			// プレゼントの数
	
	public int clientFlag;			// クライアント側で使用するフラグ

	public int optionFlag;			// オプションフラグ（サーバ側で保存するクライアント設定情報）

	public CharaResultInfo composeInfo;     // トレーナーに咲く花の情報

	public StatueExpUp exp_up;
	public LimitedParam limited_param;
	public PresentInfo[] presentList;
	/// <summary>
	/// Replaced as a whole by CheckCardProgress and read by GetTotalOwnedCard and GetCardProgress;
	/// it is null until the first update.
	/// </summary>
	CardProgress[] _cardProgress;
    public string lobi_exid;
	public PartyDeck deck;

	public bool accept_disciple;
	public bool only_friend_disciple;

	public int uzuLastRefilledScheduleId;
	public int uzuLastUpdateTime;
	/// <summary>
	/// challengeKeyNow reads this count from DataManager.user.player and adds the recoveries earned
	/// since uzuLastUpdateTime.
	/// </summary>
	public int uzu_key;

	public PlayerInfo()
	{
		name = null;
		lv = 0;              // プレイヤーレベル
		exp = 0;             // プレイヤー経験値
		disp_exp = 0;        // プレイヤー経験値(表示用)
		next_exp = 10000;    // 次のレベルまでの経験値
		friendMax = 0;       // 友達の最大数
		staminaMax = 0;      // スタミナの最大値(リフレッシュなし時)
		powerMax = 0;        // パワーの最大値(リフレッシュなし時)
		costMax = 0;         // コストの初期値
		cardMax = 0;         // カード所持上限初期値
		mainForm = new long[] { -1, -1, -1, -1 }; // パーティー情報(メイン)
		subForm = new long[] { -1, -1 };       // パーティー情報(サブ)
		supportersMain = new long[] { -1, -1, -1, -1 }; // サポーターのパーティー情報(メイン)
		supportersSub = new long[] { -1, -1 };
		// Every form gets its own arrays, so a write to one form never changes another form or the
		// top-level mainForm and subForm.
		forms = new PartyForm[PartyManager._maxPartySetNum];
		for(int i=0; i<forms.Length; i++)
		{
			forms[i] = new PartyForm();
			forms[i].mainForm = new long[] { -1, -1, -1, -1 }; // パーティー情報(メイン)
			forms[i].subForm = new long[] { -1, -1 };       // パーティー情報(サブ)
			forms[i].supMainForm = new long[] { -1, -1, -1, -1 }; // サポーターのパーティー情報(メイン)
			forms[i].supSubForm = new long[] { -1, -1 };
		}
		ownedCard = null;
	}

	/// <summary>
	/// Used only through SortItem, which orders items by ascending item_id. Both entries are
	/// dereferenced, so item must contain no null entries when it is sorted.
	/// </summary>
	int IComparer<PlayerItemData>.Compare(PlayerItemData x, PlayerItemData y)
	{
		return x.item_id.CompareTo(y.item_id);
	}

	/// <summary>
	/// 所持しているアイテムIDの取得
	/// </summary>
	/// <param name="index">アイテムの番号</param>
	/// <returns>アイテムID</returns>
	public PlayerItemData GetItemData(int index)
	{
		// A null list or an index at or past the end yields null instead of throwing.
		if (item == null)
		{
			return null;
		}
		if (index >= item.Length)
		{
			return null;
		}
		return item[index];
	}

	/// <summary>
	/// アイテムを持っているかどうかのチェック
	/// </summary>
	/// <param name="itemCode">持ってるかどうかチェックするID</param>
	/// <returns>持ってる数</returns>
	public int GetItemNum(ItemCode itemCode)
	{
		if (item == null)
		{
			return 0;
		}
		// Returns the count of the first entry whose item_id matches. A missing item and a null
		// list both count as zero held.
		for (int i = 0; i < item.Length; i++)
		{
			if (item[i] != null && item[i].item_id == (int)itemCode)
			{
				return item[i].cnt;
			}
		}
		return 0;
	}

	/// <summary>
	/// Overwrites the count of an existing entry, or else appends a new entry and re-sorts. For
	/// example, with items 1 and 5, setting code 3 to 2 grows the array to three entries and sorts
	/// it to 1, 3, 5. A null list stays null, so nothing can be added until item has been assigned.
	/// </summary>
	public void SetItemNum(ItemCode itemCode, int num)
	{
		if (item == null)
		{
			return;
		}
		for (int i = 0; i < item.Length; i++)
		{
			if (item[i] != null && item[i].item_id == (int)itemCode)
			{
				item[i].cnt = num;
				return;
			}
		}
		// Copies into an array one longer and places the new entry last; SortItem then moves it to
		// its item_id position.
		PlayerItemData[] data = new PlayerItemData[item.Length + 1];
		Array.Copy(item, data, item.Length);
		item = data;
		item[item.Length - 1] = new PlayerItemData((int)itemCode, num);
		SortItem();
	}

	public void SortItem()
	{
		Array.Sort<PlayerItemData>(item, this);
	}

	/// <summary>
	/// 経験値上昇補正が有効な時間
	/// </summary>
	/// <returns></returns>
	public int StatueAffectTime
	{
		get
		{
			// Requires exp_up to be set; onStatueAffect is the member that accepts a null exp_up.
			return exp_up.validtime;
		}
	}

	public float StatueAffectRate
	{
		get
		{
			return exp_up.rate;
		}
	}

	/// <summary>
	/// 像の補正が有効かどうかの判定
	/// </summary>
	/// <returns></returns>
	public bool onStatueAffect
	{
		get
		{
			// Active only while the stored expiry time is strictly later than the current server
			// time.
			return exp_up != null && exp_up.validtime > DataManager.getServerTime();
		}
	}

	#region 各能力上昇の有効期限を返す

	/// <summary>
	/// 攻撃アップの有効期限を返す
	/// </summary>
	/// <returns></returns>
	public int AtkUpAffectTime
	{
		get
		{
			if (limited_param == null || limited_param.atk == null) return 0;
			// Seconds left until the attack boost ends: 0 when there is no boost data, and
			// negative once it has expired.
			return limited_param.atk.time - DataManager.getServerTime();
		}
	}

	/// <summary>
	/// ＨＰアップの有効期限を返す
	/// </summary>
	/// <returns></returns>
	public int HpUpAffectTime
	{
		get
		{
			if (limited_param == null || limited_param.hp == null) return 0;
			return limited_param.hp.time - DataManager.getServerTime();
		}
	}

	/// <summary>
	/// スピードアップの有効期限を返す
	/// </summary>
	/// <returns></returns>
	public int SpdUpAffectTime
	{
		get
		{
			if (limited_param == null || limited_param.spd == null) return 0;
			return limited_param.spd.time - DataManager.getServerTime();
		}
	}

	#endregion

	#region 各能力上昇が効いているかの判定

	/// <summary>
	/// 攻撃アップの判定
	/// </summary>
	/// <returns></returns>
	public bool onAtkUpAffect
	{
		get
		{
			// AtkUpAffectTime runs first and returns 0 when data is missing, so limited_param.atk
			// is dereferenced only when it exists. The boost counts only if time is left and its
			// rate is positive.
			return AtkUpAffectTime > 0 && limited_param.atk.rate > 0;
		}
	}

	/// <summary>
	/// ＨＰアップの判定
	/// </summary>
	/// <returns></returns>
	public bool onHpUpAffect
	{
		get
		{
			// Follows the same pattern as attack, but HP needs a positive val rather than a rate.
			return HpUpAffectTime > 0 && limited_param.hp.val > 0;
		}
	}

	/// <summary>
	/// スピードアップの判定
	/// </summary>
	/// <returns></returns>
	public bool onSpdUpAffect
	{
		get
		{
			return SpdUpAffectTime > 0 && limited_param.spd.rate > 0;
		}
	}


	public bool onStatusUpAffect
	{
		get
		{
			// True if any one of the three timed stat boosts is active.
			return onAtkUpAffect || onHpUpAffect || onSpdUpAffect;
		}
	}

	#endregion

	/// <summary>
	/// コスト上昇の有効期限を返す
	/// </summary>
	/// <returns></returns>
	public int CostUpAffectTime
	{
		get
		{
			if (limited_param == null || limited_param.cost == null) return 0;
			return limited_param.cost.time - DataManager.getServerTime();
		}
	}

	/// <summary>
	/// コスト上昇の判定
	/// </summary>
	/// <returns></returns>
	public bool onCostUpAffect
	{
		get
		{
			// Checks for null before calling CostUpAffectTime, then needs time left and a positive
			// val. nowMaxCost builds on this. With an active boost it returns val when costMax is
			// below val, and costMax + 1 otherwise. For example, costMax 10 with val 15 gives 15,
			// and costMax 20 with val 15 gives 21.
			return limited_param != null && limited_param.cost != null && CostUpAffectTime > 0 && limited_param.cost.val > 0;
		}
	}

	/// <summary>
	/// 現在のコスト上限を取得する
	/// </summary>
	/// <returns></returns>
	public int nowMaxCost()
	{
		// 上昇は無効
		if (!onCostUpAffect) return costMax;

		// 最大値までいってるのでそのまま返す
		if (onCostUpAffect && costMax < limited_param.cost.val) return limited_param.cost.val;

		// 上限を上げる
		return costMax + 1;
	}

	/// <summary>
	/// 現在選択中のパーティを返す
	/// </summary>
	public PartyForm GetCurrentForm
	{
		get
		{
			// nowFormIdx must lie within forms, which the constructor sizes by
			// PartyManager._maxPartySetNum.
			return forms[nowFormIdx];
		}
	}

    public int PartyFormMax {
        get {
            // The same size the constructor uses for forms.
            return PartyManager._maxPartySetNum;
        }
    }

	/// <summary>
	/// クライアントフラグのチェック
	/// </summary>
	public bool CheckClientFlag(USER_FLAGS flag)
	{
		// True when any bit of flag is set in clientFlag.
		return ((clientFlag & (int)flag) != 0);
	}

	/// <summary>
	/// オプションフラグのチェック
	/// </summary>
	public bool CheckOptionFlag(OPTION_FLAGS flag)
	{
		// Unlike CheckClientFlag, every bit of flag must be set, so a combined flag is true only
		// when all of its parts are on.
		return (optionFlag & (int)flag) == (int)flag ? true : false;
	}

	/// <summary>
	/// オプションフラグの設定
	/// </summary>
	public void SetOptionFlag(OPTION_FLAGS flag, bool sw)
	{
		if (sw)
		{
			optionFlag |= (int)flag;
		}
		else
		{
			// Clears only the bits of flag and leaves the rest of optionFlag unchanged.
			optionFlag &= ~(int)flag;
		}
	}

	/// <summary>
	/// ミッションクリア数の更新
	/// </summary>
	public void IncrementMissionClearCnt()
	{
		mission++;
	}

	/// <summary>
	/// 誕生日の有効判定
	/// </summary>
	/// <returns></returns>
	public bool CheckBirth()
	{
		// Returns false only when both birth_year and birth_month are null or empty; one non-empty
		// part is enough for true.
		bool rc = true;
		if (birth_year == null || birth_year.Length == 0)
		{
			if (birth_month == null || birth_month.Length == 0)
			{
				rc = false;
			}
		}
		return rc;
	}

	/// <summary>
	/// PlayerInfoの深いコピー
	/// ※デバッグと一時編成でのみ使用！払い出したユーザ情報に使用してはならない
	/// </summary>
	/// <returns>このPlayerInfoの深いコピー</returns>
	public PlayerInfo DeepCopy()
	{
		// Starts from a freshly constructed instance, so fields not assigned below, such as
		// comment and optionFlag, keep the constructor defaults in the copy.
		PlayerInfo result = new PlayerInfo();
		result.name = name;
		result.heroName = heroName;
		result.open_id = open_id;
		result.lv = lv;
		result.exp = exp;
		result.disp_exp = disp_exp;
		result.next_exp = next_exp;
		result.friendCnt = friendCnt;
		result.friendMax = friendMax;
		result.staminaMax = staminaMax;
		result.stmRefillTime = stmRefillTime;
		result.staminaOver = staminaOver;
		result.powerMax = powerMax;
		result.pwrRefillTime = pwrRefillTime;
		result.mission = mission;
		result.costMax = costMax;
		result.cardMax = cardMax;
		result.tutorial = tutorial;
		// card, item and the four top-level form arrays are read without null checks, so all of
		// them must be set before copying. Each card and item entry is cloned through its own
		// DeepCopy.
		result.card = new CardInfo[card.Length];
		for (int i = 0; i < card.Length; i++)
		{
			result.card[i] = card[i].DeepCopy();
		}
		result.mainForm = new long[mainForm.Length];
		for (int i = 0; i < mainForm.Length; i++)
		{
			result.mainForm[i] = mainForm[i];
		}
		result.subForm = new long[subForm.Length];
		for (int i = 0; i < subForm.Length; i++)
		{
			result.subForm[i] = subForm[i];
		}
		result.supportersMain = new long[supportersMain.Length];
		for (int i = 0; i < supportersMain.Length; i++)
		{
			result.supportersMain[i] = supportersMain[i];
		}
		result.supportersSub = new long[supportersSub.Length];
		for (int i = 0; i < supportersSub.Length; i++)
		{
			result.supportersSub[i] = supportersSub[i];
		}
		int len = forms.Length;
		result.forms = new PartyForm[len];
		for (int i = 0; i < len; i++)
		{
			// Each PartyForm is cloned, so edits to the copy's formations do not reach this
			// instance.
			result.forms[i] = forms[i].DeepCopy();
		}
		result.nowFormIdx = nowFormIdx;
		result.curPartyType = curPartyType;
		result.cardIdx = cardIdx;
		result.item = new PlayerItemData[item.Length];
		for (int i = 0; i < item.Length; i++)
		{
			result.item[i] = item[i].DeepCopy();
		}
		result.soulStone = soulStone;
		// 所持しているカードの種類
		if (ownedCard != null)
		{
			result.ownedCard = new int[ownedCard.Length];
			for (int i = 0; i < ownedCard.Length; i++)
			{
				result.ownedCard[i] = ownedCard[i];
			}
		}
		else
		{
			result.ownedCard = null;
		}
		result.lobi_exid = lobi_exid;
		result.campaign = campaign;
		result.presentCnt = presentCnt;
		result.clientFlag = clientFlag;
		// From here on, references are shared rather than cloned: presentList, composeInfo,
		// exp_up, limited_param and _cardProgress point at the same objects in both instances.
		result.presentList = presentList;
		result.composeInfo = composeInfo;
		result.exp_up = exp_up;
		result.limited_param = limited_param;
		result._cardProgress = _cardProgress;
		return result;
	}

	/// <summary>
	/// 所持金
	/// </summary>
	public int money
	{
		get
		{
			// Coins and gacha points are stored as ordinary entries in item and are looked up by
			// item code.
			return item == null ? 0 : GetItemNum(ItemCode.COIN_01);
		}
	}

	/// <summary>
	/// ガチャPt
	/// </summary>
	public int gachaPt
	{
		get
		{
			return item == null ? 0 : GetItemNum(ItemCode.COIN_02);
		}
	}

	public int staminaFillTime
	{
		// Positive while stamina is still refilling, and zero or negative once it is full.
		get { return this.stmRefillTime - DataManager.getServerTime(); }
	}

	public int staminaNow
	{
		get
		{
			int sm = this.staminaMax;
			int snow = sm;
			int diff = this.staminaFillTime;
			if (diff > 0)
			{
				// Each stamina_recover seconds of refill time left is one missing point, and a
				// partial period also counts as missing. For example, staminaMax 20,
				// stamina_recover 300 and 650 seconds left give 20 - 2 - 1 = 17.
				snow = sm - (diff / DataManager.config.stamina_recover);
				if ((diff % DataManager.config.stamina_recover) != 0)
				{
					snow--;
				}
			}
			// Applied even when stamina is fully refilled; with staminaOver 3, the 17 above
			// becomes 20.
			if (staminaOver > 0)
			{	// リフレッシュ済み
				snow += staminaOver;
			}
			return snow;
		}
	}

	public int powerFillTime
	{
		get { return this.pwrRefillTime - DataManager.getServerTime(); }
	}

	public int powerNow
	{
		get
		{
			int pm = this.powerMax;
			int pnow = pm;
			int diff = this.powerFillTime;
			if (diff > 0)
			{
				// Uses the same calculation as stamina, with power_recover, but adds no over-cap
				// bonus.
				pnow = pm - (diff / DataManager.config.power_recover);
				if ((diff % DataManager.config.power_recover) != 0)
				{
					pnow--;
				}
			}
			return pnow;
		}
	}

	public int ticketNow
	{
		get
		{
			// Always 0.
			return 0;
		}
	}
	
	public int challengeKeyNow
	{
		get
		{
			// Reads the global current player rather than this instance.
			int LastTime = DataManager.user.player.uzuLastUpdateTime;
			DateTime lastDTUTC = DataManager.getDateTime(LastTime);
			// Keeps only the date of the last update, then adds IntervalRecoverTime seconds to get
			// that day's recovery moment.
			DateTime lastDT = new DateTime(lastDTUTC.Year, lastDTUTC.Month, lastDTUTC.Day);
			TimeSpan lastIntervalTimeSpan = new TimeSpan(0, 0, DataManager.Uzu.IntervalRecoverTime);
			lastDT = lastDT.Add(lastIntervalTimeSpan);
			
			// An update made after that day's recovery moment already included it, so the next
			// recovery counted is on the following day.
			if (lastDTUTC > lastDT)
			{
				lastDT = lastDT.AddDays(1);
			}
			
			int NowServerTime = DataManager.getServerTime();
			int key = 0;
			// Counts each daily recovery moment the server time has reached, adding
			// ChallengeIntervalRecoverNum per day. The loop stops once key exceeds
			// ChallengeNumMax, so a long absence does not loop over every day. Example: with
			// recovery at 04:00, a last update on day D at 10:00 and now at 05:00 on day D+2, two
			// recoveries are counted, on D+1 and D+2.
			while (key <= DataManager.Uzu.ChallengeNumMax)
			{
				DateTime nowDTUTC = DataManager.getDateTime(NowServerTime);
				if (nowDTUTC >= lastDT)
				{
					key += DataManager.Uzu.ChallengeIntervalRecoverNum;
					lastDT = lastDT.AddDays(1);
					continue;
				}
				break;
			}
			// Adds the earned keys to the stored uzu_key and caps the sum at ChallengeNumMax. With
			// uzu_key 0, one key per day, a maximum of 3 and the two recoveries above, the result
			// is 2.
			int Nowkey = DataManager.user.player.uzu_key + key;
			if (Nowkey > DataManager.Uzu.ChallengeNumMax)
			{
				Nowkey = DataManager.Uzu.ChallengeNumMax;
			}
			return Nowkey;
		}
	}

	/// <summary>
	/// パーティー情報更新
	/// </summary>
	/// <param name="main">メイン編成</param>
	/// <param name="sub">サブ編成</param>
	/// <param name="supMain">サポーター:メイン編成</param>
	/// <param name="supSub">サポーター:サブ編成</param>
	/// <returns></returns>
	public void UpdatePartyInfo(long[] main, long[] sub, long[] supMain, long[] supSub)
	{
		// Stores the given arrays by reference, so later changes by the caller show through here;
		// forms is not touched.
		mainForm = main;
		subForm = sub;
		supportersMain = supMain;
		supportersSub = supSub;
	}

	/// <summary>
	/// プレイヤーデータ初期値
	/// </summary>
	/// <returns></returns>
	public void CreateDefault()
	{
		// Only these fields are set; the rest keep the values from the constructor.
		name = "デフォルトさん";	// プレイヤー名
		
		lv = 1;             // プレイヤーレベル
		exp = 0;            // プレイヤー経験値
		friendMax = 1;      // 友達の最大数
		staminaMax = 15;    // スタミナの最大値(リフレッシュなし時)
		costMax = 10;       // コストの初期値
		cardMax = 20;       // 所持カード数初期値
	}

	/// <summary>
	/// 所持しているかどうか
	/// </summary>
	/// <param name="cid">カードの種類</param>
	public bool IsOwnedCard(int cid)
	{
		// Negative IDs are rejected before the scan, and a null ownedCard means that no card is
		// owned.
		if (cid < 0) return false;
		if (ownedCard != null)
		{
			foreach (int own in ownedCard)
			{
				if (own == cid)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// プレイヤーが指定したカードの所持状態かどうか判定する.
	/// </summary>
	/// <param name="cid">カードID</param>
	/// <returns>所持していればtrue</returns>
	public bool HasCard(int cid)
	{
		// Searches the individual owned cards, unlike IsOwnedCard, which searches ownedCard. The
		// entries in card must be non-null.
		if (cid < 0) return false;
		if (card != null)
		{
			foreach (CardInfo info in card)
			{
				if (info.ID == cid)
				{
					return true;
				}
			}
		}
		return false;
	}

	// デバッグ用：空いている編成枠にカードを配置する
	private void CheckFormationDebug(int cid, long idx)
	{
		// Places the card only if neither main nor sub already holds a card with the same ID. It
		// prefers the first empty main slot, then the first empty sub slot. If both are full, the
		// card is left out of the formation.
		DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
		int mIdx = -1;
		int sIdx = -1;
		for (int i = 0; i < mainForm.Length; i++)
		{
			if (mIdx < 0 && mainForm[i] == -1)
			{
				mIdx = i;
			}
			if (cid == GetCardIDByIndex(mainForm[i]))
				return;
		}
		for (int i = 0; i < subForm.Length; i++)
		{
			if (sIdx < 0 && subForm[i] == -1)
			{
				sIdx = i;
			}
			if (cid == GetCardIDByIndex(subForm[i]))
				return;
		}
		if (mIdx >= 0)
		{
			mainForm[mIdx] = idx;
			return;
		}
		if (sIdx >= 0)
		{
			subForm[sIdx] = idx;
			return;
		}
	}

	/// <summary>
	/// 所持カードの追加（デバッグ用）
	/// </summary>
	/// <param name="cid">追加する友人カードの番号</param>
	/// <returns>返却した所持カードの更新後の長さ</returns>
	public int AddCardDebug(int cid)
	{
		int len = 0;
		if (card == null)
		{
			card = new CardInfo[1];
		}
		else
		{
			len = card.Length;
			Array.Resize(ref card, len + 1);
		}
		
		// cardIdx is advanced before use, so the new card takes the next index after the last one
		// issued.
		cardIdx++;
		card[len] = new CardInfo(cid, CardType.Chara);
		card[len].idx = cardIdx;
		CheckFormationDebug(cid, cardIdx);
		return card.Length;
	}

	/// <summary>
	/// 所持カードの追加
	/// </summary>
	/// <param name="info">追加するカードの情報</param>
	/// <returns>返却した所持カードの更新後の長さ</returns>
	public int AddCard(CardInfo info)
	{
		int len = 0;
		if (card == null)
		{
			card = new CardInfo[1];
		}
		else
		{
			len = card.Length;
			Array.Resize(ref card, len + 1);
		}
		// Unlike AddCardDebug, this keeps info.idx as given, but cardIdx is still advanced by one.
		card[len] = info;
		cardIdx++;
		return card.Length;
	}

	/// <summary>
	/// カードのインデックスから カード情報を取得する
	/// </summary>
	/// <param name="index">カードのインデックス</param>
	/// <returns>カードの情報</returns>
	public CardInfo GetCardInfoByIndex(long index)
	{
		// Linear search by idx that returns null when no card has it; card must be non-null.
		DebugUtils.Assert(index != 0, "無効なCardIndexが指定されました:" + index);
		foreach (CardInfo info in card)
		{
			if (info.idx == index)
				return info;
		}
		return null;
	}

	/// <summary>
	/// カードのインデックスの情報を更新する
	/// </summary>
	/// <param name="info">更新したカードのインデックスの情報</param>
	/// <returns>更新成功ならtrue</returns>
	public bool SetCardInfo(CardInfo info)
	{
		// Replaces the first card with the same idx. If none matches, it returns false and changes
		// nothing.
		long idx = info.idx;
		for (int i = 0; i < card.Length; i++)
		{
			if (card[i].idx == idx)
			{
				card[i] = info;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 指定した番号の所持カードの情報を取得する
	/// </summary>
	/// <param name="index">カードの番号</param>
	/// <returns>カードの情報</returns>
	public CardInfo GetCardInfoDebug(int index)
	{
		// Looks a card up by array position; only positions past the end give null.
		if (index >= card.Length)
		{
			return null;
		}
		return card[index];
	}

	/// <summary>
	/// カードのインデックスからカードIDを取得する
	/// </summary>
	/// <param name="idx">カードのインデックス</param>
	/// <returns>友人カードID</returns>
	public int GetCardIDByIndex(long idx)
	{
		DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
		foreach (CardInfo info in card)
		{
			if (info.idx == idx)
				return info.ID;
		}
		// -1 marks a missing index. GetParty and GetPartyCharaID use a negative result to drop
		// slots whose card is gone.
		return -1;
	}

	/// <summary>
	/// 指定したカードIDの所持枚数を取得する
	/// </summary>
	/// <param name="cid">カードID</param>
	/// <returns>カードIDの所持枚数</returns>
	public int NumCard(int cid)
	{
		int ret = 0;
		// Counts every owned copy of the same card ID.
		foreach (CardInfo info in card)
		{
			if (info.ID == cid)
				++ret;
		}
		return ret;
	}

	/// <summary>
	/// 指定したカードIDで一番若い友人カードの情報かどうかを取得する
	/// </summary>
	/// <param name="idx">カードのインデックス</param>
	public bool isFirstCard(int idx)
	{
		// Takes the first card in array order whose ID matches and compares its idx with the given
		// one. This equals the smallest idx only when card is stored in ascending idx order, as
		// AddCardDebug appends it.
		int cid = GetCardIDByIndex(idx);
		long min = -1;
		foreach(CardInfo info in card)
		{
			if(info.ID == cid && min == -1)
			{
				min = info.idx;
			}
		}
		return min == idx;
	}

	/// <summary>
	/// カードの削除
	/// </summary>
	/// <param name="idx">削除するカードのインデックス</param>
	/// <returns></returns>
	public bool RemoveCard(long idx)
	{
		DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
		bool ret = false;
		int newcnt = 0;
		int oldcnt = card.Length;
		// Copies every card except the matching one into a buffer of the same size, then trims the
		// buffer to the number kept.
		CardInfo[] work = new CardInfo[card.Length];
		for (int i = 0; i < oldcnt; i++)
		{
			if (idx == card[i].idx)
			{
				ret = true;
			}
			else
			{
				work[newcnt++] = card[i];
			}
		}
		Array.Resize(ref work, newcnt);
		card = work;	// 削除したカードは残らないので切り捨て
		// These assertions expect exactly one card removed; the return value reports whether any
		// match was found.
		DebugUtils.Assert(newcnt == card.Length, "カード削除エラー：カード枚数論理エラー");
		DebugUtils.Assert(newcnt == (oldcnt - 1), "カード削除エラー：カード枚数論理エラー");
		return ret;
	}

	/// <summary>
	/// カードの削除（複数）
	/// </summary>
	/// <param name="cards">削除するカードのインデックス</param>
	/// <returns>削除したカード枚数</returns>
	public int RemoveCards(long[] cards)
	{
		int newcnt = 0;
		int oldcnt = card.Length;
		CardInfo[] work = new CardInfo[card.Length];
		for (int i = 0; i < oldcnt; i++)
		{
			bool isin = false;
			// Each owned card is checked against the whole request list, and a match drops that
			// card once. The second assertion expects every requested index to have matched
			// exactly one owned card.
			foreach (long idx in cards)
			{
				DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
				if (card[i].idx == idx)
				{
					isin = true;
					break;
				}
			}
			if (!isin)
			{
				work[newcnt++] = card[i];
			}
		}
		Array.Resize(ref work, newcnt);
		card = work;	// 削除したカードは残らないので切り捨て
		DebugUtils.Assert(newcnt == card.Length, "カード削除エラー：カード枚数論理エラー");
		DebugUtils.Assert((oldcnt - newcnt) == cards.Length, "カード削除エラー：消したい枚数と消した枚数が一致しません");
		return (oldcnt - newcnt);
	}

	/// <summary>
	/// 編成情報を取得する
	/// </summary>
	/// <param name="partyIdx">編成のインデックス</param>
	/// <returns>編成情報、取得出来なかった場合はnull</returns>
	public PartyForm GetPartyForm(int partyIdx)
	{
		// An index outside forms returns null instead of throwing.
		if (!(partyIdx >= 0 && partyIdx < forms.Length))
		{
			return null;
		}

		// When form 0 is both current and requested and the deck gives no filled form 0, this
		// instance's top-level mainForm, subForm and supporter arrays are copied into forms[0] of
		// DataManager.user.player. The loop lengths come from that player's arrays, so both sides
		// must have at least that many slots.
		if (nowFormIdx == 0 && partyIdx == 0)
		{
			if (deck == null || deck.mainForm0 == null || deck.mainForm0[0] == -1)
			{
				for (int i = 0; i < DataManager.user.player.mainForm.Length; i++)
				{
					DataManager.user.player.forms[0].mainForm[i] = mainForm[i];
				}
				for (int i = 0; i < DataManager.user.player.subForm.Length; i++)
				{
					DataManager.user.player.forms[0].subForm[i] = subForm[i];
				}
				for (int i = 0; i < DataManager.user.player.supportersMain.Length; i++)
				{
					DataManager.user.player.forms[0].supMainForm[i] = supportersMain[i];
				}
				for (int i = 0; i < DataManager.user.player.supportersSub.Length; i++)
				{
					DataManager.user.player.forms[0].supSubForm[i] = supportersSub[i];
				}
			}
		}

		return forms[partyIdx];
	}

	/// <summary>
	/// 編成のインデックスからその編成のパーティを取得する
	/// </summary>
	/// <param name="partyIdx">編成のインデックス</param>
	/// <returns>パーティ</returns>
	public long[] GetParty(int partyIdx)
	{
		PartyForm info = GetPartyForm(partyIdx);
		if (info == null)
		{
			return null;
		}

		long[] main = info.mainForm;
		long[] sub =  info.subForm;
		
		// Sized for the worst case, then trimmed to the number of valid indexes found.
		long[] ret = new long[main.Length + sub.Length];
		int cnt = 0;
		// Main slots come before sub slots, and -1 slots and indexes with no owned card are
		// skipped. Example: main {5, -1, 7, -1} and sub {9, -1}, with card 7 gone, give {5, 9}.
		foreach (long idx in main)
		{
			DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
			if (idx == -1)
			{
				continue;
			}
			if (DataManager.user.player.GetCardIDByIndex(idx) >= 0)
			{
				ret[cnt++] = idx;
			}
		}
		foreach (long idx in sub)
		{
			DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
			if (idx == -1)
			{
				continue;
			}
			if (DataManager.user.player.GetCardIDByIndex(idx) >= 0)
			{
				ret[cnt++] = idx;
			}
		}
		Array.Resize(ref ret, cnt);
		return ret;
	}

	/// <summary>
	/// 編成のインデックスからその編成のパーティを取得する
	/// </summary>
	/// <param name="partyIdx">編成のインデックス</param>
	/// <returns>パーティ</returns>
	public int[] GetPartyCharaID(int partyIdx)
	{
		PartyForm info = GetPartyForm(partyIdx);
		if (info == null)
		{
			return null;
		}
		
		long[] main = info.mainForm;
		long[] sub = info.subForm;

		int[] ret = new int[main.Length + sub.Length];
		int cnt = 0;
		foreach (long idx in main)
		{
			DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
			if (idx == -1)
			{
				continue;
			}
			if (DataManager.user.player.GetCardIDByIndex(idx) >= 0)
			{
				// Stores the card ID rather than the index, in the same order in which GetParty
				// returns indexes.
				ret[cnt++] = DataManager.user.player.GetCardIDByIndex(idx);
			}
		}
		foreach (long idx in sub)
		{
			DebugUtils.Assert(idx != 0, "無効なCardIndexが指定されました:" + idx);
			if (idx == -1)
			{
				continue;
			}
			if (DataManager.user.player.GetCardIDByIndex(idx) >= 0)
			{
				ret[cnt++] = DataManager.user.player.GetCardIDByIndex(idx);
			}
		}
		Array.Resize(ref ret, cnt);
		return ret;
	}

	/// <summary>
	/// カードの進捗情報を更新する.
	/// </summary>
	/// <param name="data"></param>
	public void CheckCardProgress(object data)
	{
		// Parses the raw data into a new array, which replaces the previous one.
		_cardProgress = MiniJSON.Json.ToObjectArray2<CardProgress>(data);
	}

	/// <summary>
	/// カードの進捗情報を取得する.
	/// </summary>
	/// <returns>カード種別数</returns>
	public int GetTotalOwnedCard()
	{
		// Before the first CheckCardProgress, this counts as zero.
		if (_cardProgress == null) return 0;
		return _cardProgress.Length;
	}

	/// <summary>
	/// カードの進捗情報を取得する.
	/// </summary>
	/// <param name="cid">カードID</param>
	/// <returns>新しい進捗情報</returns>
	public CardProgress GetCardProgress(int cid)
	{
		if (_cardProgress == null) return null;
		foreach (CardProgress progress in _cardProgress)
		{
			// The first entry with a matching cid wins.
			if (progress.cid == cid) return progress;
		}
		return null;
	}
}

/// <summary>
/// 期限付きの効果
/// </summary>
public class LimitedParam
{
	/// <summary>
	/// Each part may be null when that boost is absent; the PlayerInfo getters check for this
	/// before reading it.
	/// </summary>
	public CostParam cost;
	public AtkParam atk;
	public HpParam hp;
	public SpdParam spd;
}

public class CostParam
{
	/// <summary>
	/// time is the expiry compared with DataManager.getServerTime, and val is the raised cost cap
	/// that nowMaxCost uses.
	/// </summary>
	public int time;
	public int val;
	public int item_id;
}

public class AtkParam
{
	public int time;
	public float rate;
}

public class HpParam
{
	public int time;
	public int val;
}

public class SpdParam
{
	public int time;
	public float rate;
}

/// <summary>
/// 経験値補正の像
/// </summary>
public class StatueExpUp
{
	/// <summary>
	/// onStatueAffect compares validtime with the server time.
	/// </summary>
	public int validtime;
	public float rate;
}

public class CardProgress
{
	public int cid;
	public int[] quest;
	public int[] skillid;
}

public class AchievementHistory
{
	public int succeeded;
	public int failed;

	public int GetSum()
	{
		// The total number of attempts, successes and failures together.
		return succeeded + failed;
	}
}

public class FriendInfo
{
	public int uid;		// ユーザーID
	public int lv;		// レベル
	public int lasttime;// 最終更新時刻
	public string name;	// ユーザー名
	public string comment;
	public bool locked;	// ロック状態
	public CardInfo card;// 友人カード
	public int sup_cid;	// 使用する友人カードID
	public int sup_lv;	// 使用する友人カードレベル
	public string lobi_exid;
	public int lobi_last_update;
	public int friendNum;
	public int friendMax;   // サブスロット解放基準
	public bool isFriend;
	public bool isTeacher;
	public bool isStudent;
	public int[] location_list;
	public bool teacher_candidate;
	public bool resetable;
	public AchievementHistory achievement_hist;	// 目標成功・失敗回数
	public int table_id;
	public bool established_on_today; // 本日、師弟が成立したのなら真

	/// <summary>
	/// 友人の能力が考慮可能かどうか.
	/// </summary>
	/// <returns>能力が考慮出来るならtrue</returns>
	public bool IsEnableAbility()
	{
		// Friends count here, as do both sides of a teacher-student link.
		return isFriend || isTeacher || isStudent;
	}
	
	/// <summary>
	/// 師弟状態かどうか
	/// </summary>
	/// <returns>師弟状態ならtrue</returns>
	public bool IsTeacherStudent()
	{
		return isTeacher || isStudent;
	}
	

	/// <summary>
	/// カードのアップデート
	/// </summary>
	public void UpdateCard()
	{
		// A null card is skipped, and update runs only when needUpdate reports that it is due.
		if (card == null) return;
		if (card.needUpdate())
		{    // まだ作り替えてなかったら作り替え
			card.update();
		}
	}
}

public class PresentInfo
{
	public long idx;
	public string title;
	public string text;
	public ItemDetail data;
	public string name;
}

public class FriendOfferedCount
{
	public int cnt;
	public int validtime;
}

public class UserAccount
{
	public string account;
	public int pass_validtime;
}

public class PartyForm
{
	public long[] mainForm;
	public long[] subForm;
	public long[] supMainForm;
	public long[] supSubForm;
	/// <summary>
	/// 現在選択されているか
	/// </summary>
	/// <returns></returns>
	public bool isEnable
	{
		get
		{
			// mainForm must hold at least one slot; -1 in slot 0 means the form holds no card.
			return mainForm[0] != -1;
		}
	}

	/// <summary>
	/// 編成情報の深いコピー
	/// </summary>
	/// <returns></returns>
	public PartyForm DeepCopy()
	{
		// Copies exactly four main, two sub, four supporter-main and two supporter-sub slots,
		// whatever the source lengths, so the source arrays must have at least that many.
		PartyForm result = new PartyForm();
		result = new PartyForm();
		result.mainForm = new long[] { -1, -1, -1, -1 };
		for (int i = 0; i < result.mainForm.Length; i++)
		{
			result.mainForm[i] = mainForm[i];
		}
		result.subForm = new long[] { -1, -1 };
		for (int i = 0; i < result.subForm.Length; i++)
		{
			result.subForm[i] = subForm[i];
		}
		result.supMainForm = new long[] { -1, -1, -1, -1 };
		for (int i = 0; i < result.supMainForm.Length; i++)
		{
			result.supMainForm[i] = supMainForm[i];
		}
		result.supSubForm = new long[] { -1, -1 };
		for (int i = 0; i < result.supSubForm.Length; i++)
		{
			result.supSubForm[i] = supSubForm[i];
		}

		return result;
	}
}

/// <summary>
/// Holds ten formations, numbered 0 to 9 in the field names, as flat fields; update copies them
/// into DataManager.user.player.forms.
/// </summary>
public class PartyDeck
{
	public int nowFormIdx;
	public long[] mainForm0;
	public long[] subForm0;
	public long[] supportersMain0;
	public long[] supportersSub0;
	public long[] mainForm1;
	public long[] subForm1;
	public long[] supportersMain1;
	public long[] supportersSub1;
	public long[] mainForm2;
	public long[] subForm2;
	public long[] supportersMain2;
	public long[] supportersSub2;
	public long[] mainForm3;
	public long[] subForm3;
	public long[] supportersMain3;
	public long[] supportersSub3;
	public long[] mainForm4;
	public long[] subForm4;
	public long[] supportersMain4;
	public long[] supportersSub4;
	public long[] mainForm5;
	public long[] subForm5;
	public long[] supportersMain5;
	public long[] supportersSub5;
	public long[] mainForm6;
	public long[] subForm6;
	public long[] supportersMain6;
	public long[] supportersSub6;
	public long[] mainForm7;
	public long[] subForm7;
	public long[] supportersMain7;
	public long[] supportersSub7;
	public long[] mainForm8;
	public long[] subForm8;
	public long[] supportersMain8;
	public long[] supportersSub8;
	public long[] mainForm9;
	public long[] subForm9;
	public long[] supportersMain9;
	public long[] supportersSub9;

	public void update(bool isReplace)
	{

		// Requires DataManager.user.player.forms to hold at least ten entries. isReplace decides
		// whether a missing or empty formation erases the stored one.
		this.overwriteDeck(0, mainForm0, subForm0, supportersMain0, supportersSub0, isReplace);
		this.overwriteDeck(1, mainForm1, subForm1, supportersMain1, supportersSub1, isReplace);
		this.overwriteDeck(2, mainForm2, subForm2, supportersMain2, supportersSub2, isReplace);
		this.overwriteDeck(3, mainForm3, subForm3, supportersMain3, supportersSub3, isReplace);
		this.overwriteDeck(4, mainForm4, subForm4, supportersMain4, supportersSub4, isReplace);
		this.overwriteDeck(5, mainForm5, subForm5, supportersMain5, supportersSub5, isReplace);
		this.overwriteDeck(6, mainForm6, subForm6, supportersMain6, supportersSub6, isReplace);
		this.overwriteDeck(7, mainForm7, subForm7, supportersMain7, supportersSub7, isReplace);
		this.overwriteDeck(8, mainForm8, subForm8, supportersMain8, supportersSub8, isReplace);
		this.overwriteDeck(9, mainForm9, subForm9, supportersMain9, supportersSub9, isReplace);
		// Applied after all forms are written, so the selected index refers to the new contents.
		DataManager.user.player.nowFormIdx = this.nowFormIdx;
	}

	public void remove(int idx)
	{
		// Uses fresh arrays, so no other form or caller shares them afterwards.
		DataManager.user.player.forms[idx].mainForm = new long[] { -1, -1, -1, -1 };
		DataManager.user.player.forms[idx].subForm = new long[] { -1, -1 };
		DataManager.user.player.forms[idx].supMainForm = new long[] { -1, -1, -1, -1 };
		DataManager.user.player.forms[idx].supSubForm = new long[] { -1, -1 };
	}

	void overwriteDeck(int idx,long[] main, long[] sub, long[] supMain, long[] supSub, bool isReplace)
	{
		// Without replace, a null main leaves the stored form as it was.
		if (main == null && !isReplace)
		{
			return;
		}

		// The stored form is reset to empty slots before anything is copied, so a partly valid
		// input never leaves old entries behind.
		DataManager.user.player.forms[idx].mainForm = new long[] { -1, -1, -1, -1 };
		DataManager.user.player.forms[idx].subForm = new long[] { -1, -1 };
		DataManager.user.player.forms[idx].supMainForm = new long[] { -1, -1, -1, -1 };
		DataManager.user.player.forms[idx].supSubForm = new long[] { -1, -1 };

		// main must have exactly four slots, the size of the fresh array; otherwise the form stays
		// empty.
		if (main != null && DataManager.user.player.forms[idx].mainForm.Length == main.Length)
		{
			// Without replace, a main whose first slot is empty returns after the reset, so that
			// form ends up cleared rather than kept.
			if (!isReplace && (main[0] == -1))
			{
				return;
			}

			// Loop lengths come from the player's top-level arrays, which the constructor sizes to
			// match the form arrays.
			for (int i = 0; i < DataManager.user.player.mainForm.Length; i++)
			{
				DataManager.user.player.forms[idx].mainForm[i] = main[i];
			}

			// sub is copied only when its length matches. The supporter arrays below are copied
			// without a length check, so they must hold at least as many slots as the player's
			// supporter arrays.
			if (sub != null && DataManager.user.player.subForm.Length == sub.Length)
			{
				for (int i = 0; i < DataManager.user.player.subForm.Length; i++)
				{
					DataManager.user.player.forms[idx].subForm[i] = sub[i];
				}
			}

			if (supMain != null)
			{
				for (int i = 0; i < DataManager.user.player.supportersMain.Length; i++)
				{
					DataManager.user.player.forms[idx].supMainForm[i] = supMain[i];
				}
			}
			
			if (supSub != null)
			{
				for (int i = 0; i < DataManager.user.player.supportersSub.Length; i++)
				{
					DataManager.user.player.forms[idx].supSubForm[i] = supSub[i];
				}
			}
		}
	}
}

public class PurchaseHistory
{
	public string year_month;
	public int amount;
}

/// <summary>
/// Bundles the player with account and friend data; several methods here set the teacher and
/// student flags on friendList entries.
/// </summary>
public class daUser
{
	public PlayerInfo player;		// ゲーム進捗情報 type=0
	public UserAccount account;	// AppstoreのUserName

	public FriendInfo[] friendList;		// 友人リスト
	public FriendInfo[] offeredList;		// 友人リスト
	public FriendOfferedCount offeredCount;
	public int FriendListExpire;
	public int OfferedListExpire;

	public PurchaseHistory purchaseHistory;

	/// <summary>
	/// ゲーム進捗情報をクリア
	/// </summary>
	/// <returns></returns>
	public void ClearProgress()
	{
		// purchaseHistory is not cleared, and both expiry fields are set to -1.
		player = null;
		account = null;
		friendList = null;		// 友人リスト
		offeredList = null;
		offeredCount = null;
		FriendListExpire = -1;
		OfferedListExpire = -1;
	}

	/// <summary>
	/// Linear scan of friendList by uid; a null list means the user is not a friend.
	/// </summary>
	public bool isFriend(int uid)
	{
		if (friendList == null)
		{
			return false;
		}
		foreach (FriendInfo info in friendList)
		{
			if (info.uid == uid)
			{
				return true;
			}
		}
		return false;
	}

	public void CheckRelationship()
	{
		// Does nothing unless the teacher data is present. Student flags are set here but never
		// cleared.
		if (DataManager.teacher != null && DataManager.teacher.data != null)
		{
			if (DataManager.teacher.data.teacherInfo != null)
			{
				SetFriendTeacher(DataManager.teacher.data.teacherInfo.uid);
			}

			if (DataManager.teacher.data.studentList != null)
			{
				for (int i = 0; i < DataManager.teacher.data.studentList.Length; i++)
				{
					SetFriendStudent(DataManager.teacher.data.studentList[i].uid);
				}
			}

			// 師匠候補の中に、既に友達になってるひとがいたら除外する
			DataManager.teacher.data.RemoveFriendInTeacherCandidate();
		}
	}

	public void SetFriendTeacher(int uid)
	{
		if (friendList == null) return;

		// uid 0 clears the teacher flag on every friend. Any other uid sets the flag on matching
		// friends only and leaves the others unchanged.
		if (uid == 0)
		{	// 解散時
			for(int i = 0 ; i < friendList.Length;i ++)
			{
				if(friendList[i].isTeacher)
				{
					friendList[i].isTeacher = false;
				}
			}
		}
		else
		{// 他弟子入りゲット時
			for (int i = 0; i < friendList.Length; i++)
			{
				if (friendList[i].uid == uid)
				{
					friendList[i].isTeacher = true;
				}
			}
		}
	}
	
	public void SetFriendStudent(int uid)
	{
		if (friendList == null)
		{
			return;
		}
		for (int i = 0; i < friendList.Length; i++)
		{
			if (friendList[i].uid == uid)
			{
				friendList[i].isStudent = true;
			}
		}
	}

	public int friends
	{
		get { return friendList == null ? 0 : friendList.Length; }
	}
	public int offereds
	{
		// Reads 0 when no count object exists, and the setter creates one on the first write.
		get { return offeredCount == null ? 0 : offeredCount.cnt; }
		set
		{
			if (offeredCount == null) offeredCount = new FriendOfferedCount();
			offeredCount.cnt = value;
		}
	}

	public void RemoveOfferedList(int uid)
	{
		List<FriendInfo> ary = new List<FriendInfo>();
		// offeredList must be non-null. The list is rebuilt without any entry for the given uid,
		// and its new length goes into the global user's offeredCount, which must already exist.
		foreach (FriendInfo info in offeredList)
		{
			if (info.uid != uid) ary.Add(info);
		}
		offeredList = ary.ToArray();
		DataManager.user.offeredCount.cnt = offeredList.Length;
	}

	public void ClearOfferedList()
	{
		offeredList = null;
		// Also writes to the global user's offeredCount, which must be non-null.
		DataManager.user.offeredCount.cnt = 0;
	}

	public void CreateNewUser()
	{
		player = new PlayerInfo();
		player.CreateDefault();
		// Empty arrays rather than null, so friends reads 0 and loops over these lists work at
		// once.
		friendList = new FriendInfo[0];
		offeredList = new FriendInfo[0];
	}
}
