/*
 * Counts down a shadow's lifetime, darkening its color, then destroys it.
 */
using UnityEngine;

public class BattleShadowCtrl : MonoBehaviour
{
	internal float	_fTime;
	internal float	_fTimeCount;
	
	internal Material	_ShadowMaterial;
	

	void Update ()
	{
		float tm = Time.deltaTime;

		// 生存時間確認
		_fTimeCount -= tm;
		if( _fTimeCount <= 0.0f ) {

			// 時間切れなので消去
			Object.Destroy( gameObject );
			return;
		}

		float rate = _fTimeCount / _fTime;
		// Blue falls from 1.0 to 0.3; at half time it is 0.65.
		_ShadowMaterial.color = new Color(0f, 0f, (0.3f+0.7f*rate));
	}
}
