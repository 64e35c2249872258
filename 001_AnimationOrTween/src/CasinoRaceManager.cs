using UnityEngine;
using System.Collections.Generic;

//! カジノレース
/*!
レーンごとの走者に賭け(1回の操作で最低賭け金 bet_min ずつ、走者1人に bet_max まで)、
スタートで賭けをサーバーへ送り、受け付けられたら走者を走らせる。全員ゴールしたら終わり。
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

	enum eSeq
	{
		Bet,		//!< 賭け
		Entry,		//!< サーバーの受付待ち
		Race,		//!< レース中
		End,		//!< 終わり
	}

	eSeq _seq = eSeq.Bet;
	CasinoRaceData _raceData;
	List<RaceCharacter> _racers = new List<RaceCharacter>();
	List<RaceTask> _tasks = new List<RaceTask>();
	bool _betOpen;

	public override void Init(QuestDigest quest, int casino, int type, int hit, int[] pay_out, int val_up, int[] val_up_list, int[] table_rate, int[] limited_num)
	{
		_raceData = DataManager.casino._CasinoRaceData.getCasinoRaceData(raceId);
		_racers.Clear();
		for (int i = 0; i < _runners.Length; i++) {
			RaceCharacter racer = new RaceCharacter();
			racer._laneNum = i;
			racer._chara = _runners[i];
			racer.racerName = _runners[i].name;
			_racers.Add(racer);
			if (i < _oddsPanels.Length) {
				_oddsPanels[i].setLane(i + 1);
				_oddsPanels[i].setName(racer.racerName);
				_oddsPanels[i].setOdds(racer._oddsNum);
			}
		}
		_seq = eSeq.Bet;
	}

	public override bool isLoadDone()
	{
		return _raceData != null;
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
		get { return DataManager.user.player.GetItemNum(ItemCode.COIN_04) - totalBet; }
	}

	//! オッズ表示をタップ: その走者の賭け金ダイアログを開く
	public void OnTapOdds(OddsPanel panel)
	{
		int lane = System.Array.IndexOf(_oddsPanels, panel);
		if (_seq != eSeq.Bet || _betOpen || lane < 0) {
			return;
		}
		_betOpen = true;
		_betDialog.dispInitialize(panel, _racers[lane], betMin, betMax);
	}

	//! 走者 lane に bet_min 賭け増す。残りが足りないか上限なら増やさない
	public void OnPlus(OddsPanel panel, int lane)
	{
		RaceCharacter racer = _racers[lane];
		if (dispCoinNum < betMin || racer.betNum + betMin > betMax) {
			return;
		}
		racer.betNum += betMin;
	}

	//! 走者 lane への賭けを bet_min 減らす
	public void OnMinus(OddsPanel panel, int lane)
	{
		RaceCharacter racer = _racers[lane];
		racer.betNum = Mathf.Max(0, racer.betNum - betMin);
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
			_seq = eSeq.Bet;
			return;
		}
		_tasks.Clear();
		for (int i = 0; i < _racers.Count; i++) {
			RaceCharacter racer = _racers[i];
			racer._totalTime = Random.Range(MinRaceTime, MaxRaceTime);
			Vector3 goal = racer._chara.transform.position;
			goal.x = _goal.position.x;
			_tasks.Add(new RaceTask(racer, goal));
		}
		List<RaceCharacter> order = new List<RaceCharacter>(_racers);
		order.Sort((a, b) => a._totalTime.CompareTo(b._totalTime));
		for (int i = 0; i < order.Count; i++) {
			order[i]._rank = i + 1;
		}
		_seq = eSeq.Race;
	}

	void Update()
	{
		if (_seq != eSeq.Race) {
			return;
		}
		bool goal = true;
		for (int i = 0; i < _tasks.Count; i++) {
			_tasks[i].Update();
			goal &= _tasks[i].isGoal;
		}
		if (goal) {
			_seq = eSeq.End;
		}
	}
}
