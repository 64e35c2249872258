using System;

/// <summary>
/// サーバーから送られるゲーム設定値.
/// Field names are the data keys: the reply's "config" object is copied onto these fields.
/// </summary>
[Serializable]
public class daConfig
{
	public int stamina_recover;				// スタミナ１回復の秒数
	public int power_recover;				// パワー１回復の秒数
	public int cut_stamina_recover;			// スタミナ回復アイテム１個あたりの回復秒数
	public int present_recv;				// プレゼントを一度に受け取れる件数
	public int card_limit;					// カード所持枠の拡張上限
	public int friend_last;					// フレンドの最終ログインからの表示期限(秒)
	public int friend_recycle;				// フレンド助っ人の再使用までの秒数
	public int helper_recycle;				// 助っ人の再使用までの秒数
	public int exp_up;						// 経験値アップの有効秒数
	public int mission_grace_period;		// ミッション終了後の猶予(秒)
	public int normalgacha_rate;			// ノーマルガチャ１回に必要なポイント
	public int raid_rescue_max;				// レイドの救援要請上限
	public int raid_anger_rescue_max;		// 怒りレイドの救援要請上限
	public int raid_relief_login_border;	// 救援対象にする最終ログインからの秒数
	public int casino_coin_price;			// カジノコイン１枚の価格
	public int casino_coin_limit;			// カジノコインの所持上限
	public int casino_coin_exchange_limit;	// カジノコインを購入できる所持数の上限
	public int casino_roulette_border;		// ルーレットに必要なポイント
	public bool resume_update;				// 再開時に更新するか
	public bool tutorial_name_skip;			// チュートリアルの名前入力を飛ばすか
	public sellRingRate sell_ring;			// 売却時のリング換算レート
	public purchaseRegulation[] purchase_regulation;	// 年齢ごとの購入制限
}
