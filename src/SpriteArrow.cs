/*
 * Moves an arrow along its local right axis for as long as the parent particle system's duration,
 * then deactivates it. On a trigger hit with an object tagged "Player", it destroys itself, except
 * where the name filter below tells it to pass through.
 */
using UnityEngine;

public class SpriteArrow : MonoBehaviour
{
	public ParticleSystem _parentObj;
	public float _initialVelocity;

	private Transform _myTrans;
	private float _yRot, _counter;
	private float _maxDispTimer;

	void Start()
	{
		_myTrans = transform;
		_counter = 0;
		_yRot = _parentObj.startRotation;
		float rot = _myTrans.rotation.y;
		_myTrans.Rotate( Vector3.up, rot + _yRot );
		this._maxDispTimer = _parentObj.duration;
	}

	void Update()
	{
		if( _counter >= _maxDispTimer )
		{
			gameObject.SetActive( false );
			return;
		}

		Vector3 dir = _myTrans.right;
		// Velocity is set again each frame, so the arrow keeps a constant speed along its current
		// heading.
		GetComponent<Rigidbody>().velocity = dir * _initialVelocity;
		this._counter += Time.deltaTime;
	}

	public void OnTriggerEnter(Collider collisionInfo)
	{
		if( collisionInfo.gameObject.tag == "Player" )
		{
			// ラインと衝突判定を防ぐ
			string targetObject = collisionInfo.gameObject.name;
			// A start rotation near zero passes through objects whose names contain "Chara". Any
			// other rotation passes through names containing "Enemy".
			if( _yRot > -1 && _yRot < 1 )
			{
				if( targetObject.Contains( "Chara" ) )
					return;
			}
			else
			{
				if( targetObject.Contains( "Enemy" ) )
					return;
			}

			Destroy( gameObject );
		}
	}
}
