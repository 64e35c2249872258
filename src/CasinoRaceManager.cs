/*
 * Runs one casino race: it loads the racer table for raceId, takes bets per racer, sends them to
 * the server and replays the server's finishing order as an animation. Server callbacks move _seq
 * from Load through Bet, Entry, Race, Result and Select to End, and _seq gates taps and Update.
 * Bets stay in each RaceCharacter and are only subtracted for display until the server accepts
 * them. While the bet dialog is open, _betOpen blocks Start and the other odds panels until
 * releaseBetButton runs.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

//! カジノレース
/*!
出走表(racetable)の走者に賭け(1回の操作で最低賭け金 bet_min ずつ、走者1人に bet_max まで、手持ちのコインまで)、
スタートで賭けをサーバーへ送り(raceentry)、受け付けられたらレース結果(raceresult)の着順で走者を走らせる。
全員ゴールしたら着順と獲得コインを見せ、タップでレース一覧(raceselect)を取り直して終わり。
*/
public class CasinoRaceManager : CasinoManager
{
	const float MinRaceTime = 10.0f;	//!< 走者のタイムの下限
	const float MaxRaceTime = 14.0f;	//!< 走者のタイムの上限

	//! 遊ぶトーナメント(マップで選ばれる)
	public static int raceId;

	public RaceCharaBehavior[] _runners;	//!< レーン順の走者
	public OddsPanel[] _oddsPanels;			//!< レーン順のオッズ表示
	public BetDialog _betDialog;			//!< 賭け金のダイアログ
	public Transform _goal;					//!< ゴールライン
	public UILabel _resultLabel;			//!< 着順
	public UILabel _getCoinLabel;			//!< 獲得コイン

	enum eSeq
	{
		Load,		//!< 出走表待ち
		Bet,		//!< 賭け
		Entry,		//!< サーバーの受付待ち
		Race,		//!< レース中
		Result,		//!< 着順と獲得コインの表示中
		Select,		//!< レース一覧の取り直し待ち
		End,		//!< 終わり
	}

	eSeq _seq = eSeq.Load;
	CasinoRaceData _raceData;
	CasinoRaceTable _table;
	CasinoRaceResult _raceResult = new CasinoRaceResult();
	CasinoRaceResultUserData _userResult = new CasinoRaceResultUserData();
	List<RaceCharacter> _racers = new List<RaceCharacter>();
	List<RaceTask> _tasks = new List<RaceTask>();
	bool _betOpen;

	public override void Init(QuestDigest quest, int casino, int type, int hit, int[] pay_out, int val_up, int[] val_up_list, int[] table_rate, int[] limited_num)
	{
		_raceData = DataManager.casino._CasinoRaceData.getCasinoRaceData(raceId);
		_racers.Clear();
		_seq = eSeq.Load;
		DataManager.accessor.getCasinoRacerData(OnTable, raceId);
	}

	//! 出走表: 走者ごとのレーン、名前、オッズ、評価
	void OnTable(DP_RESULT result, Dictionary<string, object> json)
	{
		if (result != DP_RESULT.OK) {
			_seq = eSeq.End;
			return;
		}
		_table = new CasinoRaceTable();
		Json.ToObject(_table, json);
		// Racer i is paired with runner i and odds panel i; lanes come from the table, so racers
		// are looked up by lane through racerOfLane, not by index.
		for (int i = 0; i < _table.racers.Length; i++) {
			MonstersParameter param = _table.racers[i];
			RaceCharacter racer = new RaceCharacter();
			racer._laneNum = param.lane_num;
			racer._cid = param.cid;
			racer._chara = _runners[i];
			racer.racerName = param.name;
			racer._oddsNum = param.odds;
			racer._comment = param.comment;
			racer._baseConditin = (MonstersCondition)param.condition;
			_racers.Add(racer);
			_oddsPanels[i].setLane(racer._laneNum);
			_oddsPanels[i].setName(racer.racerName);
			_oddsPanels[i].setOdds(racer._oddsNum);
			_oddsPanels[i].setReview(racer._comment);
		}
		_seq = eSeq.Bet;
	}

	public override bool isLoadDone()
	{
		return _seq != eSeq.Load;
	}

	public override bool isCasinoFinish()
	{
		return _seq == eSeq.End;
	}

	int betMin { get { return _raceData.bet_min; } }
	int betMax { get { return _raceData.bet_max; } }

	int totalBet
	{
		get {
			int total = 0;
			for (int i = 0; i < _racers.Count; i++) {
				total += _racers[i].betNum;
			}
			return total;
		}
	}

	//! 手持ちのカジノコインから賭けた分を引いた残り
	public int dispCoinNum
	{
		// Bets are not spent yet, so they are subtracted here for display: 500 coins with 30 and
		// 20 bet shows 450.
		get { return DataManager.user.player.GetItemNum(ItemCode.COIN_04) - totalBet; }
	}

	//! オッズ表示をタップ: その走者の賭け金ダイアログを開く
	public void OnTapOdds(GameObject obj)
	{
		OddsPanel panel = obj.GetComponent<OddsPanel>();
		// The panel's index in _oddsPanels is also its racer's index in _racers, because OnTable
		// fills both in step.
		int lane = System.Array.IndexOf(_oddsPanels, panel);
		if (_seq != eSeq.Bet || _betOpen || lane < 0) {
			return;
		}
		_betOpen = true;
		_betDialog.dispInitialize(panel, _racers[lane], betMin, betMax);
	}

	//! レーン lane の走者に bet_min 賭け増す。残りが足りないか上限なら増やさない
	public void OnPlus(OddsPanel panel, int lane)
	{
		RaceCharacter racer = racerOfLane(lane);
		// With bet_min 10 and bet_max 100, a racer already at 100 gets no more, and neither does
		// anyone while only 5 coins remain on display.
		if (dispCoinNum < betMin || racer.betNum + betMin > betMax) {
			return;
		}
		racer.betNum += betMin;
	}

	//! レーン lane の走者への賭けを bet_min 減らす
	public void OnMinus(OddsPanel panel, int lane)
	{
		RaceCharacter racer = racerOfLane(lane);
		// The bet never goes below zero: 10 becomes 0, and 0 stays 0.
		racer.betNum = Mathf.Max(0, racer.betNum - betMin);
	}

	RaceCharacter racerOfLane(int lane)
	{
		// Returns null when no racer has that lane.
		return _racers.Find(racer => racer._laneNum == lane);
	}

	//! 賭け金ダイアログが閉じた
	public void releaseBetButton()
	{
		_betOpen = false;
	}

	//! スタート: 賭けた走者と賭け金を送り、受け付けられたら走らせる
	public void OnTapStart()
	{
		if (_seq != eSeq.Bet || _betOpen || totalBet <= 0) {
			return;
		}
		List<int> lanes = new List<int>();
		List<int> bets = new List<int>();
		for (int i = 0; i < _racers.Count; i++) {
			// Only racers with a bet are sent, as two parallel arrays in racer order.
			if (_racers[i].betNum > 0) {
				lanes.Add(_racers[i]._laneNum);
				bets.Add(_racers[i].betNum);
			}
		}
		_seq = eSeq.Entry;
		DataManager.accessor.casinoRaceEntry(OnEntry, lanes.ToArray(), bets.ToArray());
	}

	void OnEntry(DP_RESULT result)
	{
		if (result != DP_RESULT.OK) {
			// A refused entry returns to betting with all bets kept.
			_seq = eSeq.Bet;
			return;
		}
		DataManager.accessor.finishCasinoRace(OnResult, _table.race_id);
	}

	//! レース結果: サーバーの着順(r1から順に走者のレーン)どおりのタイムで走らせる
	void OnResult(DP_RESULT result, Dictionary<string, object> json)
	{
		if (result != DP_RESULT.OK) {
			_seq = eSeq.End;
			return;
		}
		Json.ToObject(_raceResult, json["race_result"]);
		Json.ToObject(_userResult, json["user_data"]);
		// order[i] is the lane that finished in place i+1.
		int[] order = { _raceResult.r1, _raceResult.r2, _raceResult.r3, _raceResult.r4, _raceResult.r5 };
		List<float> times = new List<float>();
		for (int i = 0; i < _racers.Count; i++) {
			times.Add(Random.Range(MinRaceTime, MaxRaceTime));
		}
		// Sorting gives the best place the shortest time: random 13.2, 10.5 and 11.7 become 10.5,
		// 11.7 and 13.2, so r1's racer runs for 10.5 seconds.
		times.Sort();
		_tasks.Clear();
		for (int i = 0; i < _racers.Count; i++) {
			RaceCharacter racer = racerOfLane(order[i]);
			racer._rank = i + 1;
			racer._totalTime = times[i];
			Vector3 goal = racer._chara.transform.position;
			// Only x moves to the goal line, so each runner stays in its own lane.
			goal.x = _goal.position.x;
			_tasks.Add(new RaceTask(racer, goal));
		}
		_seq = eSeq.Race;
	}

	//! 着順と獲得コインを見せる
	void ShowResult()
	{
		List<RaceCharacter> order = new List<RaceCharacter>(_racers);
		// The sort works on a copy, so _racers keeps the table order that lanes and panels match.
		order.Sort((a, b) => a._rank.CompareTo(b._rank));
		string text = string.Empty;
		for (int i = 0; i < order.Count; i++) {
			text += order[i]._rank + "着 " + order[i].racerName + (order[i].betNum > 0 ? "  " + order[i].betNum + "枚" : string.Empty) + "\n";
		}
		_resultLabel.text = text;
		_getCoinLabel.text = _userResult.user_win ? "カジノコイン" + _userResult.get_coin + "枚獲得！" : "はずれ";
		_seq = eSeq.Result;
	}

	//! 結果をタップ: レース一覧を取り直して終わる
	public void OnTapResult()
	{
		if (_seq != eSeq.Result) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_seq = eSeq.Select;
		DataManager.accessor.getCasinoRaceList(OnSelect);
	}

	void OnSelect(DP_RESULT result)
	{
		// Ends whatever the result of the list request.
		_seq = eSeq.End;
	}

	void Update()
	{
		if (_seq != eSeq.Race) {
			return;
		}
		// Every task is stepped each frame, and the race ends only when all of them report isGoal;
		// ShowResult leaves Race, so this runs once.
		bool goal = true;
		for (int i = 0; i < _tasks.Count; i++) {
			_tasks[i].Update();
			goal &= _tasks[i].isGoal;
		}
		if (goal) {
			ShowResult();
		}
	}
}
