/*
 * Per-ability working-state containers nested in BattleParam. Most are built from a skillParameter
 * and copy its numbered params into named fields for later use. Multiplier fields start at 1 (no
 * change) and additive bonuses start at 0. The file also has a visibility-based alive check for
 * support characters, a healer parameter struct, and access to the boss pattern list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

public partial class BattleParam : IComparer<ABILITY_TYPE>
{

	private partial class cAbilityStateCountHealWork
	{
		internal cAbilityStateCountHealWork(skillParameter skill, eCharaType chara_type)
		{
			_ability = skill;
			// A null skill returns early, so param0 is never read and _Charatype keeps its
			// default.
			if (_ability == null)
			{
				return;
			}
			int param0 = (int)_ability.param0;
			// param0 is truncated to int and, with chara_type, picks which character type gets
			// counted.
			_Charatype = cAbilityStateCountWork.TargetCharaCountType(chara_type, param0);
		}
	}

	private class cAbilityChargeAttackWork
	{
		internal skillParameter _ability;
		internal float _timer;
		internal float _attackNormal;
		internal float _attackSkill;

		internal cAbilityChargeAttackWork(skillParameter skill)
		{
			_ability = skill;
			_timer = 0.0f;
			_attackNormal = 0.0f;
			_attackSkill = 0.0f;
		}
	}

	private struct sAbilityChargeAttackPowerUpData
	{
		internal bool _bAttack;
		internal eBehaviorMode _mode;
		internal float _attackNormal;
		internal float _attackSkill;
		internal GameObject _chargeEff;
		internal GameObject _chargeMaxEff;

		/// <summary>
		/// Sets the multipliers to 1 and the mode to Base. The struct's defaults would leave the
		/// multipliers at 0. _bAttack and the effect references are not touched.
		/// </summary>
		internal void init()
		{
			_attackNormal = 1.0f;
			_attackSkill = 1.0f;
			_mode = eBehaviorMode.Base;
		}
	}

	internal class cAbilityManaSpendWork
	{
		internal skillParameter _ability;
		/// <summary>
		/// Both counters live in MemShuffle.ParamS_int wrappers and are only read or written
		/// through the properties below.
		/// </summary>
		MemShuffle.ParamS_int _ManaSpend_ExecMana = new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int _UseManaSpend = new MemShuffle.ParamS_int(0);
		internal int ManaSpend_ExecMana { get { return _ManaSpend_ExecMana.Value; } set { _ManaSpend_ExecMana.Value = value; } }
		internal int UseManaSpend { get { return _UseManaSpend.Value; } set { _UseManaSpend.Value = value; } }


		internal cAbilityManaSpendWork(skillParameter skill)
		{
			_ability = skill;
			ManaSpend_ExecMana = 0;
			UseManaSpend = 0;
		}
	}

	private class cAbilityStrengthWeaponWork
	{
		internal skillParameter _ability;
		internal float _timer;
	}

	internal class cAbilityChainConstCut
	{
		internal skillParameter _ability;
		internal float _timerBCount;
		internal int _cutCost;
		internal int _chainNum;
		internal bool _enable;

		internal cAbilityChainConstCut(skillParameter skill)
		{
			_ability = skill;
			_timerBCount = 0.0f;
			_cutCost = 0;
			_chainNum = 0;
			_enable = false;
		}
	}

	internal class cAbilityChainConstCutWork
	{
		internal int _cutCost;

		public void Init()
		{
			_cutCost = 0;
		}
	}

	private class cAbilityInvisibleWork
	{
		internal skillParameter _ability;
		internal float _time;
		internal float _interval;

		internal bool _isOnlyInvi;

		internal cAbilityInvisibleWork(skillParameter ability, float interval)
		{
			_ability = ability;
			_time = 0.0f;
			_interval = interval;

			// param6 is truncated first, so 1.7 turns this on and 2.0 does not.
			_isOnlyInvi = (int)_ability.param6 == 1;
		}
	}

	private class AbilityInvisibleAliveFuncter : CharaStatus.SupportAliveFuncter
	{
		public AbilityInvisibleAliveFuncter(CharaBehavior supportChara) : base(supportChara) { }
		public override bool IsAlive()
		{
			// The null checks run before IsAlive, so a missing support character or target returns
			// false instead of being dereferenced.
			if (_supportChara == null || _supportChara.Target == null || !_supportChara.Target.IsAlive())
				return false;

			// The target counts as alive here only while it is alive and not visible.
			if (_supportChara.Target._isVisible)
				return false;

			return true;
		}
	}
	private class cAbilityAddSuperSkillWork
	{
		public skillParameter _param;
		public float _time;
		public float _waitTime;
		public float _interval;
		public float _addValue;

		public cAbilityAddSuperSkillWork(skillParameter param)
		{
			_param = param;
			_waitTime = 0f;
			_interval = param.param7;
			// param8 is limited to the range -100 to 100, so 150 becomes 100 and -250 becomes
			// -100.
			_addValue = Mathf.Clamp(param.param8, -100f, 100f);
		}
	}

	private class cAbilityCharaManaGetWork
	{
		internal skillParameter _ability;
		internal bool _isGottenMana;

		internal cAbilityCharaManaGetWork(skillParameter abi)
		{
			_ability = abi;
		}
		internal float GetRate(int chainNum)
		{
			// A null ability gives 0 for any chain count.
			if (_ability == null)
			{
				return 0f;
			}
			// A chain of 0 or 1 gives 0, and chains 2 to 4 map to param1 to param3. A chain of 5,
			// any larger value, or a negative value falls to default and uses param4.
			switch (chainNum)
			{
				case 0:
					return 0f;
				case 1:
					return 0f;
				case 2:
					return _ability.param1;
				case 3:
					return _ability.param2;
				case 4:
					return _ability.param3;
				case 5:
				default:
					return _ability.param4;
			}
		}
	}

	private class cAbilityWaveManaGetWork
	{
		internal skillParameter _ability;
		internal int _waveNum;
		internal int _getCount;
		internal int _bgId;

		internal cAbilityWaveManaGetWork(skillParameter abi)
		{
			_ability = abi;
			// param2 and param3 are truncated to int, so 2.9 becomes 2.
			_getCount = (int)_ability.param2;
			_bgId = (int)_ability.param3;
		}
	}

	private class scAbilityMoveUpWorkCommon
	{
		internal bool _bPowerup;
		internal bool isContinue;
		internal Vector3 prevPos;
		internal float _longTime;
		internal float _attackNormal;
		internal float _attackSkill;
		internal float _move;
		internal float _guard;
		internal float _critical;
		internal long _addFlag;

		internal scAbilityMoveUpWorkCommon()
		{
			// The multipliers start at 1 and critical starts at 0, so an unapplied bonus changes
			// nothing.
			_attackNormal = 1f;
			_attackSkill = 1f;
			_move = 1f;
			_guard = 1f;
			_addFlag = 0;
			_critical = 0f;
		}
	}

	private class cAbilityMoveUpWork
	{
		internal skillParameter _ability;
		internal float _totalMoveLen;
		internal float _timeLimit;
		internal int _maxCount;
		internal float _interval;
		internal float _time;
		internal bool _isDecAllState;
		internal float _attackNormal;
		internal float _attackSkill;
		internal float _move;
		internal float _guard;
		internal float _critical;
		internal long _addFlag;

		internal cAbilityMoveUpWork(skillParameter abi)
		{
			_ability = abi;
			_timeLimit = 5.0f;
			_interval = abi.param0;
			_timeLimit = abi.param6;
			_maxCount = (int)abi.param7;
			_attackNormal = abi.param1;
			_attackSkill = abi.param2;
			_move = abi.param3;
			_guard = abi.param4;
			_critical = abi.param5;
			_addFlag = abi.flag;
			// Only a param8 that truncates to 0 sets this to true; 0.9 gives true and 1.0 gives
			// false.
			_isDecAllState = (int)abi.param8 == 0 ? true : false;
		}
	}

	private class scAbilityStopUpWorkCommon
	{
		internal bool _bPowerup;
		internal Vector3 prevPos;
		internal float _attack;
		internal float _attackSpeed;
		internal float _guard;
		internal float _critical;
		internal float _criticalDmg;
		internal float _longTime;

		internal scAbilityStopUpWorkCommon()
		{
			_bPowerup = false;
			// Stat multipliers start at 1, and the critical and critical-damage bonuses start at
			// 0.
			_attack = 1f;
			_attackSpeed = 1f;
			_guard = 1f;
			_critical = 0f;
			_criticalDmg = 0f;
			_longTime = 0f;
		}
	}

	private class cAbilityStopUpWork
	{
		internal skillParameter _ability;
		internal float _time;
		internal float _interval;
		internal float _attack;
		internal float _attackSpeed;
		internal float _guard;
		internal float _critical;
		internal float _criticalDamage;
		internal int _maxCount;

		internal cAbilityStopUpWork(skillParameter abi)
		{
			_ability = abi;
			// The params are not read in field order: param0 is the max count, param1 the
			// interval, and param2 to param6 the attack, guard, critical, critical damage and
			// attack speed.
			_attack = abi.param2;
			_guard = abi.param3;
			_critical = abi.param4;
			_criticalDamage = abi.param5;
			_attackSpeed = abi.param6;
			_interval = abi.param1;
			_maxCount = (int)abi.param0;
		}
	}

	private class cSkillManaCycleWork
	{
		internal bhSkillUtil _skillUtil;
		internal float _atk;
		internal float _def;
		internal float _mov;
		internal float _cri;
		internal float _cridmg;
		internal float _atkspd;
		internal float _timerB;
		internal float _timerBCount;
		internal int _damage;
		internal int _heal;
		internal int _EnemyCount;
		internal int _EnemyCountMax;
		internal int _ManaNum0;
		internal int _ManaNum1;
		internal int _EnemyJob;
		internal float _timerD;			// 印発動後のスキル待ち時間
		internal bool _SkillFinish;		// スキルを終了しても良いか
		internal float _SkillFinishTimeCount;	// スキル終了許可に要した時間
		internal float _SkillFinishTime;	// スキル終了許可に要する時間

		public cSkillManaCycleWork()
		{
		}
	}

	public struct sHealerParam
	{
		internal float _healRadius;
		internal float _healSpeed;
		internal float _healRate;
		internal long _healFlag;
		internal float _healNearRate;
		internal float _healFarRate;
		internal bool _healLengthFlag;
		internal HEAL_RANGE_TYPE _healRangeType;
		internal float _healRangeWidth;
		internal float _healRangeDepth;
		internal float _healRangeOffsetX;
		internal bool _isShortWaitTime;
	}

	//! 敵パターン
	internal class BossPatternCtrl
	{
		internal BattleBossPattern _pattern;		//!< パターン
	}

	//! 敵パターン用データ
	internal List<BossPatternCtrl> getListPattern()
	{
		// Returns the field's own list, so any change a caller makes shows up in _listPattern.
		return _listPattern;
	}
}
