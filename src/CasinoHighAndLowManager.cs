/*
 * Runs one High and Low game on the deck the server entered. Each stage shows an open card and a
 * face-down card, sends the High or Low call to the server, and turns over the card the server
 * returns. _seq gates every tap so only the step it names can act, and each server callback moves
 * it on; a failed call jumps straight to Finish. Deal, Call, OnStart and OnTapNext repeat once per
 * stage, and EndGame and OnEnd close the game by comparing the coin count before and after the end
 * request.
 */
using UnityEngine;

//! ハイ＆ロー
/*!
町でエントリー(entry_hal)した山札で遊ぶ。表のカードに対して伏せたカードが上(High)か下(Low)かを選び(start_hal)、
当たればそのステージの配当(rate[ステージ])を得る。続けるなら次のステージのカードを配り直し(entry_hal)、
やめるか外れるか最後のステージを当てたら終わり(end_hal)、サーバーの返したカジノコインを受け取る。
*/
public class CasinoHighAndLowManager : CasinoManager
{
	public CasinoCard _openCard;				//!< 表のカード
	public CasinoCard _closeCard;				//!< 伏せたカード
	public HighAndLowRewardItem[] _rewardItems;	//!< ステージ順の配当
	public UILabel _coinLabel;					//!< 所持カジノコイン
	public UILabel _stageLabel;					//!< ステージ
	public UILabel _resultLabel;				//!< 当たり外れと獲得コイン
	public GameObject _btnHighLow;				//!< High / Low
	public GameObject _btnNextEnd;				//!< 続ける / やめる
	public GameObject _btnBack;					//!< 終わって戻る
	public PanelCoinGet _coinGet;				//!< 全ステージ成功の獲得コイン

	enum eSeq
	{
		Load,		//!< 配る前
		Select,		//!< High / Low の選択待ち
		Start,		//!< サーバーの判定待ち
		Result,		//!< 当たり: 続けるかやめるかの選択待ち
		Deal,		//!< 次のステージの配り直し待ち
		End,		//!< 終了の通信待ち
		Back,		//!< 結果を見せて戻る待ち
		Finish,		//!< 終わり
	}

	eSeq _seq = eSeq.Load;
	CasinoHighAndLowData _deck;
	/// <summary>
	/// Current stage, zero-based; Deal takes it from each entry, and EndGame reports it to the
	/// server.
	/// </summary>
	int _stage;
	/// <summary>
	/// Coin count taken just before the end request, so OnEnd can show the gain as a difference.
	/// </summary>
	int _coinBefore;

	daCasinoHighAndLow halData
	{
		get { return DataManager.casino._CasinoHighAndLowData; }
	}

	int coinNum
	{
		get { return DataManager.user.player.GetItemNum(ItemCode.COIN_04); }
	}

	public override void Init(QuestDigest quest, int casino, int type, int hit, int[] pay_out, int val_up, int[] val_up_list, int[] table_rate, int[] limited_num)
	{
		_deck = halData.GetCurrentData();
		_coinLabel.text = coinNum + "枚";
		_btnBack.SetActive(false);
		Deal(halData.entry);
	}

	public override bool isLoadDone()
	{
		return _seq != eSeq.Load;
	}

	public override bool isCasinoFinish()
	{
		return _seq == eSeq.Finish;
	}

	//! エントリーのカードを配る: 表は持ち札、伏せたカードは次のカードのレア度の裏面
	void Deal(CasinoHighAndLowEntry entry)
	{
		_stage = entry.stage;
		for (int i = 0; i < _rewardItems.Length; i++) {
			// Reward rows beyond the deck's rate count are hidden: with 5 rows and 3 rates, rows 3
			// and 4 are turned off.
			bool use = i < _deck.rate.Length;
			_rewardItems[i].gameObject.SetActive(use);
			if (use) {
				_rewardItems[i].Initialize(_deck.rate[i], i == entry.bonus_stage);
			}
		}
		_openCard.InitCard(gameObject, entry.own_card.cid, null, CasinoCard.CasinoCardType.HighAndLow_Open);
		_openCard.OpenAnimation();
		_closeCard.EnableCard(true);
		_closeCard.SetInitCardBack(entry.next_rarity, CasinoCard.CasinoCardType.HighAndLow_Close);
		// The stage is shown one-based, so stage 0 of a 5-rate deck reads "STAGE 1/5".
		_stageLabel.text = "STAGE " + (_stage + 1) + "/" + _deck.rate.Length;
		_resultLabel.text = string.Empty;
		_btnHighLow.SetActive(true);
		_btnNextEnd.SetActive(false);
		_seq = eSeq.Select;
	}

	void OnTapHigh()
	{
		Call(1);
	}

	void OnTapLow()
	{
		Call(0);
	}

	//! High(1) か Low(0) を送る
	void Call(int high)
	{
		// Only one call is sent per deal: the state leaves Select at once, so a second tap before
		// the reply is ignored.
		if (_seq != eSeq.Select) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_seq = eSeq.Start;
		_btnHighLow.SetActive(false);
		DataManager.accessor.startCasinoHighAndLow(OnStart, _deck.deck_id, _stage, high);
	}

	void OnStart(DP_RESULT result)
	{
		if (result != DP_RESULT.OK) {
			_seq = eSeq.Finish;
			return;
		}
		CasinoHighAndLowResult game = halData.game_result;
		_closeCard.InitCard(gameObject, game.next_card.cid, null, CasinoCard.CasinoCardType.HighAndLow_Close);
		_closeCard.OpenAnimation();
		if (game.result != "win") {
			_resultLabel.text = "LOSE";
			EndGame();
			return;
		}
		_resultLabel.text = "WIN  " + _deck.rate[_stage] + "枚";
		// Winning the last stage ends the game without asking: with 5 rates, a win at stage 4
		// gives next_stage 5, and EndGame runs.
		if (game.next_stage >= _deck.rate.Length) {
			EndGame();
			return;
		}
		_btnNextEnd.SetActive(true);
		_seq = eSeq.Result;
	}

	//! 続ける: 次のステージのカードを配ってもらう
	void OnTapNext()
	{
		if (_seq != eSeq.Result) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_seq = eSeq.Deal;
		_btnNextEnd.SetActive(false);
		DataManager.accessor.entryCasinoHighAndLow(OnDeal, _deck.deck_id, halData.game_result.next_stage);
	}

	void OnDeal(DP_RESULT result)
	{
		if (result != DP_RESULT.OK) {
			_seq = eSeq.Finish;
			return;
		}
		Deal(halData.entry);
	}

	//! やめる: ここまでの配当を受け取る
	void OnTapEnd()
	{
		if (_seq != eSeq.Result) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		EndGame();
	}

	void EndGame()
	{
		_seq = eSeq.End;
		_btnNextEnd.SetActive(false);
		_coinBefore = coinNum;
		DataManager.accessor.endCasinoHighAndLow(OnEnd, _deck.deck_id, _stage);
	}

	//! サーバーの返したコインを見せる。全ステージ成功ならコイン獲得のダイアログ
	void OnEnd(DP_RESULT result)
	{
		// The gain comes from the player's coin count, e.g. 120 before and 170 after shows 50.
		int getCoin = coinNum - _coinBefore;
		_coinLabel.text = coinNum + "枚";
		_seq = eSeq.Back;
		if (getCoin <= 0) {
			_btnBack.SetActive(true);
			return;
		}
		_resultLabel.text = "カジノコイン" + getCoin + "枚獲得！";
		// Only a win at the final stage opens the coin dialog; an earlier stop just shows the back
		// button.
		if (_stage + 1 < _deck.rate.Length) {
			_btnBack.SetActive(true);
			return;
		}
		_coinGet.Initialize(gameObject, getCoin, false, true);
		// Closing the dialog finishes the game directly, so OnTapBack is not used on this path.
		_coinGet.BringIn((bool retry) => { _seq = eSeq.Finish; });
	}

	void OnTapBack()
	{
		if (_seq != eSeq.Back) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_seq = eSeq.Finish;
	}
}
