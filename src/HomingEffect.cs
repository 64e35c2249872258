/*
 * Moves this object along an arc from its start position to a target character, whose position is
 * read again every frame. It calls the hit callback once on arrival and destroys the object a
 * little later.
 */
using UnityEngine;

public class HomingEffect : MonoBehaviour {
	public delegate void hit_callback_func( object obj );hit_callback_func _func;
	object _object;

    Transform _myTransform = null;

	//目標地点のキャラ
	CharaBehavior _target;
	
	//初期値
	Vector3 _StartPos;
	
	//コース経過
	float _passTime = 0.0f;
	float _invMaxTime;

	//高さパラメータ
	float _height = 0.0f;
	
	public void Awake()
	{
        _myTransform = transform;
	}
	
	internal void Initialize( hit_callback_func func , object obj, CharaBehavior target, float len, float height ) {
		_func = func;
		_object = obj;
		_target = target;

        _StartPos = _myTransform.position;
		_passTime	= 0f;
		Vector3 endPos = target.cachedTransform.position;
		float v = ( endPos - _StartPos ).magnitude;
		if( Mathf.Abs( v ) <= Mathf.Epsilon )v = 0.1f;
		// len acts as a speed: distance 10 and len 5 give 2 seconds, so _invMaxTime is 0.5. A zero
		// distance becomes 0.1, which avoids dividing by zero.
		_invMaxTime	= 1f / ( v / len );
		_height		= height;
	}

	internal void InitializeTime( hit_callback_func func , object obj, CharaBehavior target, float time, float height ) {
		_func = func;
		_object = obj;
		_target = target;

        _StartPos = _myTransform.position;
		_passTime	= 0f;
		_invMaxTime	= 1f / time;
		_height		= height;
	}
	
	//---------------------------------
	public void Update() {
		
		float deltaTime = Time.deltaTime;
		
		_passTime += deltaTime;
		float rate = _passTime * _invMaxTime;
		Vector3 endPos = _target.cachedTransform.position;
		
		//　終わっちゃったら消す
		if( rate >= 1.2f ) {
			// Between rate 1.0 and 1.2 the object sits on the target, and a frame that jumps
			// straight past 1.2 still fires the callback before destruction.
			if( _func != null ) {
				_func( _object );
				_func = null;
				_object = null;
			}
			Destroy( gameObject );
			return;
		}
		else if( rate >= 1.0f ) {
			rate = 1f;
			if( _func != null ) {
				_func( _object );
				_func = null;
				_object = null;
			}
		}

		//　位置決め
		Vector3 newPos = _StartPos + ( endPos - _StartPos ) * rate;
		// The sine adds the full _height at rate 0.5 and nothing at either end.
		newPos.y += _height * Mathf.Sin( 3.1415927f * rate );

        _myTransform.position = newPos;
	}
}
