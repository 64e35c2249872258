/*
 * Declares data shared across the game: a result code set, a difficulty scale and a plain record
 * that describes a story scene to play. DP_RESULT splits one integer space by sign. Zero is
 * success, negative values are client-side or server fatal conditions, and positive values are
 * errors returned by API calls, grouped mostly in blocks of one hundred per feature. Difficulty is
 * an ordered scale whose last member counts the real levels. DramaInfo carries the quest, chapter,
 * next sequence, loaded scenario and party needed to start a scene, and has no behaviour of its
 * own.
 */
using UnityEngine;

/// <summary>
/// Every member has an explicit value, so declaration order carries no meaning and members can be
/// added anywhere without shifting existing codes. The underlying type is int, so a code from the
/// server that has no member here still casts to DP_RESULT. Such a value prints as a bare number,
/// and Enum.IsDefined reports false for it. For example, no member has the value 4, 2614 or 2705,
/// so those would arrive unnamed.
/// </summary>
public enum DP_RESULT
{
	/// <summary>
	/// Zero is the only success value; any nonzero result, of either sign, is an error of some
	/// kind.
	/// </summary>
	OK = 0,					// 正常

	// 一般的なエラー
	ERR_UNKNOWN = -1,		// 不明なエラー
	/// <summary>
	/// General errors occupy -1 through -10, above both fatal base markers (-90 and -100), so a
	/// comparison against either base leaves them on the non-fatal side.
	/// </summary>
	ERR_NOT_FOUND = -2,		// データが見つからない
	ERR_TIMEOUT = -3,		// タイムアウト
	ERR_ARG_MISMATCH = -4,	// 引数ミスマッチ
	ERR_DATA_MISMATCH = -5,	// データ形式ミスマッチ
	ERR_RESULT_MISSING = -6,	// 必要な結果がなかった
	ERR_INVALID_RESPONSE = -7,	// 不正なレスポンス
	ERR_STORAGE_SHORTAGE = -8,	// 容量不足
	ERR_WRONG_FILEHASH = -9,	// ファイルハッシュ不一致
	/// <summary>
	/// ERR_NETWORK_OFFLINE at -10 is the lowest general error. No member lies between -10 and -90,
	/// or between -90 and -100, so FATAL_MSG_BASE currently bounds an empty range.
	/// </summary>
	ERR_NETWORK_OFFLINE = -10,	// ネットワークオフライン

	// 鯖の準致死的なエラー
	FATAL_MSG_BASE = -90,	// 以下のfatalエラーはこの値以下として定義

	// 鯖の致死的なエラー
	FATAL_ERROR_BASE = -100,			// 以下のfatalエラーはこの値以下として定義

	/// <summary>
	/// Fatal members are numbered by subsystem in blocks of one hundred below zero, from -101 down
	/// to -3102, and each block starts at its base plus one. Every one of them is below -100, so a
	/// test such as value &lt;= FATAL_ERROR_BASE selects them all and none of the general errors.
	/// Example: FATAL_GACHA_LOT_FAILED is -201, which passes because -201 &lt;= -100, while
	/// ERR_TIMEOUT at -3 does not.
	/// </summary>
	FATAL_USER_NON_EXIST_USERDATA	= -101,		// ユーザデータが見つからない
	FATAL_USER_NON_EXIST_INCENTIVE	= -102,		// インセンティブが見つからない
	FATAL_USER_NON_EXIST_ID			= -103,		// ユーザIDが見つからない

	/// <summary>
	/// Gacha fatal codes run from -201 to -207, while the positive block from 201 to 209 holds the
	/// API-level gacha errors. Here the same hundred is used with opposite signs, and the sign
	/// tells a server-side fault from an error reported by the API.
	/// </summary>
	FATAL_GACHA_LOT_FAILED			= -201,		// ガチャ処理失敗
	FATAL_INVALID_LIST_MAP			= -202,		// listMapが有効じゃない
	FATAL_INVALID_CARD_ARRAY		= -203,		// cardArrayが有効じゃない
	FATAL_INVALID_TYPE				= -204,		// 指定したタイプが不正
	FATAL_INVALID_GACHA_ID			= -205,		// 有効じゃないガチャIDが要求された
	FATAL_INVALID_RING_GACHA_ID		= -206,		// 有効じゃない指輪ガチャIDが要求された
	FATAL_INVALID_PICKUP_LIST		= -207,		// 肖像召喚のピックアップリストが正常じゃない

	/// <summary>
	/// The card block reports an empty card as -304. Weapon evolution, weapon reinforcement,
	/// character reinforcement and limit break each report it with a code of their own (-1102,
	/// -1202, -1302, -2202), so the failing operation can be told from the code alone.
	/// </summary>
	FATAL_CARD_NOT_EXIST_MST_DATA	= -301,		// カードマスターが無い
	FATAL_CARD_INVALID_MST_DATA		= -302,		// カードマスターが不正
	FATAL_CARD_FAILED_ADD_EXP		= -303,		// カード経験値を増やすのに失敗した
	FATAL_CARD_ADD_EMPTY_CARD		= -304,		// 空のカードが渡されてきた
	FATAL_CARD_NOT_EXIST_SELL_RING_CNT	= -305,	// 指輪変換の数値が見つからなかった
	FATAL_CARD_UNDEFINED_TYPE		= -306,		// 不正なタイプが指定された

	/// <summary>
	/// The battle block uses -401 for a missing battle and -499, the last value of its hundred, as
	/// a catch-all, which leaves -402 to -498 free for new battle codes.
	/// </summary>
	FATAL_BATTLE_NON_EXIST_BATTLE	= -401,		// 戦闘データが存在しない
	FATAL_BATTLE_ETC				= -499,		// その他バトルの意図不明エラー

	FATAL_QUEST_INVALID_MST_DATA	= -501,		// クエストマスターが不正
	FATAL_QUEST_NON_EXIST_USER		= -502,		// クエストユーザーが不正

	/// <summary>
	/// The -6xx and -7xx blocks report failures in MongoDB and memcached, the server's storage and
	/// cache layers, rather than in game rules.
	/// </summary>
	FATAL_MONGO_NON_EXIST_COLLECTION = -601,		// モンゴDBコレクション無いよ

	FATAL_MEMCACHE_TIMEOUT			= -701,		// mecachedタイムアウト
	FATAL_MEMCACHE_ERROR			= -702,		// mecachedエラー

	FATAL_ENEMY_NON_EXIST_ID		= -801,		// 指定された敵IDが見つからない

	FATAL_ITEM_NON_EXIST_ID			= -901,		// 指定されたアイテムIDが見つからない

	/// <summary>
	/// Weapon ids, weapon evolution and weapon reinforcement each get a separate block (-10xx,
	/// -11xx, -12xx), even though all three concern weapons.
	/// </summary>
	FATAL_WEAPON_NON_EXIST_ID		= -1001,	// 指定された武器IDが見つからない

	FATAL_WEAPON_EVOLVE_NON_EXIST_ID	= -1101,	// 指定された武器はもう進化できない
	FATAL_WEAPON_EVOLVE_ADD_EMPTY_CARD	= -1102,	// 武器進化で空のカードが渡されてきた

	FATAL_WEAPON_REINFORCE_NON_EXIST_ID	= -1201,	// 指定された武器は強化できない
	FATAL_WEAPON_REINFORCE_ADD_EMPTY_CARD = -1202,	// 武器強化で空のカードが渡されてきた

	FATAL_CHARACTER_REINFORCE_NON_EXIST_ID	= -1301,	// 指定されたキャラは強化できない
	FATAL_CHARACTER_REINFORCE_ADD_EMPTY_CARD = -1302,	// キャラ強化で空のカードが渡されてきた

	FATAL_SHOP_NON_EXIST_ID			= -1401,	// ショップの指定したIDがなかった

	FATAL_COVER_NON_EXIST_ID		= -1501,	// カバー画像の指定したIDがなかった

	FATAL_RAID_NON_EXIST_ID			= -1601,	// レイドの指定したIDがなかった

	FATAL_EPISODE_NON_EXIST_TYPE	= -1701,	// エピソードの指定したタイプがなかった
	FATAL_EPISODE_NON_EXIST_ID		= -1702,	// エピソードの指定したIDがなかった

	FATAL_PLACE_NON_EXIST_AREA		= -1801,	// 指定したエリアがなかった
	FATAL_PLACE_NON_EXIST_PLACE		= -1802,	// 指定したプレイスがなかった

	/// <summary>
	/// Receipt and purchase-value fatal codes sit in -19xx, while the positive purchase errors sit
	/// in 14xx, so the two signs do not share a hundred for this feature.
	/// </summary>
	FATAL_PURCHASE_NON_EXIST_OS_TYPE	= -1901,	// レシート検証で、OS系が読み込めんかった
	FATAL_PURCHASE_INVALID_ADD_VALUE	= -1902,	// レシート検証で、加算値が不正ー
	FATAL_PURCHASE_INVALID_USE_VALUE	= -1903,	// 消費値が不正

	/// <summary>
	/// Both API codes concern request handling: one for a call that arrives while the same API is
	/// still being processed, and one for a request carrying a counter older than the server
	/// expects.
	/// </summary>
	FATAL_API_PROCESSING			= -2001,	// 同じAPIが呼ばれている
	FATAL_API_OLD_CNT				= -2002,	// CNTが少ない古いリクエストである

	FATAL_ATOM_NON_EXIST_CHECK_FLAG	= -2101,	// チェックフラグが存在しない（リワードコードの二重発行等）

	FATAL_LIMIT_BREAK_NON_EXIST_ID		= -2201,	// 指定した限界突破が見つからない
	FATAL_LIMIT_BREAK_ADD_EMPTY_CARD 	= -2202,	// 限界突破で空のカードが渡されてきた

	FATAL_MISSION_NON_EXIST_ID		= -2301,	// 指定されたミッションが見つからない

	FATAL_HOME_NON_EXIST_ID			= -2401,	// マイホームで指定したものがなかった

	FATAL_SUPPORTER_SKILL_NON_EXIST_ID	= -2501,	// 指定したサポーターが見つからない
	FATAL_SUPPORTER_SKILL_MST_NOT_EXIST	= -2502,	// マスター未存在

	/// <summary>
	/// Subjugation fatal codes are -26xx, but the positive subjugation errors are 19xx and their
	/// shop errors 20xx, while positive 26xx belongs to the arcade block. A code for one sign
	/// therefore cannot be derived from the other by flipping the sign.
	/// </summary>
	FATAL_SUBJUGATION_NON_EXIST_ID	= -2601,	// 召喚クエストで、指定したIDが見つからない
	FATAL_SUBJUGATION_NON_EXIST_BASE	= -2602,	// 召喚クエストで、指定した母体IDが見つからない

	FATAL_TOTALWAR_NON_EXIST_ID		= -2701,	// 総力戦のイベントがなかった
	FATAL_TOTALWAR_INVALID_AP_LIST_SETTING	= -2702,	// 総力戦でAPリストの設定が不正
	/// <summary>
	/// FATAL_TOTALWAR_EVENT_END is marked as ignorable, yet at -2703 it is below FATAL_ERROR_BASE,
	/// so a plain threshold test would class it as fatal. Code that wants to skip it has to compare
	/// for this member explicitly before applying the threshold.
	/// </summary>
	FATAL_TOTALWAR_EVENT_END		= -2703,	// 無視可能：イベント期間終了

	FATAL_CREATE_WEAPON_NON_EXIST_ID		= -2801,	// 錬成で指定したIDが見つからない

	FATAL_EXPLORER_NON_EXIST_ID		= -2901,	// 探索で指定したIDが見つからない
	FATAL_EXPLORER_NON_EXIST_LOCATION_ID	= -2902,	// 探索で指定したロケーションIDが見つからない
	FATAL_EXPLORER_NON_EXIST_HELPEE_DATA	= -2903,	// 探索で指定した助っ人データが見つからない

	FATAL_ALCHEMY_NO_CHOICE_WEAPON_TYPE	= -3001,	// 武具欠片変換で指定した武器種が見つからない
	
	/// <summary>
	/// The -31xx block is the last fatal block. The positive codes with TEACHER in their names sit
	/// at 2501 and up, a separate range.
	/// </summary>
	FATAL_ERROR_TEACHER		= -3101,	// 引数のリストに同じ先生IDを指定これ
	FATAL_ERROR_TEACHER_STATUS_CHANGED	= -3102,	// 誰かが先に訓練中になっちゃったよ(苦笑

	/// --------------------------------------------------------------
	/// API共通系エラー
	/// --------------------------------------------------------------
	/// 不正なセッション
	ERR_API_INVALID_SESSION = 1,
	/// 書式不正
	ERR_API_WRONG_FORMAT = 2,
	/// 304
	ERR_API_NOT_MODIFIED = 3,
	/// メンテナンス
	ERR_API_MAINTENANCE = 5,
	/// 無効な端末
	ERR_API_INVALID_VERSION = 6,
	/// チェックサム失敗
	ERR_API_BAD_CHECKSUM = 7,
	/// APIが非公開
	ERR_API_NOT_USABLE = 8,
	/// API呼び出しが失敗する
	ERR_API_INVALID_TIMESTAMP = 9,
	/// ログイン呼び出しが失敗する
	ERR_API_INVALID_LOGIN_TIMESTAMP = 10,

	/// --------------------------------------------------------------
	/// API専用エラー
	/// --------------------------------------------------------------
	/// 破損マスター
	ERR_MASTER_NEEDUPDATE = 99,
	/// 最大編成数超過
	ERR_USER_OVER_FORM_MAX = 101,
	/// パーティコストオーバー
	ERR_USER_OVER_PARTY_COST = 102,
	/// スタミナ不足
	ERR_USER_NOT_ENOUGH_STAMINA = 103,
	/// パワー不足
	ERR_USER_NOT_ENOUGH_POWER = 104,
	/// ユーザが存在しない
	ERR_USER_NON_EXIST = 105,
	/// ユーザー名が無効
	ERR_USER_INVALID_NAME = 106,
	/// 使用禁止ユーザー
	ERR_USER_BAN = 107,
	/// カード所持数超過
	ERR_USER_OVER_CARD_MAX_LIMIT = 108,
	/// スタミナ回復が必要ない
	ERR_USER_FULL_STAMINA = 109,
	/// パワー回復が必要ない
	ERR_USER_FULL_POWER = 110,
	/// すでにパスワードが登録されているデータにパスワードを登録しようとした場合
	ERR_USER_CANNOT_REGIST_PASSWORD = 111,
	/// パスワードが無効
	ERR_USER_INVALID_PASSWORD = 112,
	/// すでに引き継ぎ済み
	ERR_USER_ALREADY_TAKEOVER = 113,
	/// 引き継ぎ先アカウントが無い＆登録が無い
	ERR_USER_NON_EXIST_ACCOUNT = 114,
	/// 有効期限切れ
	ERR_USER_EXPIRED_PASSWORD = 115,
	/// インセンティブ達成済み
	ERR_USER_FINISH_INCENTIVE = 116,
	/// サポーターレベル不足
	ERR_SUPPORTER_NOT_ENOUGH_LV = 117,
	/// サポーター開放なし
	ERR_SUPPORTER_NOT_OPEN = 118,
	/// 無効な誕生日
	ERR_USER_INVALID_BIRTHDATE = 119,
	/// 誕生日設定済み
	ERR_USER_ALREADY_BIRTHDATE_SET = 120,
	/// ユーザレベル回復数値が多い
	ERR_TOO_MANY_RECOVER_ITEM = 121,

	/// ユーザーにコメントがセットされていない（主に友達を追加する時などにセットされていない場合はコレがでる）
	ERR_USER_INVALID_COMMENT = 122,

	/// クエストステートデータが存在しない
	ERR_QUEST_STATE_DATA_NONE = 123,

	/// カードを渡した時にカードデータが存在しない
	ERR_USER_CARD_DATA_NONE = 124,

	/// チュートリアル未完了
	ERR_TUTORIAL_NOT_FINISH = 125,

	/// うずキー上限
	ERR_UZU_KEY_MAX = 126,

	/// --------------------------------------------------------------
	/// ガチャ系エラー
	/// --------------------------------------------------------------
	/// 不正なガチャタイプ
	ERR_GACHA_INVALID_TYPE = 201,
	/// ガチャポイント不足
	ERR_GACHA_NOT_ENOUGH_GACHA_P = 202,
	/// 不正なガチャID
	ERR_GACHA_INVALID_GACHA_ID = 203,
	/// 終了済みガチャ
	ERR_GACHA_FINISHED = 204,
	/// 場所がない
	ERR_GACHA_NOT_FOUND_PLACE = 205,
	/// 使える場所が見つからない
	ERR_GACHA_NOT_FOUND_ENABLE_PLACE = 206,
	/// リトライが必要なデータ
	ERR_GACHA_RETRY = 207,
	/// じげん召喚チケット消費IDが存在しない
	ERR_GACHA_NOT_FOUND_LIMITED_TICKET_ID = 208,
	/// じげん召喚に必要なチケットが入手されていない
	ERR_GACHA_NOT_FOUND_OPENED = 209,

	/// --------------------------------------------------------------
	/// カード系エラー
	/// --------------------------------------------------------------
	/// 渡したカードがなかった
	ERR_CARD_NOT_HAVE_CARDS = 301,
	/// ゴールドがたりない
	ERR_CARD_NOT_ENOUGH_GOLD = 302,
	/// 渡したカードをロックしていない
	ERR_CARD_NOT_GET_LOCK = 303,
	/// パーティにいるカードでロックしているものがあった
	ERR_CARD_IN_PARTY = 304,
	/// 販売不可能なカード（レアリティの制約等）
	ERR_CARD_DISABLE_SELL = 305,
	/// 複数の進化カードを選択した
	ERR_CARD_ASSIGN_MULTI_EVOLVE_CARD = 306,
	/// 存在しないカードを進化しようとした
	ERR_CARD_ASSIGN_INVALID_EVOLVE_CARD = 307,
	/// 進化ベースがシリアル付きのキャラではない
	ERR_CARD_ASSIGN_BASE_NOT_CHARA = 308,
	/// 進化ベースが使用禁止
	ERR_CARD_ASSIGN_BASE_DISABLE = 309,
	/// 進化材料が使用禁止
	ERR_CARD_ASSIGN_MATERIAL_DISABLE = 310,
	/// 無効な進化タイプ
	ERR_CARD_ASSIGN_INVALID_EVOL_TYPE = 311,
	/// 進化下限を満たさない
	ERR_CARD_ASSIGN_UNDER_RANK_LIMIT = 312,
	/// 武器進化ベースが空っぽ
	ERR_CARD_ASSIGN_BASE_IS_EMPTY = 313,
	/// 武器進化先が進化ベースと同一
	ERR_CARD_ASSIGN_EVOL_DST_IS_SAME = 314,
	/// リーダーカードを寄り切り
	ERR_CARD_ASSIGN_LEADER_CARD = 315,
	/// 編成に居るカードを編成しに来た
	ERR_CARD_DUPLICATE_IN_PARTY = 316,
	/// 一つのパーティーのコストが100を超えとる
	ERR_CARD_COST_OVER = 317,
	/// 進化武器が天上アイテムで進化できなかった
	ERR_CARD_ASSIGN_NOT_USABLE_WEAPON_EVOL = 318,
	/// 多重限界突破で、レアリティが超過不正な値
	ERR_CARD_ASSIGN_RARITY_UNMATCH_LIMIT_BREAK_CARD = 319,
	/// 多重限界突破で、限界突破数が不正にオーバーフローした
	ERR_CARD_ASSIGN_LIMIT_BREAK_OVERFLOW = 320,

	/// 無効なカードidx（サーバのnullで判定するので特にみてない）
	ERR_CARD_INVALID_IDX = 321,

	/// カードのターゲットがいない
	ERR_CARD_TARGET_NONE = 322,

	/// カードが応援中
	ERR_CARD_SUPPORTING = 323,

	/// 応援数上限
	ERR_EXPUP_FINISHED = 324,

	/// 武器強化するけど、ベースカードが武器じゃなかった
	EQUIP_TYPE_UNMATCH = 325,
	/// レア確定ガチャで、チケットを使わなかった
	ERR_ASSIGN_NON_EXIST_RARE_GACHA = 326,
	/// 限界突破に、カードセットしたのに、キャラIDが設定されていなかった
	ERR_ASSIGN_CID_UNMATCH_LIMIT_BREAK_CARD = 327,
	
	ERR_DUPLICATE_IN_KIZUNA = 328,
	ERR_DUPLICATE_IN_KIZUNA_AND_PARTY = 329,

	/// <summary>
	/// Card block values run without gaps from 301 to 330, so the next card error would take 331.
	/// </summary>
	ERR_CARD_EXPIRATION = 330,

	/// --------------------------------------------------------------
	/// フレンド系エラー
	/// --------------------------------------------------------------
	/// 挙動不正
	ERR_FRIEND_NON_EXIST_REQUEST_UID = 401,
	/// 申請数オーバー
	ERR_FRIEND_OVER_REQUEST_CNT = 402,
	/// 自分自身に対する申請
	ERR_FRIEND_OFFER_OWN_ID = 403,
	/// すでにフレンドである人に対する
	ERR_FRIEND_OFFER_TO_FRIEND = 404,
	/// 申請状態でないフレンドに対する操作
	ERR_FRIEND_NOT_OFFERED = 405,
	/// openIDが見つからなかった
	ERR_FRIEND_NOT_FOUND_OPEN_ID = 406,

	/// --------------------------------------------------------------
	/// クエスト系エラー
	/// --------------------------------------------------------------
	/// クエスト未到達
	ERR_QUEST_NOT_ARRIVAL = 501,
	/// 非存在ボーナス
	ERR_QUEST_NON_TREASURE = 502,
	/// カジノコイン枚数不足
	ERR_QUEST_NOT_ENOUGH_CASINO_COIN = 503,
	/// エントリー制限エラー
	ERR_QUEST_NOT_ENTRY_LIMITED = 504,

	/// --------------------------------------------------------------
	/// レイド系エラー
	/// --------------------------------------------------------------
	/// ボスIDが無効
	ERR_RAID_NON_EXIST_BOSS_ID = 601,
	/// ボスが倒しきれていない
	ERR_RAID_NOT_FINISH = 602,
	/// ボス討伐終了済み
	ERR_RAID_FINISHED = 603,
	/// スマッシュのダメージが0だった
	ERR_RAID_SMASH_ZERO_DAMAGE = 604,
	/// 不正な消費値
	ERR_RAID_INVALID_USE_VAL = 605,
	/// 指定したBossが存在しない
	ERR_RAID_NON_EXIST_BOSS = 606,
	/// レイド終了
	ERR_RAID_EVENT_FINISHED = 607,
	/// レイド時間切れ
	ERR_RAID_TIMEOUT = 608,
	/// 謎のレイドボスに対する攻撃
	ERR_RAID_NOT_OWN_BOSS_ID = 609,

	/// --------------------------------------------------------------
	/// アイテム系エラー
	/// --------------------------------------------------------------
	/// アイテムが存在しない
	ERR_ITEM_EMPTY = 701,
	/// アイテムが使用不能
	ERR_ITEM_CANNOT_USE = 702,
	/// アイテムが不足
	ERR_ITEM_LACK = 703,
	/// フィーバー終了
	ERR_ITEM_FEVER_FINISHED = 704,
	/// 手紛入手でアイテムIDが指定されてない
	ERR_ITEM_NOT_CARD_IDX = 705,

	/// --------------------------------------------------------------
	/// プレゼント系エラー
	/// --------------------------------------------------------------
	/// プレゼントが存在しない
	ERR_PRESENT_NON_EXIST = 801,
	/// プレゼントが使用不能
	ERR_PRESENT_INVALID_DATA = 802,

	/// --------------------------------------------------------------
	/// ショップ系エラー
	/// --------------------------------------------------------------
	/// 上限超え
	ERR_SHOP_OVER_LIMIT = 901,
	/// 売っていない物を買おうとした
	ERR_SHOP_NOT_SELL = 902,

	/// --------------------------------------------------------------
	/// スキマスト系エラー
	/// --------------------------------------------------------------
	/// 東雲の熱砂が足りない
	ERR_STONE_NOT_ENOUGH = 1001,
	/// 追加できない量
	ERR_STONE_INVALID_ADD_CNT = 1002,
	/// 使えない量
	ERR_STONE_INVALID_USE_CNT = 1003,

	/// --------------------------------------------------------------
	/// カバー画像系エラー
	/// --------------------------------------------------------------
	/// まだ開いて無い
	ERR_COVER_NOT_OPEN = 1101,
	/// イベント終了
	ERR_COVER_FINISHED = 1102,
	/// もう閉じてる
	ERR_COVER_NOT_CLOSE = 1103,
	/// まだ始めてない
	ERR_COVER_NOT_PLAY = 1104,

	/// --------------------------------------------------------------
	/// チュートリアルエラー
	/// --------------------------------------------------------------
	/// 無効なチュートリアルステップ番号
	ERR_TUTORIAL_INVALID_STEP = 1201,

	/// --------------------------------------------------------------
	/// バトル系エラー
	/// --------------------------------------------------------------
	/// 既に使われているバトルデータ
	ERR_BATTLE_ALREADY_USED_DATA = 1301,
	/// <summary>
	/// The battle block holds only 1301 and 1302; it is the positive counterpart of the -4xx fatal
	/// battle codes.
	/// </summary>
	ERR_BATTLE_ENTRY_FAILURE = 1302,

	/// --------------------------------------------------------------
	/// 課金系エラー
	/// --------------------------------------------------------------
	/// ステータスコードが不正
	ERR_PURCHASE_INVALID_STATUS_CODE = 1401,
	/// produce_idが不正
	ERR_PURCHASE_INVALID_PRODUCT = 1402,
	/// Appleストアへの接続失敗
	ERR_PURCHASE_FAILED_CONNECT_TO_STORE = 1403,
	/// 課金所持数が足りない
	ERR_PURCHASE_LACK = 1404,
	/// receiptの重複
	ERR_PURCHASE_ALREADY_INSERTED = 1405,
	/// レシート検証APIに渡されたJSONが破損していた
	ERR_PURCHASE_INVALID_DATA = 1406,

	/// --------------------------------------------------------------
	/// シリアルコード系エラー
	/// --------------------------------------------------------------
	/// 使用済みシリアルコード
	ERR_ATOM_USED_SERIAL = 1501,
	/// 使用済みコード
	ERR_ATOM_USED_CODE = 1502,
	/// 存在しないシリアルコードが指定された
	ERR_ATOM_NON_EXIST_SERIAL = 1503,
	/// 存在しないコードが指定された
	ERR_ATOM_NON_EXIST_CODE = 1504,
	/// 友人コードを入力したがユーザが見つからなかった
	ERR_ATOM_NOT_FOUND_INVITE_USER = 1505,

	/// --------------------------------------------------------------
	/// エピソード系エラー
	/// --------------------------------------------------------------
	/// トークンが開いていない
	ERR_TOKEN_NOT_OPEN = 1601,
	/// 不正なトークンタイプ
	ERR_TOKEN_INVALID_TYPE = 1602,
	/// 指定したアイテムがない
	ERR_TOKEN_NON_EXIST_ITEM = 1603,

	/// --------------------------------------------------------------
	/// ミッション系エラー
	/// --------------------------------------------------------------
	/// ミッションデータが作れなかった
	ERR_MISSION_CANT_CREATE_DATA = 1701,
	/// ミッションデータが更新できなかった
	ERR_MISSION_CANT_UPDATE_DATA = 1702,
	/// マスターに無いIDのミッションを操作しようとした
	ERR_MISSION_MST_NOT_EXIST = 1703,
	/// すでにクリアしていたミッションで、再度クリアするAPIが呼ばれた
	ERR_MISSION_ALREADY_COMPLETED = 1704,
	/// どのミッションデータにも存在しないバトルデータが渡されてきた
	ERR_MISSION_BATTLE_DATA_NOT_EXIST = 1705,
	/// どのミッションデータにも存在しないクエストデータが渡されてきた
	ERR_MISSION_QUEST_DATA_NOT_EXIST = 1706,
	/// ミッションの期間が終了していた
	ERR_MISSION_ALREADY_ENDED = 1707,
	/// ミッションのデータがなかった
	ERR_MISSION_USER_DATA_NONE = 1708,
	/// 対象の存在しないミッションリストを開こうとした
	ERR_MISSION_MISMATCH_DATA = 1709,
	/// ステータス開放がされていなかった（10と25が同時開放してないとおかしかったりとか）
	ERR_MISSION_INVALID_STATUS = 1710,

	/// --------------------------------------------------------------
	/// 武器進化系エラー
	/// --------------------------------------------------------------
	/// 進化できない状態の武器に対して進化が要求された
	ERR_DISABLE_WEAPON_EVO = 1801,

	/// --------------------------------------------------------------
	/// 召喚クエスト系エラー
	/// --------------------------------------------------------------
	/// イベント未開催
	ERR_SUBJUGATION_EVENT_FINISHED = 1901,
	/// 指定したステータスが存在しない
	ERR_SUBJUGATION_NON_EXIST_STATUS = 1902,
	/// 指定した母体クエストがなかった
	ERR_SUBJUGATION_NON_EXIST_BASE = 1903,
	/// 重複してパーティ上限を超えた
	ERR_SUBJUGATION_DUPLICATE_OVER_PARTY = 1904,
	/// 挑戦できない召喚クエスト
	ERR_SUBJUGATION_NOT_PERMITTED = 1905,
	/// 夜中で不正な次のアクションが指定された
	ERR_SUBJUGATION_MIDNIGHT = 1906,
	/// 境界クエストが進化した
	ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED = 1907,
	/// 不正なデッキID
	ERR_SUBJUGATION_INVALID_DECK_ID = 1908,
	/// 同じ場所にはめようとしていたがパーティの再割り当てが正常に出来てないとか
	ERR_SUBJUGATION_ALREADY_ASSIGNED_PARTY = 1909,
	/// パーティ割当がダメ
	ERR_SUBJUGATION_INVALID_ASSIGNMENT = 1910,
	/// 販売不可能なカード（レアリティの制約等）
	ERR_SUBJUGATION_IDISABLE_SELL = 1911,
	/// 販売不可能なカード（レアリティの制約等）
	ERR_SUBJUGATION_DISABLE_COMPOSE = 1912,
	/// すでに昼の召喚クエストに移行している
	ERR_SUBJUGATION_ALREADY_DAYTIME = 1913,
	/// 日中に夜のクエストをしようとしている、夜中に昼のクエストをしようとしている
	ERR_SUBJUGATION_WAVE_NOT_MATCH = 1914,
	/// カードプールがすでに上限
	ERR_SUBJUGATION_FULL_CP = 1915,
	/// カードプールが足りない
	ERR_SUBJUGATION_NOT_ENOUGH_CP = 1916,
	/// おかしい挑戦回数
	ERR_SUBJUGATION_INVALID_TRY = 1917,
	/// おかしい進行
	ERR_SUBJUGATION_IRREGAL_PROCEED = 1918,
	/// 制限時間経過
	ERR_SUBJUGATION_TURN_END = 1919,
	/// 昼境界で小召喚に失敗していた
	ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED = 1920,
	/// カードプールがあふれてる
	ERR_SUBJUGATION_CP_OVER_FLOW = 1921,
	/// 霜召喚がセットしたまま精算されてない
	ERR_SUBJUGATION_RARE_IS_NOT_SETTLED = 1922,
	/// 同じキャラIDが重複して割り当てられた
	ERR_SUBJUGATION_DUPLICATE_ASSIGNED_CID = 1923,

	/// --------------------------------------------------------------
	/// 召喚クエストショップ系エラー
	/// --------------------------------------------------------------
	/// ショップが開いていない
	ERR_SUBJUGATION_SHOP_NOT_OPEN_SHOP = 2001,
	/// 不正なタイプ
	ERR_SUBJUGATION_SHOP_INVALID_TYPE = 2002,
	/// 指定したアイテムがない
	ERR_SUBJUGATION_SHOP_NON_EXIST_ITEM = 2003,
	/// アイテムが開いていない
	ERR_SUBJUGATION_SHOP_NOT_OPEN_ITEM = 2004,

	/// <summary>
	/// These two teacher codes are declared out of ascending order, 2503 before 2501. The rest of
	/// the family (2507, 2515, 2517) is declared further down, after the alchemy block. Since
	/// values are explicit, this placement changes nothing at run time. When adding a code to this
	/// family, search by value rather than by position.
	/// </summary>
	ERR_TEACHER_APPLY_MAX	= 2503,		// ひとつの先生に対する申請数最大
	ERR_TEACHER_APPLY_REJECT = 2501,	// 教え主に拒否された

	/// --------------------------------------------------------------
	/// 総力戦系エラー
	/// --------------------------------------------------------------
	/// 開催されているイベントが無い
	ERR_TOTALWAR_STATE_CLOSE = 2101,
	/// おしまい期間が過ぎてる
	ERR_TOTALWAR_STATE_EXPIRED = 2102,
	/// 区間が既に存在している（ダブルリクエストで発生するかも）
	ERR_TOTALWAR_REQUEST_EXIST = 2103,
	/// 区間が存在しない（主にデバッグ用？）
	ERR_TOTALWAR_REQUEST_NOT_EXIST = 2104,
	/// STATE異常（正しくないところからqmでリクエストが飛んでいる可能性）
	ERR_TOTALWAR_ILLEGAL_STATE = 2105,
	/// 指定したイベントが無い
	ERR_TOTALWAR_STATE_NOT_EXIST = 2106,
	/// リング上のおしまい期間が過ぎてる
	ERR_TOTALWAR_STATE_EXPIRED_RING = 2107,
	/// 終了引数より前のイベント（終了間際強制遷移により発生する）
	ERR_TOTALWAR_CLOSE_TIME = 2108,

	/// --------------------------------------------------------------
	/// 武具欠片変換系エラー
	/// --------------------------------------------------------------
	ERR_MATERIAL_NOT_SET = 2201,
	/// <summary>
	/// Material conversion codes run from 2201 to 2205 with no gaps.
	/// </summary>
	ERR_CATEGORY_NOT_SAME = 2202,
	ERR_UNUSABLE_CATEGORY = 2203,
	ERR_MATERIAL_NUM_LACK = 2204,
	ERR_MATERIAL_ITEM_LACK = 2205,

	/// --------------------------------------------------------------
	/// 捜索クエスト系エラー
	/// --------------------------------------------------------------
	/// 捜索間隔設定が不正
	ERR_SEARCH_INVALID_SETTING = 2301,
	/// 捜索間隔が短い
	ERR_SHORT_EXPLORER_TIME = 2302,
	/// 未知の助っ人
	ERR_UNKNOWN_CARD = 2303,
	/// 探索中の助っ人を選択
	ERR_USED_EXPLORER = 2304,
	/// 不正なピックアップエリア
	ERR_UNKNOWN_PICKUP_LOCATION = 2305,
	/// 使用済みの助っ人
	ERR_USED_CARD_IDX = 2306,
	/// 探索終了
	ERR_EXPLORER_FINISHD = 2307,
	/// 探索データなし
	ERR_NO_EXPLORER_DATA = 2308,
	/// 境界クエストクリア処理なしのリクエスト
	ERR_BORDER_QUEST_NOT_FINISHED = 2309,
	/// 出発中の助っ人
	ERR_DEPATURED_CARD_USED = 2310,
	/// 違うピックアップ
	ERR_DIFFERENT_PICKUP_STATE = 2311,
	/// 地域が解放されていない
	ERR_SEARCH_MATERIAL_NOT_OPEN = 2312,
	/// イベントエリアが解放されていない
	ERR_EVENT_AREA_NOT_OPEN = 2313,
	/// 探索要請助っ人は派遣できない
	ERR_SEARCH_SAME_CHARACTER_EXPLORER = 2314,

	/// --------------------------------------------------------------
	/// アルケミーイベント系エラー
	/// --------------------------------------------------------------
	ERR_ALCHEMY_EVENT_FINISHED = 2401,
	/// <summary>
	/// Alchemy event codes 2401 to 2404 sit between the search block (23xx) and the teacher codes
	/// (25xx).
	/// </summary>
	ERR_ALCHEMY_EVENT_STARTED = 2402,
	ERR_ALCHEMY_EVENT_CHANGED = 2403,
	ERR_ALCHEMY_BORDER_QUEST_NOT_FINISHED = 2404,


	/// --------------------------------------------------------------
	/// 名代招集系エラー
	/// --------------------------------------------------------------
	ERR_TEACHER_RESET_REJECT = 2507,		// リセットのリジェクト

	/// <summary>
	/// The teacher values shown are 2501, 2503, 2507, 2515 and 2517. Any other 25xx value from the
	/// server has no member and arrives unnamed.
	/// </summary>
	ERR_TEACHER_WRONG_DATE = 2515,		// 日付が違います

	ERR_TEACHER_CONTINUOUSLY_APPLY = 2517,		// 連続で募集できません

	/// --------------------------------------------------------------
	/// アーケードゲーム系エラー
	/// --------------------------------------------------------------
	/// ユーザデータが存在しない
	ERR_NON_EXIST_HAL_USER_DATA = 2601,
	/// 設定したステージが不正
	ERR_INVALID_CASINO_HAL_STAGE = 2602,
	/// 設定したデッキIDが不正
	ERR_INVALID_CASINO_HAL_DECK = 2603,
	/// 挑戦回数制限オーバー
	ERR_TRY_COUNT_OVER = 2604,
	/// マスターが最新版に更新されている
	ERR_MASTER_UPDATED = 2605,
	/// tournament_typeに該当するトーナメントのデータが存在しない
	ERR_NON_EXIST_TOURNAMENT_ID = 2606,
	/// race_typeに該当するレースのデータが存在しない
	ERR_NON_EXIST_RACE_ID = 2607,
	/// 存在しないhal_userのrace_tableが指定された
	ERR_NON_EXIST_HAL_ID = 2608,
	/// tmp_race_table.userのuser_state=96が存在しない
	ERR_NON_EXIST_RACE_USER_STATE = 2609,
	/// 既にtournament_end_dateを超えている
	ERR_TOURNAMENT_ID_IS_END = 2610,
	/// master(tmp_race_table)のデータが存在しない
	ERR_NON_EXIST_TMP_RACE_TABLE = 2611,
	/// 既にrace.starttが行われている
	ERR_RACE_IS_ALREADY_START = 2612,
	/// min_range~max_rangeのデータが存在しない
	ERR_NON_EXIST_USER_STATE_OF_ALREADY_START = 2613,
	/// カジノのポイントが足りない場合
	ERR_NOT_ENOUGH_POINT = 2615,

	/// --------------------------------------------------------------
	/// 交換系エラー
	/// --------------------------------------------------------------
	/// 設定ファイル不備
	ERR_EXCHANGE_INVALID_SETTING = 2701,
	/// 現在の交換対象のカードと違う
	ERR_EXCHANGE_INVALID_CARD = 2702,
	/// カードが指定されていない
	ERR_EXCHANGE_UNKNOWN_CARD = 2703,
	/// 交換に必要なアイテムが足りない
	ERR_EXCHANGE_NOT_ENOUGH_ITEM = 2704,
	/// 交換終了
	ERR_EXCHANGE_FINISHED = 2706,

	/// --------------------------------------------------------------
	/// うずしお系エラー
	/// --------------------------------------------------------------
	/// 挙動不正（通常ありえない）
	ERR_UZU_DIFFERENT_SCHEDULE_ID = 2801,
	/// user_dataなし
	ERR_UZU_NOT_FOUND_USER_DATA = 2802,
	/// うずキーが足りない
	ERR_UZU_SHORT_UZU_KEY_COUNT = 2803,
	/// うずキー回復で無効なアイテムIDが指定された
	ERR_UZU_INVALID_ITEM_ID = 2804,
	/// この得点はありえない
	ERR_UZU_ANOMALOUS_POINT = 2805,
	/// この精神力はありえない
	ERR_UZU_ANOMALOUS_SOUL = 2806,
	/// UzuData未存在
	ERR_UZU_NOT_FOUND_UZU_DATA = 2807,
	/// UzuSchedule未存在　2808
	ERR_UZU_NOT_FOUND_UZU_SCHEDLE = 2808,
	/// mstUzuStage未存在	2809
	ERR_UZU_NOT_FOUND_UZU_STAGE_DATA = 2809,
	/// UzuBossBorder	2810
	ERR_UZU_NOT_FOUND_BOSS_BORDER = 2810,
	/// UzuUser未存在	2811
	ERR_UZU_NOT_FOUND_UZU_USER_DATA = 2811,
	/// うずステージクリアレベルの到達が足りない　2812
	ERR_UZU_SHORT_CLEARED_LV = 2812,
	/// うずキーリセットAPIに、使用アイテムを指定してきた
	ERR_UZU_RESET_UZU_KEY = 2813,
	/// ユーザレベルすら足りない
	ERR_UZU_SHORT_USER_LV = 2814,
}

// 難易度
public enum Difficulty
{
	/// <summary>
	/// Difficulty values start at zero and rise by one, so a level can index an array directly:
	/// Hard (2) is the third slot.
	/// </summary>
	Easy = 0,		// イージー
	Normal = 1,		// ノーマル
	Hard = 2,		// ハード
	VeryHard = 3,	// べリーハード

	/// <summary>
	/// Expert continues the same sequence at 4; the blank line above it does not break the
	/// numbering.
	/// </summary>
	Expert = 4,	//  エキスパート
	/// <summary>
	/// Max is one past Expert, so it equals the count of real levels (five) and can serve as an
	/// array size or an exclusive loop bound. Using it as a level would index one past such an
	/// array.
	/// </summary>
	Max = 5,
}

/// <summary>
/// DramaInfo is a struct, so assignment copies its fields. The int[] field is a reference, so
/// copies still share the same party array. A default instance has false flags, zero ids, and null
/// nextSequence and ptCharaIds, so code reading a partly filled instance has to allow for those.
/// </summary>
public struct DramaInfo
{
	/// <summary>
	/// When isTutorial is true, the same struct carries a tutorial scene rather than a normal quest
	/// scene; the flag is the only field that tells the two apart.
	/// </summary>
	public bool isTutorial;		//チュートリアルであるかどうか
	public int questID;			// クエストID
	public int chapter;			// チャプター

	/// <summary>
	/// isBattleAfter tells the caller whether a battle follows the scene; it is a plain flag with
	/// no link to questID in this type.
	/// </summary>
	public bool isBattleAfter;	//バトルあるかどうか
	public string nextSequence;	//drama.seqに該当
	/// <summary>
	/// dramaData holds scenario data that has already been loaded, so whoever fills this struct
	/// loads it first; nextSequence only names the sequence to move to.
	/// </summary>
	public daDrama dramaData;	//読み込んだシナリオのデータ

	/// <summary>
	/// conquestID is read only for category-crossing quests, as its comment says. For other quests
	/// it keeps whatever the filler set, which is zero by default.
	/// </summary>
	public int conquestID;		//カテゴリ越境クエストIDの場合に参照

	/// <summary>
	/// ptCharaIds lists the party's character ids; its length is not fixed by the type, and it may
	/// be null in a default instance.
	/// </summary>
	public int[] ptCharaIds;	//パーティーキャラIDs
}
