/*
 * Destroys its GameObject after the assigned particle system has run unpaused for _LifeTime
 * seconds; without a particle assigned, nothing happens.
 */
using UnityEngine;

public class BattleEffectParticleLifeCtrl : MonoBehaviour {
	public float _LifeTime = 0f;
	public float _LifeCount = 0f;
	public ParticleSystem _particle = null;

	void Update () {
		float deltaTime = Time.deltaTime;
		if (_particle != null && !_particle.isPaused) {
			_LifeCount += deltaTime;
			if (_LifeCount >= _LifeTime) {
				Object.Destroy(gameObject);
			}
		}
	}

}
