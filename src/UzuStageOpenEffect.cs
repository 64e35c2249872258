/*
 * Plays every child ParticleSystem found at Initialize together with an optional sound effect, and
 * reports whether any of them is still playing. Before Initialize, ShowEffect plays no particles
 * and IsPlaying returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class UzuStageOpenEffect : MonoBehaviour
{
	/////////////////////////////////////

	private List<ParticleSystem> _particleList;
	private string _seName;

	/////////////////////////////////////

	public void Initialize( string seName )
	{
		_seName = seName;

		// Collected once, so particle systems added as children later are not included.
		ParticleSystem[] psList = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		_particleList = new List<ParticleSystem>( psList );
	}

	public void ShowEffect()
	{
		if( _particleList != null )
		{
			foreach( ParticleSystem ps in _particleList )
			{
				ps.Play();
			}
		}

		// A null or empty name means particles only, with no sound.
		if( !string.IsNullOrEmpty( _seName ) )
		{
			SoundManager.GetSePlayer().PlaySE( _seName );
		}
	}

	public bool IsPlaying()
	{
		if( _particleList == null )
		{
			return false;
		}

		foreach( ParticleSystem ps in _particleList )
		{
			if( ps.isPlaying )
			{
				return true;
			}
		}

		return false;
	}
}
