/*
 * Runs one battle scene as a state machine. The Start coroutine builds the field, party and first
 * wave, then switches to Battle. Update then calls ExecBattle each frame until Finish picks an
 * outcome. A win goes straight to SendResult. A loss or time-up opens the lose panel, whose answer
 * either restarts the fight through ContinueBattle or gives up and sends the result. The server
 * callback OnBattleResult either opens the win panel, which leads to GoToReward, or leaves for the
 * map. In Load, SendResult, Continue and Exit, Update does nothing and waits for a coroutine or
 * callback to change _state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//! バトルシーンのルート
/*!
読み込み時に戦場・アセット・パーティ・最初のウェーブを用意してバトルを始め、
毎フレーム、ウェーブの全滅で次のウェーブ(最後はボス)、最後のウェーブの全滅で勝ち、
パーティの全滅か敵の突破(フィールドの端に着く)か制限時間切れで負けを決める。
戦闘中はマナスロットがバトル時間でたまってマナが入り、倒れた敵からもマナのボーナスが出る。
決着後は結果をサーバへ送り、勝ち負けのパネルを出して、
報酬(獲得カード)の画面かバトルモードの行き先へ進む。
*/
public class SeqBattle : MonoBehaviour
{
	//! ルートの状態
	enum eState
	{
		Load,			//!< 読み込み中
		Battle,			//!< 戦闘中
		SendResult,		//!< 結果の送信待ち
		ResultWin,		//!< 勝利パネル
		ResultLose,		//!< 敗北パネル(コンティニューかあきらめるか)
		Continue,		//!< コンティニューでパーティを出し直す
		Exit,			//!< 次のシーケンスへ
	}

	eState _state = eState.Load;
	BattleResult _result;
	/// <summary>
	/// Battle time from the previous ExecBattle frame, passed to the time counter alongside the
	/// current value.
	/// </summary>
	float _preTime;
	/// <summary>
	/// Counts every enemy spawned in the battle and is never reset per wave, so names such as
	/// "Enemy #7" and _index stay unique across waves.
	/// </summary>
	int _enemyIdx;
	float _manaSlotTime;		//!< マナスロットに次のマナがたまるまでのバトル時間
	bool _overLine;			//!< 敵にフィールドの端まで突破された
	/// <summary>
	/// Remembers which dead enemies have already paid out, so each fallen enemy drops its mana
	/// bonus only once even though it stays in the enemy list.
	/// </summary>
	List<CharaBehavior> _fallenEnemies = new List<CharaBehavior>();	//!< マナのボーナスを出した倒れた敵

	const float ManaSlotTime = 3.0f;	//!< マナスロットに1つたまるバトル時間(味方の集中で縮む)

	BattleManager _battleManager;
	PlayerManager _playerManager;
	EnemyManager _enemyManager;
	GroundManager _groundManager;
	InterfaceManager _interfaceManager;

	PanelResultWin _panelResultWin;
	PanelResultLose _panelResultLose;
	daBattleEarning _earning;

	//! 読み込み: マネージャの準備を1フレーム待ち、戦場・アセット・パーティ・最初のウェーブを用意してフェードを明け、
	//! バトル開始を出してローディング表示が消えたら戦闘を始める
	IEnumerator Start()
	{
		_battleManager = BattleManager.Get();
		_playerManager = PlayerManager.Get();
		_enemyManager = EnemyManager.Get();
		_groundManager = GroundManager.Get();
		_interfaceManager = InterfaceManager.Get();
		yield return null;

		_interfaceManager.ShowTips();
		_groundManager.Setup((BattleManager.eBattleFieldType)DataManager.battle.field_type, DataManager.battle.bg);
		_playerManager.RequestAssetBundle();
		_interfaceManager.GetCharaTexManager().LoadBattleCharaTexture();
		_playerManager.GenerateParty(false);
		// The first wave is spawned before the fade is lifted, so the player never sees an empty
		// field.
		NextWave();
		SequenceManager.FinishTransition();
		while (SequenceManager.GetTransitionState() != LoadingTransition.TransitionState.Max) {
			yield return null;
		}

		_interfaceManager.ShowBattleStart();
		_interfaceManager.HideTips();
		while (!_interfaceManager.IsHideTips()) {
			yield return null;
		}
		_interfaceManager.EnableInput(true, true, true, false);
		_battleManager.SetBattleSequence(BattleManager.eBattleSeq.Battle);
		// _state is set last, so ExecBattle cannot run before the party and first wave exist.
		_state = eState.Battle;
	}

	void Update()
	{
		switch (_state) {
		case eState.Battle:		ExecBattle();		break;
		case eState.ResultWin:		ExecResultWin();	break;
		case eState.ResultLose:		ExecResultLose();	break;
		}
	}

	//! ----- ウェーブ -----

	//! 次のウェーブの敵を出す
	void NextWave()
	{
		_enemyManager.NextWave();
		int wave = _enemyManager.GetCurrentWave();
		DataManager.battle._BattleWave.Value = wave;
		BattleDataManager.EnesetListS[] list = BattleDataManager.GetEnemyList();
		// Wave numbers are used as 1-based indexes into the enemy list. With 3 entries, wave 4
		// returns without spawning anyone.
		if (list == null || wave > list.Length) {
			return;
		}
		BattleDataManager.EnemyInfoS[] enemies = list[wave - 1].enemy;
		for (int i = 0; enemies != null && i < enemies.Length; i++) {
			GenerateEnemy(enemies[i]);
		}
	}

	//! 敵1体を、そのキャラのデータと敵構成のHP・攻撃力・速さでマス(px,pz)に出す
	void GenerateEnemy(BattleDataManager.EnemyInfoS info)
	{
		BattleParam param = new BattleParam();
		param.CreatePlayer(new CardInfo(info.eneid, CardType.Chara), false, false, false, false, false, null);
		param.hpMax = info.hpMax;
		param.hp = info.hp;
		// The inverse of max HP is cached. A max HP of 0 or less stores 0 instead of dividing; for
		// example, 200 gives 0.005.
		param.inv_hpMax = (info.hpMax > 0) ? 1.0f / info.hpMax : 0.0f;
		param.normalAtk = info.attack;
		param.skillAtk = info.attack;
		param.moveSpeed = info.m_spd;
		param.attackSpeed = info.atk_spd;
		GameObject obj = CharacterFactory.CreateCharacterByParam(eCharaType.ENEMY, param, "Enemy #" + _enemyIdx, info.px, info.pz);
		obj.transform.parent = _battleManager.Group_Chara;
		CharaBehavior chara = obj.GetComponent<CharaBehavior>();
		chara._index = _enemyIdx;
		param.myCharaBehavior = chara;
		_enemyIdx++;
		_battleManager.addCharaBehavior(chara, false);
	}

	//! ----- 戦闘 -----

	void ExecBattle()
	{
		float battleTime = _battleManager.GetBattleTime();
		int timeLimit = DataManager.battle.timeLimit;
		// A limit of 0 or less disables both the counter display and the TIMEUP check.
		if (timeLimit > 0) {
			_interfaceManager.SetTimeCounter(timeLimit - battleTime, timeLimit - _preTime);
		}
		_preTime = battleTime;

		// 倒れた敵はその場からマナのボーナスを出し、生きた敵がフィールドの端に着いたら突破される
		_overLine = false;
		List<CharaBehavior> enemies = _battleManager.GetAllCharaList(eCharaType.ENEMY);
		for (int i = 0; i < enemies.Count; i++) {
			if (!enemies[i].IsAlive() && !_fallenEnemies.Contains(enemies[i])) {
				_fallenEnemies.Add(enemies[i]);
				_playerManager.GenerateManaBonus(enemies[i].cachedTransform.position);
			}
			_overLine |= enemies[i].IsAlive() && enemies[i].GroundX() >= GroundManager.groundWidth;
		}

		int partyNum = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false).Count;
		// Only the first matching check fires each frame. A party wipe outranks time-up,
		// breakthrough and wave clear, so the party dying in the same frame as the last enemy is
		// still a loss.
		if (_playerManager.GetDeadNum() >= partyNum) {
			Finish(BattleResult.LOSE);
		}
		else if (timeLimit > 0 && battleTime >= timeLimit) {
			Finish(BattleResult.TIMEUP);
		}
		else if (_overLine) {
			Finish(BattleResult.LOSE);
		}
		else if (_battleManager.GetMemberCount(eCharaType.ENEMY, true, true, false, false) == 0) {
			// A cleared wave ends the battle only in boss mode; otherwise the wave bonus is paid
			// and the next wave spawns.
			if (_enemyManager.IsBossMode()) {
				Finish(BattleResult.WIN);
			} else {
				_playerManager.ExecWaveBonus();
				NextWave();
			}
		}
		else {
			// マナスロット: バトル時間でたまり、たまるごとにマナが1つ入る
			_manaSlotTime += BattleManager.GetDeltaTime();
			// The rate scales the threshold; for example, a rate of 0.5 gives one mana every 1.5
			// seconds. The timer resets to 0, so any overshoot past the threshold is dropped.
			if (_manaSlotTime >= ManaSlotTime * _playerManager.getManaSlotSpeedRate()) {
				_manaSlotTime = 0.0f;
				_interfaceManager.GetManaGagePanel().ProduceRandomMana(1);
			}
		}
	}

	//! ----- 決着 -----

	//! 決着をつける。勝ちなら結果を送り、負けなら敗北パネルでコンティニューかあきらめるかを待つ
	void Finish(BattleResult result)
	{
		_result = result;
		_battleManager.SetBattleSequence(BattleManager.eBattleSeq.Result);
		_interfaceManager.EnableInput(false, false, false, true);
		if (result == BattleResult.WIN) {
			_playerManager.ExecResult();
			SendResult();
			return;
		}
		// The mode tells the panel about raid bosses. Continuing is offered unless time ran out or
		// the battle is an anger raid.
		BattleMode mode = DataManager.battle.getBattleMode();
		GameObject obj = NGUITools.AddChild(_interfaceManager._rootPanel, Resources.Load("2D/Prefab/Battle/Panel_ResultLose") as GameObject);
		_panelResultLose = obj.GetComponent<PanelResultLose>();
		// 時間切れは戻る時間がないのでコンティニューできない
		_panelResultLose.SetResult(_overLine, DataManager.user.player.GetItemNum(ItemCode.REVIVAL_01), DataManager.user.player.soulStone,
			mode == BattleMode.RaidBoss, 0.0f, result != BattleResult.TIMEUP && !_battleManager.isAngerRaid);
		_state = eState.ResultLose;
	}

	//! 結果とバトル時間を送る。レイドでは味方が与えたダメージも送る
	void SendResult()
	{
		// Set first so Update idles while the request is pending. Both a win and a give-up arrive
		// here.
		_state = eState.SendResult;
		float battleTime = _battleManager.GetBattleTime();
		if (DataManager.battle.getBattleMode() == BattleMode.RaidBoss) {
			int damage = 0;
			List<CharaBehavior> party = _battleManager.GetAllCharaList(eCharaType.PLAYER);
			for (int i = 0; i < party.Count; i++) {
				// Each member's damage is truncated before summing, so 10.7 and 5.9 give 15.
				damage += (int)party[i].attackVal;
			}
			DataManager.battle.raidDamage = damage;
		}
		// Battle time is sent both as a one-decimal string and a truncated int, so 83.46 gives
		// "83.5" and 83. The flag is true only when no party member died.
		DataManager.accessor.battleResult(OnBattleResult, _result, battleTime.ToString("F1"), _playerManager.GetDeadNum() == 0, _playerManager.skillFinish, null, (int)battleTime);
	}

	void OnBattleResult(DP_RESULT result, daBattleEarning earning)
	{
		_earning = earning;
		// Any non-win result, or a win with no earning data, goes straight to the map.
		if (_result != BattleResult.WIN || earning == null) {
			SequenceManager.ChangeSequence("Map");
			_state = eState.Exit;
			return;
		}
		GameObject obj = NGUITools.AddChild(_interfaceManager._rootPanel, Resources.Load("2D/Prefab/Battle/Panel_ResultWin") as GameObject);
		_panelResultWin = obj.GetComponent<PanelResultWin>();
		_panelResultWin.SetResult(earning, false, true);
		_state = eState.ResultWin;
	}

	void ExecResultWin()
	{
		if (_panelResultWin.IsDone()) {
			GoToReward();
		}
	}

	void ExecResultLose()
	{
		if (_panelResultLose.IsContinue()) {
			Destroy(_panelResultLose.gameObject);
			_panelResultLose = null;
			_state = eState.Continue;
			// The Continue state keeps Update idle until the coroutine returns the scene to
			// Battle.
			StartCoroutine(ContinueBattle());
		}
		else if (_panelResultLose.IsGiveUp()) {
			Destroy(_panelResultLose.gameObject);
			_panelResultLose = null;
			// Giving up sends whichever result Finish stored, either LOSE or TIMEUP.
			SendResult();
		}
	}

	//! コンティニュー: このフレームの更新が済んでからパーティを出し直し(新しいキャラの Start が次の更新より先になる)、戦闘に戻る
	IEnumerator ContinueBattle()
	{
		yield return null;
		_playerManager.ContinueParty();
		_interfaceManager.EnableInput(true, true, true, false);
		_battleManager.SetBattleSequence(BattleManager.eBattleSeq.Battle);
		_state = eState.Battle;
	}

	//! 勝った後の行き先: 渦は渦の報酬画面、獲得カードがあれば報酬画面、終わりのドラマがあればイベント、それ以外はマップ
	void GoToReward()
	{
		// Exit is set before changing sequence, so no later frame re-enters a result state.
		_state = eState.Exit;
		// Uzu mode is checked first and goes to its own reward screen even when cards were earned.
		if (DataManager.battle.getBattleMode() == BattleMode.Uzu) {
			SeqUzuReward.SeqStartMode = SeqUzuReward.StartMode.Point;
			SequenceManager.ChangeSequence("UzuReward");
		}
		else if (_earning.card != null && _earning.card.Length > 0) {
			// 獲得カードは結果の受け取りで報酬画面のリストに積まれている
			SequenceManager.ChangeSequence("Reward");
		}
		else if (DataManager.battle.hasEndingDrama) {
			SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, true, DataManager.battle.drama, null);
			SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
		}
		else {
			SequenceManager.ChangeSequence("Map");
		}
	}
}
