/*
 * Initialize registers the wall with the battle manager. Update either counts down its standing
 * life or, once broken, moves it by its velocity each frame and destroys it when the break time
 * runs out.
 */
using UnityEngine;

//! スキルで置かれる壁(箱)。wall_time 秒立っていて、その間はバトルマネージャの壁の一覧に載る
/*!
setBreak で吹き飛ぶ: mode 0 は横(x)、1 は奥行き(z)へ speed の速さで飛び、time 秒後に消える。
*/
public class ObjectWall : MonoBehaviour
{
	float _lifeTime;
	bool _break;
	Vector3 _breakVelocity;
	float _breakTime;

	public void Initialize(float wall_time)
	{
		_lifeTime = wall_time;
		BattleManager.Get().addWallTransform(transform);
	}

	//! 吹き飛ばす。mode 0:横 1:奥行き
	public void setBreak(int mode, float speed, float time)
	{
		// A second break is ignored, so the velocity stays as first set and the wall is not
		// removed from the manager twice.
		if (_break) {
			return;
		}
		_break = true;
		_breakVelocity = (mode == 0) ? new Vector3(speed, 0.0f, 0.0f) : new Vector3(0.0f, 0.0f, speed);
		_breakTime = time;
		BattleManager.Get().deleteWallTransform(transform);
	}

	void Update()
	{
		float dt = BattleManager.GetDeltaTime();
		if (_break) {
			transform.position += _breakVelocity * dt;
			_breakTime -= dt;
			if (_breakTime <= 0.0f) {
				Destroy(gameObject);
			}
			return;
		}
		_lifeTime -= dt;
		if (_lifeTime <= 0.0f) {
			BattleManager.Get().deleteWallTransform(transform);
			Destroy(gameObject);
		}
	}
}
