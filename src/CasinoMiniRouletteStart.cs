using UnityEngine;

/// <summary>
/// Roulette chance cut-in: clip 02 plays it in, clip 03 plays it out and then destroys the object.
/// </summary>
public class CasinoMiniRouletteStart : MonoBehaviour {
	public	UITexture	_character;
	public Animation 	_anim;
	public ParticleSystem	_effect;
	
	private	bool		_bIn = false;
	private	bool		_bHide = false;
	
	// Use this for initialization
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {
		// Destroys once the out clip has finished; clearing _bHide stops a second destroy.
		if ( _bHide && !_anim.IsPlaying("Roulette_Chance_CutIn_03") ) {
			_bHide = false;		// 何回も呼ばれないように念のため_bHideで制御します
			DestroyObject( this.gameObject );
		}
	}

	public void	dispStart() {
		_bIn = true;
		_anim.Play("Roulette_Chance_CutIn_02");
	}

	public void	hideStart() {
		_bHide = true;
		_anim.Play("Roulette_Chance_CutIn_03");
	}
	
	/// <summary>
	/// True once the in clip has finished; false before dispStart is called.
	/// </summary>
	public bool isInDealer(){
		if(_anim == null) {
			return true;		// Editorのときなど上手く処理が流れないときの対挿E
		}
		if ( _bIn == false ) {
			return false;
		}
		return (!_anim.IsPlaying("Roulette_Chance_CutIn_02"));
	}

	public bool isFinish() {
		if(_anim == null) {
			return true;		// Editorのときなど上手く処理が流れないときの対挿E
		}
		if ( _bHide == false ) {
			return false;
		}
		return (!_anim.IsPlaying("Roulette_Chance_CutIn_03"));
	}

	public void SetTexture( Texture2D tex ) {
		_character.mainTexture = tex;
	}
}
