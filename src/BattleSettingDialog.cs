/*
 * Lets the player choose the drag marker's player swap mode. Awake checks the box that matches the
 * current mode. Each OnActivate handler writes its mode back when its box becomes checked. PushOK,
 * which the Android back button also triggers, runs the callback and destroys the dialog.
 */
using UnityEngine;

public class BattleSettingDialog : MonoBehaviour {
	public delegate void BattlSettingCallbackFunc();
	public UICheckbox	_CheckBox00;
	public UICheckbox	_CheckBox01;
	public UICheckbox	_CheckBox02;

	public BattlSettingCallbackFunc _func;

    private SePlayer _sePlayer;
	private InterfaceManager	_interfaceManager;
	
	// Use this for initialization
	public void	Awake () {

		InterfaceManager	interfaceManager = InterfaceManager.Get();
		
		if( interfaceManager != null ) {
			_interfaceManager = interfaceManager;
			DragMarker	dm = interfaceManager._dragMarker;
			if( dm != null ) {
				// Exactly one box starts checked for each of the three listed modes; any other
				// mode leaves the startsChecked values as they are.
				switch( dm.PlayerSwapMode ) {
				case DragMarker.ePlayerSwapMode.kUse:
					_CheckBox00.startsChecked = true;
					_CheckBox01.startsChecked = false;
					_CheckBox02.startsChecked = false;
					break;
				case DragMarker.ePlayerSwapMode.kNoUse_EnemyPos:
					_CheckBox00.startsChecked = false;
					_CheckBox01.startsChecked = true;
					_CheckBox02.startsChecked = false;
					break;
				case DragMarker.ePlayerSwapMode.kNoUse:
					_CheckBox00.startsChecked = false;
					_CheckBox01.startsChecked = false;
					_CheckBox02.startsChecked = true;
					break;
				}
			}
		}

        _sePlayer = SoundManager.GetSePlayer();
	}

    public void OnDestroy()
    {
		_interfaceManager = null;
        _sePlayer = null;
    }

	public void	OnActivate0( bool check ) {
		
		// All three handlers do nothing while _func is null.
		if (_func == null)
		{
			return;
		}

		if( _interfaceManager != null ) {
			DragMarker	dm = _interfaceManager._dragMarker;
			if( dm != null ) {
				// Only a box becoming checked writes its mode; the uncheck event of the previously
				// selected box changes nothing.
				if( check ) {
					dm.PlayerSwapMode = DragMarker.ePlayerSwapMode.kUse;
                    _sePlayer.PlaySE("SE_TOUCH");
				}
			}
		}
	}
	public void	OnActivate1( bool check ) {
		
		if (_func == null)
		{
			return;
		}
		if( _interfaceManager != null ) {
			DragMarker	dm = _interfaceManager._dragMarker;
			if( dm != null ) {
				if( check ) {
					dm.PlayerSwapMode = DragMarker.ePlayerSwapMode.kNoUse_EnemyPos;
                    _sePlayer.PlaySE("SE_TOUCH");
				}
			}
		}
	}
	public void	OnActivate2( bool check ) {
		
		if (_func == null)
		{
			return;
		}
		if( _interfaceManager != null ) {
			DragMarker	dm = _interfaceManager._dragMarker;
			if( dm != null ) {
				if( check ) {
					dm.PlayerSwapMode = DragMarker.ePlayerSwapMode.kNoUse;
                    _sePlayer.PlaySE("SE_TOUCH");
				}
			}
		}
	}
    public void Update()
    {
        // Androidの戻るボタンが押された瞬間の処理
        if (SequenceManager.IsAndroidBack() && (!SequenceManager.GetBlockFlag()))
        {
            // Back is ignored while SequenceManager's block flag is set.
            PushOK();
        }

    }

	public void	PushOK() {
		if (_func != null)
		{
			_func();
		}

        _sePlayer.PlaySE("SE_TOUCH");

        // Unity destroys the object at the end of the frame, so the next line still runs, and
        // clearing _func makes a second PushOK in that frame skip the callback.
        Destroy(gameObject);

		_func = null;
	}
}
