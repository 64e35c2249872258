/*
 * Tracks the battle's wave number and boss mode, and spawns summoned enemies into the battle.
 * Every fixed step it also rebuilds a bitmask of the jobs of active, live enemies. Get returns the
 * instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

//! 敵キャラのウェーブ、ボス戦、戦闘中ドラマ、召喚を管理するクラス
public class EnemyManager : MonoBehaviour
{
	static EnemyManager _instance;

	public bool isBattleDrama;		//!< 戦闘中ドラマの再生中(敵味方の処理が止まる)

	int _currentWave;
	bool _bossMode;
	int _FieldJobType;
	int _summonCount;

	//! 場に出ている生きた敵のジョブのビットマスク
	internal int FieldJobType
	{
		get { return _FieldJobType; }
	}

	public static EnemyManager Get()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		// Clears only if this is still the registered instance, so a newer one is not lost.
		if (_instance == this) {
			_instance = null;
		}
	}

	public int GetCurrentWave()
	{
		return _currentWave;
	}

	//! 次のウェーブへ。最後のウェーブはボス戦
	public void NextWave()
	{
		_currentWave++;
		// Boss mode starts once the wave count reaches waveMax.
		_bossMode = _currentWave >= DataManager.battle.waveMax;
	}

	public bool IsBossMode()
	{
		return _bossMode;
	}

	void FixedUpdate()
	{
		BattleManager battleManager = BattleManager.Get();
		if (battleManager == null) {
			return;
		}
		// Rebuilt from zero each step, so the jobs of defeated enemies drop out: live jobs 0 and 2
		// give 1|4 = 5.
		_FieldJobType = 0;
		List<CharaBehavior> list = battleManager.GetAllCharaList(eCharaType.ENEMY);
		for (int i = 0; i < list.Count; i++) {
			CharaBehavior chr = list[i];
			if (chr == null || !chr._isActive || !chr.IsAlive()) {
				continue;
			}
			_FieldJobType |= (1 << (int)chr._param.jobType);
		}
	}

	//! キャラ cid の敵をマス(xi,zi)に召喚する
	public CharaBehavior GenerateSummonEnemy(int cid, int xi, int zi, CharaBehavior attacker)
	{
		BattleManager battleManager = BattleManager.Get();
		BattleParam param = new BattleParam();
		param.CreatePlayer(new CardInfo(cid, CardType.Chara), false, false, false, false, false, null);
		GameObject obj = CharacterFactory.CreateCharacterByParam(eCharaType.ENEMY, param, "Summon #" + _summonCount, xi, zi);
		if (obj == null) {
			return null;
		}
		// Counted only after a successful build, so names run "Summon #0", "Summon #1" and so on.
		_summonCount++;
		obj.transform.parent = battleManager.Group_Chara;
		CharaBehavior chara = obj.GetComponent<CharaBehavior>();
		param.myCharaBehavior = chara;
		battleManager.addCharaBehavior(chara, false);
		return chara;
	}
}
