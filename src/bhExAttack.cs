using UnityEngine;
using System.Collections.Generic;

//! 行動パターン(BattleBossPattern)を持つキャラの技選び。パターンは HP の割合(%)が hpend～hpstart の間に
//! ある時だけ選べ、選べるうちで priority の一番高いもの(bRandom なら priority の重みで抽選)を使う
//! 振舞いとしては、行動できる時に今の HP で選べるパターンがあれば、そのパターンの技をスキルとして続けて出す
public class bhExAttack : bhSkill
{
	//! コンストラクタ
	public bhExAttack(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.ExAttack;
	}

	public override bool CheckEntry()
	{
		// A new pattern is asked for only when the character may act, has a foe left and a pattern
		// fits its HP now; running it (and each later skill of it) is the skill behaviour's work.
		eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		if (_battleManager.GetBattleTime() >= _chara._actionTime
			&& _battleManager.GetMemberCount(findType, true, false, true, false) > 0
			&& think_attack(_chara._param, false, true, false, false) != null)
		{
			_chara.RequestSkill(1.0f, false);
		}
		return base.CheckEntry();
	}

	//! 今使うパターン(無ければ null)。bIgnoreHp なら HP の範囲を見ない
	//! bView(見せるだけ)・bExec(これから実行する)・bIgnoreCost は呼び出し側の区別で、選び方は変えない
	internal static BattleBossPattern think_attack(BattleParam param, bool bView, bool bRandom, bool bExec, bool bIgnoreHp, bool bIgnoreCost = false)
	{
		List<BattleBossPattern> patterns = new List<BattleBossPattern>();
		List<BattleParam.BossPatternCtrl> list = param.getListPattern();
		for (int i = 0; list != null && i < list.Count; i++) { patterns.Add(list[i]._pattern); }
		return choosePattern(patterns, getHpRate(param), bIgnoreHp, bRandom);
	}

	//! キャラデータ param のパターン(pattern0～8)から、HP が hpRate(%) の時に使うもの(無ければ null)
	internal static BattleBossPattern getDefaultBossPattern(charaParameter param, int hpRate)
	{
		int[] ids = { param.pattern0, param.pattern1, param.pattern2, param.pattern3, param.pattern4, param.pattern5, param.pattern6, param.pattern7, param.pattern8 };
		List<BattleBossPattern> patterns = new List<BattleBossPattern>();
		for (int i = 0; i < ids.Length; i++)
		{
			if (ids[i] != 0) { patterns.Add(DataManager.bossparameter.getBossPattern(ids[i])); }
		}
		return choosePattern(patterns, hpRate, false, false);
	}

	//! 実行中のパターンを打ち切るか(キャラの HP がパターンの範囲を出た)
	internal static bool checkBossPatternorceEnd(BattleBossPattern pattern, CharaBehavior chara)
	{
		int rate = getHpRate(chara._param);
		return rate < pattern.hpend || pattern.hpstart < rate;
	}

	static int getHpRate(BattleParam param)
	{
		return (param.hpMax > 0) ? param.hp * 100 / param.hpMax : 0;
	}

	static BattleBossPattern choosePattern(List<BattleBossPattern> patterns, int hpRate, bool bIgnoreHp, bool bRandom)
	{
		List<BattleBossPattern> candidates = new List<BattleBossPattern>();
		int prioritySum = 0;
		for (int i = 0; i < patterns.Count; i++)
		{
			BattleBossPattern pattern = patterns[i];
			if (pattern == null || (!bIgnoreHp && (hpRate < pattern.hpend || pattern.hpstart < hpRate))) { continue; }
			candidates.Add(pattern);
			prioritySum += Mathf.Max(0, pattern.priority);
		}
		if (candidates.Count == 0) { return null; }
		if (bRandom && prioritySum > 0)
		{
			int r = Random.Range(0, prioritySum);
			for (int i = 0; i < candidates.Count; i++)
			{
				r -= Mathf.Max(0, candidates[i].priority);
				if (r < 0) { return candidates[i]; }
			}
		}
		BattleBossPattern best = candidates[0];
		for (int i = 1; i < candidates.Count; i++)
		{
			if (candidates[i].priority > best.priority) { best = candidates[i]; }
		}
		return best;
	}
}
