/*
 * Plays the race title's start and end clips on request and lets a caller poll for their end.
 * isFinish stays false until hideStart has been called, and both checks return true when no
 * Animation is assigned.
 */
using UnityEngine;

public class CasinoMiniRouletteTitle : MonoBehaviour {
	public Animation 	_anim;

	private	bool		_bHide = false;
	
	// Use this for initialization
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void	dispStart() {
		_anim.Play("CasinoRaceTitle_Start");
	}

	public void	hideStart() {
		_bHide = true;
		_anim.Play("CasinoRaceTitle_End");
	}
	
	public bool isInTitle(){
		if(_anim == null) {
			return true;		// Editorのときなど上手く処理が流れないときの対挿E
		}
		return (!_anim.IsPlaying("CasinoRaceTitle_Start"));
	}

	public bool isFinish() {
		if(_anim == null) {
			return true;		// Editorのときなど上手く処理が流れないときの対挿E
		}
		if ( _bHide == false ) {
			return false;
		}
		return (!_anim.IsPlaying("CasinoRaceTitle_End"));
	}
}
