/*
 * Each frame the trap shortens its life by the battle's delta time and destroys itself at zero.
 * Otherwise, once per interval, it hits each member the battle manager lists for the target side
 * whose ground cell matches the trap's cell.
 */
using UnityEngine;
using System.Collections.Generic;

//! ダメージ床。置かれたマスに立つ相手に、time 秒の間 DamageInterval 秒ごとに attack のダメージを与える
public class ObjectTrap : MonoBehaviour
{
	const float DamageInterval = 1.0f;

	CharaBehavior _owner;
	eCharaType _targetType;
	int _attack;
	float _lifeTime;
	float _intervalCount;

	public void Initialize(CharaBehavior owner, int attack, float time)
	{
		_owner = owner;
		// Any owner type other than PLAYER makes the trap hit players.
		_targetType = (owner._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		_attack = attack;
		_lifeTime = time;
		_intervalCount = 0.0f;
	}

	void Update()
	{
		float dt = BattleManager.GetDeltaTime();
		_lifeTime -= dt;
		if (_lifeTime <= 0.0f) {
			Destroy(gameObject);
			return;
		}
		_intervalCount -= dt;
		// The interval starts at zero, so the first hit comes on the first frame that passes the
		// life check and then repeats each second.
		if (_intervalCount > 0.0f) {
			return;
		}
		_intervalCount = DamageInterval;
		Vector3 pos = transform.position;
		int x = GroundManager.GetGroundX(pos.x);
		int z = GroundManager.GetGroundZ(pos.z);
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(_targetType, true, true, false, false);
		for (int i = 0; i < list.Count; i++) {
			Vector3 cpos = list[i].cachedTransform.position;
			if (GroundManager.GetGroundX(cpos.x) != x || GroundManager.GetGroundZ(cpos.z) != z) {
				continue;
			}
			// Once the owner is gone or dead, damage still lands through the static attack call.
			if (_owner != null && _owner.IsAlive()) {
				_owner.Attack(eDamageType.Skill, list[i], _attack, 0.0f, 0, null, false, 1);
			} else {
				CharaBehavior.AttackOther(eDamageType.Skill, list[i], _attack, 0.0f, 0);
			}
		}
	}
}
