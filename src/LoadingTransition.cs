/*
 * Runs a full-screen fade around a scene transition and shows the loading, connecting and
 * touch-prompt icons. ShowTransition starts a state machine that Update advances. FadeIn raises
 * the fader alpha over _counterMax seconds and then runs the callback. WaitTransition polls
 * SequenceManager until that transition reports finished, and FadeOut lowers the alpha and turns
 * input back on. While a fade runs, each UICamera off the SystemWindow layer is disabled, and a
 * connecting indicator still active when the fade ends is shown again.
 */
using UnityEngine;
using System;

public class LoadingTransition : MonoBehaviour {
	public UISprite _fader;
	public GameObject _loadingIcon;
	public GameObject _connectingIcon;
	public GameObject _touchPleaseIcon;
	public Collider _touchBlock;
	public GameObject _nullPanel;
	public UISprite _progressText;
	/// <summary>
	/// Length in seconds of FadeIn and also of FadeOut.
	/// </summary>
	float _counterMax = 0.2f;
	public Material[] _sysFont;

	private readonly string _connectingTxt ="com_gui_LoadText00";
	private readonly string _downloadingTxt ="com_gui_LoadText02";

	public enum ProgressTxtType {
		Connecting,
		Downloading,
		Max
	}

	public enum TransitionState {
		FadeIn,
		WaitTransition,
		FadeOut,
		Max
	}
	/// <summary>
	/// Max means idle: Update does nothing until ShowTransition sets FadeIn.
	/// </summary>
	TransitionState _transitionState;

	TransitionType _transitionType;
	Action _transitionAction;

	float _counter;
	bool _isConnecting;
	bool _isConnectBlock;

	bool _enableFingerGestures;
	Vector2 _screenSize;
	GameObject _debugObj;
	
	void Awake() {
		_touchBlock.enabled = false;
		Vector3 pos = _touchBlock.transform.localPosition;
		pos.z = -15f;
		_touchBlock.transform.localPosition = pos;
		_fader.cachedGameObject.SetActive (false);
		_loadingIcon.SetActive (false);
		_connectingIcon.SetActive (false);
		_touchPleaseIcon.SetActive (false);
		_transitionState = TransitionState.Max;
		_isConnecting = false;
		_isConnectBlock = false;
		_enableFingerGestures = true;
	}
	
	void Update() {
		switch( _transitionState ) {
		case TransitionState.FadeIn:
			_counter -= Time.deltaTime;
			// frac climbs from 0 to 1 as _counter runs down. For example, with _counterMax 0.2 and
			// 0.05 s elapsed, _counter is 0.15 and frac is 0.25.
			float frac = 1f - _counter / _counterMax;
			if( frac >= 1f ) {
				_fader.alpha = 1f;
				_transitionState = TransitionState.WaitTransition;
				if( _transitionAction != null ) {
					// Runs once, on the frame the fader is fully opaque, so whatever the callback
					// changes happens behind a covered screen.
					_transitionAction();
				}
			}
			else {
				_fader.alpha = frac;
			}
			break;
		case TransitionState.WaitTransition:
			// Polled every frame; the fade-out starts only after SequenceManager reports the
			// transition of _transitionType as finished.
			if( SequenceManager.IsFinishTransition(  _transitionType ) ) {
				_transitionState = TransitionState.FadeOut;
				_counter = _counterMax;
				_loadingIcon.SetActive( false );
				EnableInput(false);
			}
			break;
		case TransitionState.FadeOut:
			_counter -= Time.deltaTime;
			// frac2 falls from 1 to 0. For example, 0.1 s into the fade-out gives 0.1 / 0.2 = 0.5.
			float frac2 = _counter / _counterMax;
			if( frac2 <= 0f ) {
				_fader.alpha = 0f;
				_fader.cachedGameObject.SetActive (false);
				EnableInput(true);
				_transitionState = TransitionState.Max;
				// Shows the connecting icon again and restores its touch blocker, using the block
				// setting kept in _isConnectBlock.
				if( _isConnecting ) {
					ShowConnecting(true, _isConnectBlock);
				}
			}
			else {
				_fader.alpha = frac2;
			}
			break;
		}
	}

	public void ShowLoading( bool show ) {
		_loadingIcon.SetActive( show );
	}

	public void ShowConnecting( bool show, bool connectBlock ) {
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a call
		// after destruction returns here without touching destroyed objects.
		if (this == null) {
			return;
		}
		
		if( show ) {
			_isConnectBlock = connectBlock;
			_connectingIcon.SetActive( true );
			// The collider blocks touches only when connectBlock is true; the flag is kept so that
			// a fade can reapply it.
			_touchBlock.enabled = _isConnectBlock;
		}
		else {
			_connectingIcon.SetActive( false );
			_touchBlock.enabled = false;
		}
		
		_isConnecting = show;
	}
	
	public void SetProgressText( ProgressTxtType type ) {
		if( type == ProgressTxtType.Downloading ) {
			_progressText.spriteName = _downloadingTxt;
		}
		else {
			_progressText.spriteName = _connectingTxt;
		}
	}

	public void ShowTouchPlease( bool show ) {
		_touchPleaseIcon.SetActive( show );
	}

	/// <summary>
	/// Calling this during a transition restarts it from FadeIn at alpha 0 and replaces the pending
	/// callback and type.
	/// </summary>
	public void ShowTransition( TransitionType type, Action act ) {
		_fader.cachedGameObject.SetActive (true);
		_fader.alpha = 0f;
		_counter = _counterMax;
		_transitionAction = act;
		_transitionState = TransitionState.FadeIn;
		_transitionType = type;
		EnableInput(false);
	}
	
	public TransitionState GetTransitionState() { return _transitionState; }

	/// <summary>
	/// _enableFingerGestures changes only while a FingerGestures instance exists, and
	/// ShouldProcessTouch returns it. Every UICamera off the SystemWindow layer is switched, so
	/// cameras on that layer keep taking input. If that layer is not defined, NameToLayer returns
	/// -1, no camera matches it, and every UICamera is switched.
	/// </summary>
	public void EnableInput( bool enable ) {
		if( FingerGestures.Instance != null ) {
			_enableFingerGestures = enable;
		}

		Camera[] cameras = Camera.allCameras;
		if( cameras != null ) {
			int layer = LayerMask.NameToLayer( "SystemWindow" );
			foreach( Camera cam in cameras ) {
				UICamera uiCam = cam.GetComponent<UICamera>();
				if( uiCam != null ) {
					if( uiCam.gameObject.layer != layer ) {
						uiCam.enabled = enable;
					}
				}
			}
		}
	}

	bool ShouldProcessTouch( int fingerIndex, Vector2 position ) { return _enableFingerGestures; }

	public void HideDebugLabels( bool hide ) {
		_nullPanel.SetActive( !hide );
	}
}
