using UnityEngine;
using System.Collections.Generic;

//! 回復範囲にいる、いちばん弱っている味方を回復する
//! The range and strength come from the healer parameters (the added ones replace the shape and
//! add to the radius and offset with RengeHealer, as the range marker draws them). The heal lands
//! once per motion (baseAttackBehavior), on the ally chosen at the start of the motion.
public class bhHeal : baseAttackBehavior
{
	float _healRate;
	long _healFlag;

	//! コンストラクタ
	public bhHeal(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.Heal;
	}

	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if (_battleManager.GetBattleTime() < _chara._actionTime)
		{
			return false;
		}

		if (_chara.isParachuting())
		{
			return false;
		}

		BattleParam param = _chara._param;
		BattleParam.sHealerParam heal = param.getHealerParam();
		HEAL_RANGE_TYPE range_type = heal._healRangeType;
		float offsetX = heal._healRangeOffsetX;
		float radius = heal._healRadius;
		float width = heal._healRangeWidth;
		float depth = heal._healRangeDepth;
		if (param.isHealerParamAdd())
		{
			BattleParam.sHealerParam add = param.getHealerParamAdd();
			range_type = add._healRangeType;
			offsetX += add._healRangeOffsetX;
			radius += add._healRadius;
			width = add._healRangeWidth;
			depth = add._healRangeDepth;
		}
		radius = radius * param.GetAbilityNormalHealRange() + param.weaponHealArea;

		// The area lies offsetX ahead of the healer: toward -x for players, +x for enemies.
		Vector3 center = _chara.cachedTransform.position;
		center.x -= (_chara._type == eCharaType.PLAYER) ? offsetX : -offsetX;

		// 範囲内で HP の割合がいちばん低い味方。同じなら前にいる方
		CharaBehavior weakTarget = null;
		float lowestLifePercent = 1f;
		float weakLength = 0f;
		List<CharaBehavior> list = _battleManager.GetMemberList(_chara._type, true, false, true, false);
		for (int i = 0; i < list.Count; i++)
		{
			CharaBehavior find = list[i];
			Vector3 diff = find.cachedTransform.position - center;
			diff.y = 0f;
			if (range_type == HEAL_RANGE_TYPE.SQUARE)
			{
				if (Mathf.Abs(diff.x) > width * 0.5f || Mathf.Abs(diff.z) > depth * 0.5f)
				{
					continue;
				}
			}
			else if (diff.magnitude > radius)
			{
				continue;
			}

			float nowLifePercent = find._param.hp * find._param.inv_hpMax;
			if (nowLifePercent >= 1f)
			{
				continue;
			}
			bool isUpdate = (weakTarget == null) || nowLifePercent < lowestLifePercent;
			if (!isUpdate && nowLifePercent == lowestLifePercent)
			{
				float x = find.cachedTransform.position.x;
				float weakX = weakTarget.cachedTransform.position.x;
				isUpdate = (_chara._type == eCharaType.PLAYER) ? x < weakX : x > weakX;
			}
			if (isUpdate)
			{
				weakTarget = find;
				lowestLifePercent = nowLifePercent;
				weakLength = diff.magnitude;
			}
		}

		if (weakTarget == null)
		{
			return false;
		}

		// With _healLengthFlag the rate runs from _healNearRate at the centre to _healFarRate at the edge.
		_healRate = heal._healRate;
		if (heal._healLengthFlag && radius > 0f)
		{
			_healRate *= Mathf.Lerp(heal._healNearRate, heal._healFarRate, weakLength / radius);
		}
		_healFlag = heal._healFlag;

		_chara.SetState(eCharaState.Attack);

		resetActionTime(heal._healSpeed);

		startMotion(weakTarget);

		return true;
	}

	protected override void execAction()
	{
		// 回復量は相手の最大HPの割合に武器回復力を足したもの
		if (_targetChara != null && _targetChara.IsAlive())
		{
			int value = Mathf.FloorToInt(_targetChara._param.hpMax * _healRate) + _chara._param.weaponHeal;
			_targetChara.Heal(value, _healFlag, 0.0f, false, _chara, eDamageType.Normal);
			_sePlayer.PlaySE("SE_MAGIC_CURE_01");
		}
	}
}
