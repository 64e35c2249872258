/*
 * Flies a mana orb at the nearest opposing character not yet hit, turning toward it every physics
 * step at constant speed. A GUI icon is kept over the orb's screen position. When it times out,
 * the carried mana goes to the mana gauge at its current spot and the icon is removed. _OnDestroy
 * clears the icon reference, so that hand-over happens only once.
 */
using UnityEngine;
using System.Collections.Generic;

//! マナの玉を運ぶ追跡弾(MANA_PRESENT)。一番近い相手へ向きを変えながら飛び、
//! 当たるか deleteTime 秒たつと消えて、運んでいたマナをその場でマナゲージへ渡す
public class BulletMana : Bullet
{
	ManaIcon _manaIcon;
	float _deleteTime;
	float _speed;

	void Awake()
	{
		base.Awake();
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float deleteTime, eDamageType dmgtype, bool bShotSE, int targetNum, ManaIcon manaIcon)
	{
		Initialize(effectObj, parent, mytype, vel, damage, attackflag, 0.0f, dmgtype, bShotSE, targetNum);
		_manaIcon = manaIcon;
		_deleteTime = deleteTime;
		// Only the speed is kept (velocity (3, 4) gives 5); the direction is recomputed toward the
		// target on every step.
		_speed = vel.magnitude;
	}

	void FixedUpdate()
	{
		float deltaTime = BattleManager.GetDeltaTime();
		_deleteTime -= deltaTime;
		if (_deleteTime <= 0.0f) {
			_OnDestroy();
			Destroy(cachedGameObject);
			return;
		}
		CharaBehavior target = nearestTarget();
		if (target != null) {
			Vector3 sub = target.cachedTransform.position - cachedTransform.position;
			// With no target left, the last velocity is kept, so the orb flies straight on.
			_velocity = new Vector2(sub.x, sub.z).normalized * _speed;
		}
		cachedTransform.position += new Vector3(_velocity.x, 0.0f, _velocity.y) * deltaTime;
		if (_manaIcon != null && CameraManager.Get() != null) {
			_manaIcon.cachedTransform.position = CameraManager.Get().GetPositionWorldToGui(cachedTransform.position);
		}
		checkBulletCollision();
	}

	CharaBehavior nearestTarget()
	{
		eCharaType enemy = (_myType == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(enemy, true, false, false, false);
		CharaBehavior nearest = null;
		float min = float.MaxValue;
		for (int i = 0; i < list.Count; i++) {
			if (_hitList.Contains(list[i])) {
				continue;
			}
			// Squared distance ranks the targets in the same order as true distance, without
			// needing a square root.
			float len = (list[i].cachedTransform.position - cachedTransform.position).sqrMagnitude;
			if (len < min) {
				min = len;
				nearest = list[i];
			}
		}
		return nearest;
	}

	//! 運んでいたマナを渡して玉を消す
	internal override void _OnDestroy()
	{
		if (_manaIcon == null) {
			return;
		}
		PanelManaGage panelMana = (InterfaceManager.Get() == null) ? null : InterfaceManager.Get().GetManaGagePanel();
		if (panelMana != null) {
			panelMana.ProduceManaFromField(_manaIcon.GetElementTypeFlag(), cachedTransform.position, true);
		}
		Destroy(_manaIcon.cachedGameObject);
		_manaIcon = null;
	}
}
