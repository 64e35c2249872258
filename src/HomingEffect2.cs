/*
 * Flies this object along an arc, by elapsed time, to a fixed point or a followed Transform plus
 * an offset. It calls the callback once when progress reaches 1 and destroys the object at 1.2.
 */
using UnityEngine;

public class HomingEffect2 : MonoBehaviour {
	public delegate void hit_callback_func( object obj );hit_callback_func _func;
	object _object;

    Transform _myTransform = null;

	Vector3 _StartPos;
	Vector3 _EndPos;
	Transform _EndTransform = null;
	/// <summary>
	/// Only the Transform overload sets this and _EndTransform; the point overloads leave both as
	/// they were.
	/// </summary>
	Vector3 _Offset = new Vector3();
	
	//コース経過
	float _passTime = 0.0f;
	float _invMaxTime;

	//高さパラメータ
	float _height = 0.0f;
	
	public void Awake()
	{
        _myTransform = transform;
	}
	
	internal void Initialize( hit_callback_func func , object obj, Vector3 target_pos, float len, float height ) {
		_func = func;
		_object = obj;
		_EndPos = target_pos;

        _StartPos = _myTransform.position;
		_passTime	= 0f;
		float v = ( _EndPos - _StartPos ).magnitude;
		if( Mathf.Abs( v ) <= Mathf.Epsilon )v = 0.1f;
		// len acts as a speed: distance 6 and len 3 give 2 seconds, so _invMaxTime is 0.5. The
		// offset is not part of this distance.
		_invMaxTime	= 1f / ( v / len );
		_height		= height;
	}
	
	internal void InitializeTime( hit_callback_func func , object obj, Vector3 target_pos, float time, float height ) {
		_func = func;
		_object = obj;
		_EndPos = target_pos;

		_StartPos = _myTransform.position;
		_passTime	= 0f;
		_invMaxTime	= 1f / time;
		_height		= height;
	}
	internal void InitializeTime( hit_callback_func func , object obj, Transform target_tr, Vector3 offset,float time, float height )
	{
		_func = func;
		_object = obj;
		_EndPos = target_tr.position;
		_EndTransform = target_tr;
		_Offset = offset;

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
		// With a Transform the end point follows it each frame; otherwise the stored point is
		// used.
		Vector3 endPos = ( _EndTransform != null ) ? _EndTransform.position : _EndPos;
		endPos += _Offset;
		
		//　終わっちゃったら消す
		if( rate >= 1.2f ) {
			// From rate 1.0 to 1.2 the object holds at the end point, and the callback is nulled
			// after it runs, so it fires once.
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
		// The arc reaches its peak, _height, at rate 0.5.
		newPos.y += _height * Mathf.Sin( 3.1415927f * rate );

        _myTransform.position = newPos;
	}
}
