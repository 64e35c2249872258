/*
 * Shows a panel of reserve characters and turns a pick into a switch request. InitSideCharacters
 * stores the character to be replaced, destroys earlier list items, adds one prefab item per sub
 * character under the grid, and repositions the grid. Each item reports a pick through
 * SelectCharacter, which dismisses the panel and asks PlayerManager to switch the stored target
 * for the picked character. The _state field links the frame loop, the tween and the close path.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelSideCharacter : MonoBehaviour {

	#region SerializeField
	public TweenPosition	_tweenPanel;
	public UIGrid			_uiGrid;
	#endregion

	public enum PanelState {
		PanelIn,
		PanelOut,
		BringIn,
		Dismiss,
		Max,
	}

	/// <summary>
	/// Starts at Max, which none of the branches here act on, so nothing runs until another state
	/// is set.
	/// </summary>
	PanelState	_state;

	CharaBehavior	_switchTarget;

	List<SideCharaItem>	_sideCharaItems = new List<SideCharaItem>();


	void Awake() {

		_state = PanelState.Max;
		_switchTarget = null;
		_tweenPanel.cachedGameObject.SetActive(false);

	}

	public PanelState GetState() { return _state; }

	void Update() {

		// Runs once: BringPanelIn moves the state to PanelIn, so the tween and sound are not
		// replayed on the next frame.
		if( _state == PanelState.BringIn ) {
			BringPanelIn();
		}

	}

	public void InitSideCharacters( List<CharaBehavior> subChara, CharaBehavior switchTarget ) {

		_switchTarget = switchTarget;
		_tweenPanel.cachedGameObject.SetActive(true);

		// Items are destroyed immediately so that Reposition below lays out only the new items.
		foreach( SideCharaItem item in _sideCharaItems ) {
			GameObject.DestroyImmediate( item.gameObject );
		}
		_sideCharaItems.Clear();

		for( int i = 0, length = subChara.Count; i < length; i++ ) {

			// Instantiate.
			GameObject	objSideCharaItemRoot	= NGUITools.AddChild( _uiGrid.gameObject, Resources.Load("2D/Prefab/Battle/ReserveChara03") as GameObject );
			// The index suffix keeps each item's name distinct.
			objSideCharaItemRoot.name += "_" + i.ToString();
			SideCharaItem	sideCharaItem	= objSideCharaItemRoot.GetComponent<SideCharaItem>();
			_sideCharaItems.Add( sideCharaItem );

			// Set data.
			sideCharaItem.SetSideCharacter( this, subChara[i] );

		}

		_uiGrid.Reposition();

	}

	public void SelectCharacter( CharaBehavior chara ) {

		// Dismiss runs first, so the panel is already on its way out when the switch is requested.
		Dismiss();

		PlayerManager.Get().RequestSwitch( _switchTarget, chara );

		// Play sound.
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

	}

	public void OnClickClose() {
		Dismiss();

		// Play sound.
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

	}

	public void BringPanelIn() {
		_tweenPanel.Play( true );

		_state = PanelState.PanelIn;

		// サウンド.
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

	}

	public void Dismiss() {
		_tweenPanel.Play( false );

		_state = PanelState.Dismiss;

	}

	/// <summary>
	/// The object is hidden only after a dismiss, so a tween event that ends the slide-in leaves
	/// the panel visible.
	/// </summary>
	void TweenEventReceiver() {

		if( _state == PanelState.Dismiss ) {
			_state = PanelState.PanelOut;
			_tweenPanel.cachedGameObject.SetActive(false);
		}

	}

}
