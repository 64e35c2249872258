/*
 * Timers run on BattleManager.GetDeltaTime, so pause stops it; it removes itself when the attacker
 * dies or its hit count runs out.
 */
using UnityEngine;
using System.Collections.Generic;

//! キャラに付いて動くダメージ床(DAMAGE_AREA)。span 秒ごとに範囲(前方は親の位置まで、後方 back、
//! 高さ height)の相手に当たり、そのたびに範囲を areaUp、エフェクトを effectUp だけ広げる。
//! relatedTime 回当たると消える
public class BtEffect_DamageLine : MonoBehaviour
{
	float _back;
	float _height;
	float _areaUp;
	float _effectUp;
	int _damage;
	float _push;
	float _pushHit;
	int _count;
	long _attackFlag;
	float _span;
	/// <summary>
	/// Starts at 0, so the first hit lands on the first Update.
	/// </summary>
	float _timer;
	GameObject _effectPrefab;
	GameObject _effectBackPrefab;
	CharaBehavior _attacker;

	public void Initialize(float back, float height, float areaUp, float effectUp, int damage, float push, float pushHit, int relatedTime, long attackFlag, float span, GameObject effectPrefab, GameObject effectBackPrefab, CharaBehavior attacker)
	{
		_back = back;
		_height = height;
		_areaUp = areaUp;
		_effectUp = effectUp;
		_damage = damage;
		_push = push;
		_pushHit = pushHit;
		_count = relatedTime;
		_attackFlag = attackFlag;
		_span = span;
		_effectPrefab = effectPrefab;
		_effectBackPrefab = effectBackPrefab;
		_attacker = attacker;
	}

	void Update()
	{
		if (_attacker == null || !_attacker.IsAlive()) {
			Destroy(gameObject);
			return;
		}
		_timer -= BattleManager.GetDeltaTime();
		if (_timer > 0.0f) {
			return;
		}
		// Reset to span rather than carried over, so leftover time is dropped.
		_timer = _span;
		Hit();
		_back += _areaUp;
		// Pre-decrement: relatedTime 3 gives three hits; 0 or less still gives one.
		if (--_count <= 0) {
			Destroy(gameObject);
		}
	}

	void Hit()
	{
		Vector3 pos = transform.position;
		Vector3 front = _attacker.cachedTransform.position;
		// Example: pos.x 4, back 1 and the attacker at 8 give a range of 3 to 8.
		float xmin = Mathf.Min(front.x, pos.x - _back);
		float xmax = Mathf.Max(front.x, pos.x + _back);
		if (_effectPrefab != null) {
			GameObject eff = (GameObject)Instantiate(_effectPrefab, pos, Quaternion.identity);
			// The scale uses effectUp once; only the hit area grows between hits.
			eff.transform.localScale = Vector3.one * (1.0f + _effectUp);
		}
		if (_effectBackPrefab != null) {
			Instantiate(_effectBackPrefab, front, Quaternion.identity);
		}
		eCharaType enemy = (_attacker._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		// Characters in steel guard are left out.
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(enemy, true, false, false, false);
		for (int i = 0; i < list.Count; i++) {
			Vector3 cpos = list[i].cachedTransform.position;
			if (cpos.x < xmin || cpos.x > xmax || Mathf.Abs(cpos.z - pos.z) > _height) {
				continue;
			}
			_attacker.Attack(eDamageType.Skill, list[i], _damage, _push + _pushHit, _attackFlag, null, false, list.Count);
		}
	}
}
