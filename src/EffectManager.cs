/*
 * Spawns a particle prefab from the Effect resource folder at a given position and scale and can
 * mirror it. It schedules the object's destruction and parents it under the battle manager's
 * effect group when one exists.
 */
using UnityEngine;

public class EffectManager : ScriptableObject
{
	/// <summary>
	/// パーティクルセット(デフォルト-1秒で破棄)
	/// </summary>
	/// <param name="prefabName"></param>
	/// <param name="position"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public static Transform SetParticleSystem( string prefabName, Vector3 position, Vector3 scale )
	{
		return SetParticleSystem( prefabName, position, scale, true );
	}

	/// <summary>
	/// パーティクルセット(デフォルト-1秒で破棄)
	/// </summary>
	/// <param name="prefabName"></param>
	/// <param name="position"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public static Transform SetParticleSystem( string prefabName, Vector3 position, Vector3 scale, bool bDirForward )
	{
		// データが無かったらアサートを吐く
		Object prefab = Resources.Load( "Effect/" + prefabName );
		if( prefab == null )
		{
			DebugUtils.Assert( false, "Effect Data not found : Effect/" + prefabName );
		}

		GameObject effectObj = Instantiate( prefab ) as GameObject;
		ParticleSystem pfSystem = effectObj.GetComponentInChildren<ParticleSystem>();
		Transform pfTransform = effectObj.transform;
		pfTransform.position = position;
		pfTransform.localScale = scale;

		// 方向が左を向くなら
		if( bDirForward == false )
		{
			// Facing the other way turns the object 180 degrees around Y and flips the particle
			// texture vertically.
			pfTransform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ) );

			// パーティクルがあるなら
			if( pfSystem != null )
			{
				// パーティクルの反転
				pfSystem.GetComponent<Renderer>().material.SetTextureScale( "_MainTex", new Vector2(1,-1) );  // textureの反転
			}
		}

		// 終了時間＋マージンで破棄
		float judgeTime = ( pfSystem != null ? pfSystem.duration : 0.0f ) + 1.0f;

		// The lifetime is the particle duration plus one second: a 2.5 s system is destroyed after
		// 3.5 s, and an object without particles after 1 s.
		Destroy( effectObj, judgeTime );

		// バトルマネージャーから、そのエフェクタの居場所
		BattleManager pBM = BattleManager.Get();
		if( pBM != null )
		{
			pfTransform.parent = pBM.Group_Effect;
		}

		return pfTransform;
	}
}
