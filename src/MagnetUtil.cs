using UnityEngine;
using System.Collections.Generic;

//! 磁力で敵を引き寄せるスキル(LOCKED_MAGNET / LOCKED_MAGNET_LINE)の処理
/*!
Start で効果範囲内の相手を最大 targetNum 体つかみ、MagnetUpdate のたびに引き寄せ、End で放す。
kCircle は中心から半径 radius の円まで、kLine は向いている側の相手を中心のラインへ寄せる。
*/
public class MagnetUtil
{
	public enum eType
	{
		kCircle,	//!< 円の中へ引き寄せる
		kLine,		//!< 1ラインに並べる
	}

	eType _type;
	Transform _center;
	float _bodyRadius;
	eCharaType _charaType;
	float _radius;
	float _range;
	int _targetNum;
	int _jobFlag;
	float _pushPower;
	eCharaType _direction;
	List<CharaBehavior> _targetList = new List<CharaBehavior>();

	public MagnetUtil(eType type, Transform center, float body_radius, eCharaType chara_type, float radius, float range, int target_num, int job_flag, float push_power, eCharaType direction)
	{
		_type = type;
		_center = center;
		_bodyRadius = body_radius;
		_charaType = chara_type;
		_radius = radius;
		_range = range;
		_targetNum = target_num;
		_jobFlag = job_flag;
		_pushPower = push_power;
		_direction = direction;
	}

	//! 引き寄せる相手を決める
	public void Start()
	{
		_targetList.Clear();
		eCharaType enemy = (_charaType == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(enemy, true, false, true, false);
		bhSkillUtil.checkJobFlag(ref list, _jobFlag);
		Vector3 center = _center.position;
		// 向き: ENEMY 側を向いているなら -x が前
		float dir = (_direction == eCharaType.ENEMY) ? -1.0f : 1.0f;
		List<KeyValuePair<float, CharaBehavior>> found = new List<KeyValuePair<float, CharaBehavior>>();
		for (int i = 0; i < list.Count; i++) {
			Vector3 pos = list[i].cachedTransform.position;
			float length;
			if (_type == eType.kCircle) {
				length = (pos - center).magnitude;
			} else {
				length = (pos.x - center.x) * dir;
				if (length < 0.0f) {
					continue;
				}
			}
			if (length <= _range + _bodyRadius) {
				found.Add(new KeyValuePair<float, CharaBehavior>(length, list[i]));
			}
		}
		found.Sort((a, b) => a.Key.CompareTo(b.Key));
		for (int i = 0; i < found.Count && (_targetNum <= 0 || i < _targetNum); i++) {
			_targetList.Add(found[i].Value);
		}
	}

	//! 1フレーム分引き寄せる
	public void MagnetUpdate()
	{
		float step = _pushPower * BattleManager.GetDeltaTime();
		Vector3 center = _center.position;
		for (int i = _targetList.Count - 1; i >= 0; i--) {
			CharaBehavior chara = _targetList[i];
			if (chara == null || !chara.IsAlive()) {
				_targetList.RemoveAt(i);
				continue;
			}
			Transform trans = chara.cachedTransform;
			Vector3 pos = trans.position;
			if (_type == eType.kCircle) {
				Vector3 sub = center - pos;
				sub.y = 0.0f;
				float over = sub.magnitude - (_radius + _bodyRadius);
				if (over > 0.0f) {
					pos += sub.normalized * Mathf.Min(step, over);
				}
			} else {
				pos.z = Mathf.MoveTowards(pos.z, center.z, step);
			}
			trans.position = pos;
		}
	}

	//! 放す
	public void End()
	{
		_targetList.Clear();
	}
}
