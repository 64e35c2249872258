/*
 * Runs the party formation screen as one MonoBehaviour. Start builds a PartyManager for normal or
 * conquest parties, fills the party list and card list panels, and sets the button states. Update
 * then polls drama playback, the lock-save timer, the Android back key and recording cancellation.
 * The current display mode is kept in _state, while _lastState and _tmpState remember where to
 * return, and most handlers are reached through NGUI button messages or callbacks from child
 * panels. Overlays are created lazily under holder objects and cached in fields, and leaving goes
 * through ExitSeqParty, which sends changed formation, lock and weapon data to the server before
 * changing sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SeqParty : MonoBehaviour {

	///////////////////////////////////////////////////////////////////
	//シリアライズフィールド
	public Transform _uiRoot;
	public Camera _camera;
	public CardResourceManager _resourceManager;

	public PanelPartyList _panelPartyList;
	public PanelCardList	_panelCardList;

	public SeqPartyTutorial _partyTutorial;

	// Prefab格納用オブジェクト
	public GameObject _nullCharaInfo;
	/// <summary>
	/// Empty holder objects: each overlay prefab is added as a child of its holder, and
	/// ShowCardInfo and SelectSupporter first look for an existing child with the prefab's name
	/// before loading a new one.
	/// </summary>
	public GameObject _nullSupporterSelect;
	public GameObject _nullEventPlayer;
	public GameObject _nullCommonDialog;
	public GameObject _nullRenameParty;
	public GameObject _nullItemWindow;
	public GameObject _nullButtons;

	public UIButton _btnReset;
	public UIButton _btnSwitch;
	public UIButton _btnItem;
	public UISprite _txtSwitch;
	public UISprite _txtReset;
	public UISprite _txtMap;
	public UIButton _btnMap;
	/// <summary>
	/// Every element is switched together by SetSideCover; the covers are turned off while a drama
	/// plays and turned on again once it ends.
	/// </summary>
	public GameObject[] _sideCover;

	/// <summary>
	/// The Collider on this holder also marks the party drum as open: BringPartySelDrum enables it,
	/// while DismissPartySelDrum, ShowCardInfo, SelectSupporter and the list switches disable it,
	/// and Update's back-key handling tests it.
	/// </summary>
	public GameObject _nullPartySelDrum;
	public GameObject _fadeBG;
	public UIButton _btnSelectParty;
	/// <summary>
	/// Two labels that SetPartySelectButton and SetPartySelectButtonFromIndex give the same text
	/// and the same scale.
	/// </summary>
	public UILabel[] _curPartyType;
	public UISprite _partyLogo;
	public GameObject _nullPartyLabel;

	/// <summary>
	/// Active only while the party menu panel is open (ShowPartyMenu to ClosePartyMenu).
	/// </summary>
	public BoxCollider _touchBlock;

	public GameObject _root3D;

	// 3Dアルカナメニュー
	public GameObject _arcanaMenuRoot;
	public CommonColorButton _btnMenuSwitch;

	///////////////////////////////////////////////////////////////////
	//privateフィールド
	//MonoBehaviourを継承しているオブジェクトからprefabを出す場合には、AddComponentしてはいけない
	//PartyManager参照(静的？)
	PartyManager _partyManager;

	// 個別参照
	CharaInfo				_charaInfo;
	PanelSupporterSelect	_supSelector;
	PanelDrama				_dramaPanel;
	PanelCommonDialog		_panelCommon;
	PanelStrengthItemSelect	_panelStrengthSelect;
	PanelPartyMenu			_panelPartyMenu;

	/// <summary>
	/// Wait is held while ExitSeqParty waits on an error dialog or a server reply. Max marks that a
	/// sequence change has been requested. LockWait and LockMsgWait belong to the lock-save flow
	/// shared by OnLockSelect and Update.
	/// </summary>
	private enum DispState : int {
		CardList_Party = 0,
		CardList_Other ,
		CharaInfo ,
		PlayingEvent,
		SupporterSelect,
		Wait,
		LockWait,
		LockMsgWait,
		Max ,
	};
	private DispState _state;
	/// <summary>
	/// Before entering CharaInfo, SupporterSelect, CardList_Other or LockWait, the previous _state
	/// is stored here; OnClickExit, OnClickSupporterExit, FinishLockSave and the lock error
	/// callback return to it.
	/// </summary>
	private DispState _lastState;	//前回の状態
	/// <summary>
	/// Written only by ExitSeqParty and read back by its error callbacks, so a failed exit restores
	/// the mode that was active before Wait.
	/// </summary>
	private DispState _tmpState;			// 通信失敗時の戻り用

	/// <summary>
	/// Stays false until the first CreateCardList call, which forces the card list to be built the
	/// first time it is brought in.
	/// </summary>
	private bool _isCardListInitialized;
	/// <summary>
	/// Taken from costMax in Start and replaced by nowMaxCost after a successful item use.
	/// </summary>
	private int _maxPartyCost;

	// switchボタン用の表示文字列
	private readonly string _labelOther = "main_gui_icon_logo_18";
	private readonly string _labelBack = "main_gui_icon_logo_13";
	private readonly string _labelMap = "main_Gui_icon-logo_14";
	private readonly string _labelOK = "main_gui_logo_ok_01";

	/// <summary>
	/// Net count of unsaved lock toggles at which OnLockSelect pushes the locks to the server
	/// without waiting for the screen to be left.
	/// </summary>
	private readonly int _maxLockChangeNum = 30;
	private int _lockChangedNum;
	/// <summary>
	/// Seconds since the lock-save dialog appeared; it keeps the dialog up for at least one second
	/// even when the server answers sooner.
	/// </summary>
	private float _lockMsgTime;

	// 選択パーティドラムロール
	private readonly float _maxNameWidth = 90f;
	private DrumRoll _partySelectRoll;
	/// <summary>
	/// Index of the party shown in the party list and sent to the manager's per-party queries.
	/// </summary>
	private int _curPartyIdx;
	/// <summary>
	/// Party index the card list was last built for; a mismatch with _curPartyIdx makes
	/// ChangePartyMember and SwitchList rebuild the list.
	/// </summary>
	private int _curOtherPartyIdx;

	private GameObject _panelButtonRename;

	// アルカナメニュー
	private ArcanaMenuWindow _arcanaMenu;

	/// <summary>
	/// Static so that values written before this sequence loads reach Start. ExitSeqParty sets
	/// _isConquestParty back to false when it leaves, and either clears _targetPartyIdx or updates
	/// it to the current party. A non-negative _targetPartyIdx opens that party instead of the main
	/// party.
	/// </summary>
	public static bool _isConquestParty = false;
	public static int _targetPartyIdx = -1;


	///////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////
	#region MonoBehaviour func.
	void Awake() {
		// The lazy creators test these references against null, so they start empty and are filled
		// on first use.
		_charaInfo = null;
		_supSelector = null;
		_dramaPanel = null;
		_panelCommon = null;
		_partySelectRoll = null;
		_panelStrengthSelect = null;
		_panelPartyMenu = null;
	}

	void Start() {
		// BGM再生
		SoundManager.GetBgmPlayer().Play("BGM_MENU");

		// 状態別のインスタンスを初期化
		_partyManager = new PartyManager(_isConquestParty);
		// A target index from the caller takes priority over the main party.
		if( _targetPartyIdx >= 0 ) {
			_curPartyIdx = _targetPartyIdx;
			_txtMap.spriteName = _labelOK;
		}else{
			_curPartyIdx = _partyManager.MainPartyIdx;
			_txtMap.spriteName = _labelMap;
		}
		// After the sprite changes, NGUI's MakePixelPerfect resizes the widget to the new sprite's
		// native size; the same pairing follows every _txtSwitch change.
		_txtMap.MakePixelPerfect();

		// Equal at start, so the first rebuild is triggered only by _isCardListInitialized being
		// false.
		_curOtherPartyIdx = _curPartyIdx;
		_lockChangedNum = 0;
		_lockMsgTime = 0f;

		// オブジェクトの初期化
		_panelPartyList.InitPartyList(this.gameObject, _partyManager);
		_panelPartyList.CreatePartyList(_curPartyIdx);

		// This only sets up the card panel; the actual list is built by CreateCardList the first
		// time it is brought in.
		_panelCardList.InitCardList(this.gameObject, _partyManager, PartyManager.ListType.Party_Other, _isConquestParty);

		_isCardListInitialized = false;

		_panelPartyList.BringIn();
		// The party list starts in view and the card list starts out of view; the warning flag
		// follows whichever list is being entered.
		_panelCardList.Dismiss();
		_panelCardList.setDispWarning(true);

		_btnItem.cachedGameObject.SetActive(false);

		_maxPartyCost = DataManager.user.player.costMax;
		SetPartyCostInfo();
		_panelCardList.SetCardNumInfo();

		_txtSwitch.spriteName = _labelOther;
		_txtSwitch.MakePixelPerfect();

		_state = DispState.CardList_Party;
		_lastState = _state;

		// During the tutorial, the reset, switch, map, menu and party select buttons start
		// disabled, and _partyTutorial drives progress from here.
		if( SequenceManager.IsTutorial() ) {
			// チュートリアル中の処理
			_partyTutorial.StartTutorial();
			// チュートリアル中のボタン状態初期化
			_btnReset.isEnabled = false;
			_btnReset.UpdateColor( false, true );
			_txtReset.color = Color.gray;

			_btnSwitch.isEnabled = false;
			_btnSwitch.UpdateColor( false, true );

			_btnMap.isEnabled = false;
			_btnMap.UpdateColor( false, true );
			_btnMenuSwitch.SetEnable(false);
			_btnSelectParty.isEnabled = false;
		}

		// This block runs after the tutorial block, so in conquest mode its values for the reset
		// and party select buttons replace the tutorial's. Reset is allowed only when the party
		// has members and is not out on an expedition.
		if( _isConquestParty ) {
			// 討伐隊
			bool resetBtnEnable = _panelPartyList.IsPartyMemberExists();
			resetBtnEnable &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			_btnReset.isEnabled = resetBtnEnable;
			_btnReset.UpdateColor( resetBtnEnable, true );
			if( resetBtnEnable ) {
				_txtReset.color = Color.white;
			}else{
				_txtReset.color = Color.gray;
			}

			_btnSelectParty.isEnabled = true;

			SetPartySelectButton( PartyManager.PartyType.Conquest, _curPartyIdx );
			_partyLogo.enabled = false;
			_nullPartyLabel.SetActive(true);
		}else{
			SetPartySelectButton( PartyManager.PartyType.Normal, _curPartyIdx );
			_partyLogo.enabled = true;
			_nullPartyLabel.SetActive(false);
		}

		// The arcana menu switch is shown only when neither a map quest nor a totalwar target is
		// selected (both ids negative).
		if( SeqMap._selectedQuestId < 0 && DataManager.totalwar.clientData.selected_target_id < 0) {
			// クエスト選択中以外なら、表示する
			_btnMenuSwitch.cachedGameObject.SetActive(true);
		}else{
			_btnMenuSwitch.cachedGameObject.SetActive(false);
		}

		// Touch blocking starts off, and the side covers start on.
		_touchBlock.gameObject.SetActive(false);
		SetSideCover(true);
	}

	// 毎フレーム実行
	void Update () {
		// The first branch that matches decides this frame's handling; the back-key branch can
		// return early, and the item button and recording checks below run otherwise.
		if( _state == DispState.PlayingEvent ) {
			// イベントのドラマを再生中なら、ドラマが終了しているかを取得する
			if( _dramaPanel != null && _dramaPanel.IsDramaDone() ) {
				_state = DispState.CharaInfo;
				SequenceManager.StartTransition(TransitionType.Fade, delegate() {
					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					_dramaPanel.ExitEvent();
					_dramaPanel.gameObject.SetActive(false);
					SetSideCover(true);
					_charaInfo.Hide(false);
				});
			}
		}else if( _state == DispState.LockWait || _state == DispState.LockMsgWait ) {
			// Time is counted in both lock states, but the finish happens only in LockMsgWait,
			// which the server callback enters when it replied in under a second. Example: a reply
			// at 0.4 s sets LockMsgWait, and FinishLockSave runs on the first frame where
			// _lockMsgTime reaches 1.
			_lockMsgTime += Time.deltaTime;
			if( _lockMsgTime >= 1f && _state == DispState.LockMsgWait ) {
				FinishLockSave();
			}
		}else if( _state != DispState.SupporterSelect && !_panelPartyList.IsAutoParty() &&
			SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() &&
			SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max &&
			_panelCommon == null && _panelPartyMenu == null ) {
			// トランジション中以外で、
			// 自動パーティではなく
			// エラー表示でもないとき

			if( _panelCardList.IsSortListIn() ) {
				//ソートパネルが入っているなら
				_panelCardList.DismissSortPanel();
				// Each back press closes one layer, innermost first: the sort panel, then the
				// party drum, then leaving to Map. The return skips the rest of Update for that
				// frame.
				return;
			}else if( _nullPartySelDrum.GetComponent<Collider>().enabled ) {
				//パーティ選択ドラムが入っているなら
				DismissPartySelDrum();
				return;
			}else if( _btnMap.isEnabled == true ) {
				// ここから戻る処理

				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// Leaving by the back key works only while the map button is enabled; UseItem
				// disables it while the item window is open.
				ExitSeqParty("Map");
				return;
			}
		}

		// アイテムボタンの検査
		_btnItem.cachedGameObject.SetActive(false);

		// This requires no common dialog to be open, so a cancelled recording is reported only
		// after any current dialog has closed.
		if( DataManager.record.isRecordCancel() && _panelCommon == null ) {
			// 録画キャンセルが行われたら、メッセージを表示する
			DataManager.record.ClearProgress();
			if( _charaInfo != null ) {
				_charaInfo.Hide(true);
			}
			CreateCommonDialog();
			Vector3 v = _panelCommon.transform.localPosition;
			v.z += -60f;
			_panelCommon.transform.localPosition = v;
			_panelCommon.SetCommonDialog( delegate(bool result) {
											DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
											if( this == null ) return;	// シーンアウトしてたらなんもしない

											SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
											
											// Dismissing the dialog and clearing the reference go
											// together, so the next CreateCommonDialog call makes
											// a fresh dialog.
											_panelCommon.Dismiss(true);
											_panelCommon = null;
											if( _charaInfo != null ) {
												_charaInfo.Hide(false);
											}
										},
										PanelCommonDialog.TitleType.None, string.Empty,
										"アプリケーションが一時中断されたため、" + '\n' +
										"録画機能がキャンセルされました。"
									  , true, false );
			_panelCommon.SetOKButtonTxt ( "OK" );
		}
	}

	/// <summary>
	/// The character info object is destroyed explicitly, because it was created and cached by this
	/// class.
	/// </summary>
	void OnDestroy() {
		if( _charaInfo != null ) {
			_charaInfo.Destroy();
			_charaInfo = null;
		}

		// Once the scene objects are gone, this unloads assets that nothing references any more,
		// including prefabs from Resources.Load, and then forces a managed garbage collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	#endregion

	///////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////
	#region local func.
	public void ShowCardInfo( PartyManager.MemberData memData ) {
			// カード詳細の生成
		if( _charaInfo == null ) {
			// An existing child with the prefab's name is reused, so re-entering does not add a
			// second copy under the holder.
			Transform charaInfoPrefab = _nullCharaInfo.transform.FindChild( "UI_Root_CharaInfo" );
			GameObject prefab = null;
			if( charaInfoPrefab == null ) {
				prefab = NGUITools.AddChild( _nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject );
				prefab.name = "UI_Root_CharaInfo";
			}else{
				prefab = charaInfoPrefab.gameObject;
			}
			
			CharaInfo[] charaInfo = prefab.GetComponentsInChildren<CharaInfo>(true);
			// PrefabにCharaInfoが入っており
			if( charaInfo != null && charaInfo.Length > 0 ) {
					// The first CharaInfo found is used; GetComponentsInChildren with true also
					// finds inactive objects.
					_charaInfo = charaInfo[0];
					_charaInfo.Initialize( _camera, this.gameObject, CharaInfo.SideMenuType.Party, _root3D );
			}else{
				// コンポーネントがないとダメ
				return;
			}
			
		}
		// The side menu type stays Party unless the info is opened from supporter selection, which
		// switches it to Ability.
		CharaInfo.SideMenuType type = CharaInfo.SideMenuType.Party;
		if( _state == DispState.CardList_Party ) {
			// パーティ一覧にいるならパーティメンバーを非表示にする
			_panelPartyList.Hide( true );

			if( _partySelectRoll != null ){
				DismissPartySelDrum();
			}

			// The party drum is closed and its open flag is cleared, so the back key does not act
			// on a drum hidden behind the info.
			_nullPartySelDrum.GetComponent<Collider>().enabled = false;
		}else if( _state == DispState.CardList_Other ) {
			// 他メンバー選択一覧表示中ならそちらを非表示にする
			_panelCardList.Hide( true );
		}else if( _state == DispState.SupporterSelect ) {
			// キズナアビリティ選択中なら、そちらは非表示にする
			_supSelector.Hide();
			type = CharaInfo.SideMenuType.Ability;
		}

		// アビリティを参照するならアビリティと紐ついたスタティックも取得しておく
		CardInfo staticCard = null;
		// The state check runs before _state changes to CharaInfo, so it tests the screen the info
		// was opened from. Example: from the party list with _supporterCardIdx 5, the player's
		// card at index 5 is passed along; an index of 0 or less leaves staticCard null.
		if( memData._supporterCardIdx > 0 ) {
			if( _state == DispState.CardList_Party || _state == DispState.CardList_Other || _state == DispState.SupporterSelect ) {
				staticCard = DataManager.user.player.GetCardInfoByIndex( memData._supporterCardIdx );
			}
		}

		_charaInfo.Show( memData._cardInfo, type, staticCard );
		_nullButtons.SetActive(false);
		// OnClickExit uses this saved state to decide which list to bring back.
		_lastState = _state;
		_state = DispState.CharaInfo;
	}

	public void SelectSupporter() {
		// キズナアビリティ選択画面の生成
		if( _supSelector == null ) {
			Transform supPanelPrefab = _nullSupporterSelect.transform.FindChild( "Panel_SupporterSelect" );
			GameObject prefab = null;
			if( supPanelPrefab == null ) {
				prefab = NGUITools.AddChild( _nullSupporterSelect, Resources.Load("2D/Prefab/Party/Panel_SupporterSelect") as GameObject );
				prefab.name = "Panel_SupporterSelect";
			}else{
				prefab = supPanelPrefab.gameObject;
			}
			
			PanelSupporterSelect[] supPanel = prefab.GetComponentsInChildren<PanelSupporterSelect>(true);
			// PrefabにPanelSupporterSelectが入っており
			if( supPanel != null && supPanel.Length > 0 ) {
					_supSelector = supPanel[0];
					_supSelector.Initialize( _uiRoot, this.gameObject, _partyManager, _resourceManager );
			}else{
				// コンポーネントがないとダメ
				PartyManager.SetSupportTarget(null);
				return;
			}
			
		}
		// The supporter list is rebuilt for the current party on every call, not only when the
		// panel is first created.
		_supSelector.CreateCardList( _curPartyIdx );
		if( _state == DispState.CardList_Party ) {
			// パーティ一覧にいるならパーティメンバーを非表示にする
			_panelPartyList.Hide( true );

			if( _partySelectRoll != null ){
				DismissPartySelDrum();
			}
			_nullPartySelDrum.GetComponent<Collider>().enabled = false;
		}

		// 画面にある仕様でないボタンを非表示にしておく
		_nullButtons.SetActive(false);

		_supSelector.Show();
		_lastState = _state;
		// OnClickSupporterExit returns to this saved state.
		_state = DispState.SupporterSelect;
	}

	/// <summary>
	/// Counts the net difference from the last saved lock state. Example: a card saved as locked
	/// (ls true) is unlocked (cs false), so the count goes to 1; locking it again makes ls equal
	/// cs, and the count goes back to 0.
	/// </summary>
	public void OnLockSelect( CardListItem listItem ) {
		CardInfo card = listItem.GetCardInfo();
		bool ls = _partyManager.IsLockedCard( card.idx );
		bool cs = card.locked;
		if( ls == cs ) {
			//  Lock設定を最後に保存した時の状態に戻したので、ロック状態変更リストには追加しない
			_lockChangedNum--;
		}else {
			_lockChangedNum++;
		}

		// N回以上変更していたら、ロック変更を保存する
		if( _lockChangedNum >= _maxLockChangeNum ) {
			_lastState = _state;
			_state = DispState.LockWait;
			_lockMsgTime = 0f;
			// This is called before changeCardLockState is given _partyManager.setLocked and
			// setUnlocked.
			_partyManager.IsLockMemberChanged();
			CreateCommonDialog();
			_panelCommon.SetCommonDialog(this.gameObject, string.Empty, PanelCommonDialog.TitleType.None,
										 string.Empty, "ロック情報を更新中です", false, false);
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.changeCardLockState(
				delegate( DP_RESULT res ) {
					SequenceManager.ShowProgressIcon( false );
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) return;	// シーンアウトしてたらなんもしない
					if( res == DP_RESULT.OK ) {
						// 通信が成功したら次の処理へ
						if( _lockMsgTime >= 1f ) {
							FinishLockSave();
						}else {
							_state = DispState.LockMsgWait;
						}
					}else {
						// 通信が失敗したら、ロックを戻す
						_panelCommon.Dismiss();
						_panelCommon = null;
						string msg = "[D61900]ネットワークエラー[-]\nカードのロックに失敗しました。\n再度設定してください。" +
							"\n(Err: " + (int)res + ")";
						SequenceManager.SetErrorWindow( delegate(bool r) {
								DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
								if( this == null ) return;	// シーンアウトしてたらなんもしない
								PartyManager.MemberData updateCard = _partyManager.GetMemberDataFromIndex( card.idx, _curPartyIdx );
								// The card's lock goes back to the state saved before the toggle.
								updateCard._cardInfo.locked = ls;
								listItem.SetLockState( true );
								// One is taken off the count because this toggle was undone, and
								// the screen goes back to the mode saved before LockWait.
								_lockChangedNum--;
								_state = _lastState;
							}, msg, "OK" );
					}
				},
				_partyManager.setLocked,
				_partyManager.setUnlocked );
		}
	}

	/// <summary>
	/// Common end of the lock save, reached from the server callback or from Update. It closes the
	/// dialog, restores the previous mode and sets the counter to zero, so the next 30 net toggles
	/// start another save.
	/// </summary>
	private void FinishLockSave() {
		if (!(_panelCommon == null)) {
			_panelCommon.Dismiss();
		}
		_panelCommon = null;
		_lockMsgTime = 0f;
		_state = _lastState;
		_partyManager.GetCurLockedCards();
		_lockChangedNum = 0;
	}

	// Car一覧からメンバーを設定し始める　パーティ一覧を非表示、カード一覧を表示に切り替える
	public void ChangePartyMember() {
		// パーティ編成状況が変わっているならリストを再作成する
		bool isChanged = _partyManager.IsOtherMemberChanged();

		// The list is rebuilt if it was never built, if membership changed, if it was built for
		// another party, or if it is not a Party_Select list. Example: a list built as Party_Other
		// for party 0 is still rebuilt here, even with _curPartyIdx 0.
		if( !_isCardListInitialized || isChanged || _curPartyIdx != _curOtherPartyIdx ||
			_panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Select ) {
			_panelCardList.CreateCardList( PartyManager.ListType.Party_Select, _curPartyIdx );
			_curOtherPartyIdx = _curPartyIdx;
			_isCardListInitialized = true;
			_partyManager.ClearChangedFlgOther();
		}

		_panelPartyList.Dismiss();
		_panelCardList.BringIn();

		if( _partySelectRoll != null ){
			DismissPartySelDrum();
		}

		_nullPartySelDrum.GetComponent<Collider>().enabled = false;
		// Party switching is blocked while the card list is in; SwitchList turns it back on
		// outside the tutorial.
		_btnSelectParty.isEnabled = false;

		_lastState = _state;
		_state = DispState.CardList_Other;
		_panelCardList.setDispWarning( false );

		if( SequenceManager.IsTutorial() ) {
			// チュートリアル中ならチュートリアル管理クラスに通知
			_partyTutorial.OnTapGUI();
		}

		// The reset button is hidden while the card list is in; SwitchList shows it again on the
		// way back.
		_btnReset.cachedGameObject.SetActive(false);

		_txtSwitch.spriteName = _labelBack;
		_txtSwitch.MakePixelPerfect();
	}

	// パーティのコスト情報の初期化
	private void SetPartyCostInfo() {
		// Cost total for the displayed party against the player's current maximum.
		int totalCost = _partyManager.GetTotalPartyCost(_curPartyIdx);
		_panelCardList.SetConstInfo( totalCost , _maxPartyCost );
	}

	/// <summary>
	/// Same as SetPartyCostInfo, but for any party index, as used by the party menu's clear and
	/// paste actions.
	/// </summary>
	private void SetTargetPartyCostInfo( int partyIdx ){
		int totalCost = _partyManager.GetTotalPartyCost(partyIdx);
		_panelCardList.SetConstInfo( totalCost , _maxPartyCost );
	}

	// Resetボタンの有効判定
	private void UpdateResetButton() {
		// チュートリアル中は弾く
		if( ! SequenceManager.IsTutorial() ) {
			// パーティ一覧で使うのでここで判定
			bool btnEnable = _panelPartyList.IsPartyMemberExists();
			// Reset needs existing members and, for conquest parties, a party that is not out on
			// an expedition; the label colour follows the enabled state.
			if( _isConquestParty ) {
				btnEnable &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			}
			_btnReset.isEnabled = btnEnable;
			_btnReset.UpdateColor( btnEnable, true );
			if( btnEnable ) {
				_txtReset.color = Color.white;
			}else{
				_txtReset.color = Color.gray;
			}
		}
	}

	// ボタンパーティ名変更
	private void ShowRenameParty(){
        // Reached through the rename button that BringPartySelDrum places inside the drum, so
        // _partySelectRoll is set when this runs.
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		GameObject renameObj = NGUITools.AddChild( _nullRenameParty, Resources.Load("2D/Prefab/Party/Panel_RenameParty") as GameObject );
		renameObj.name = "Panel_RenameParty";

		PanelRenameParty mPanel = renameObj.GetComponent<PanelRenameParty>();
		if( mPanel != null ){
			PartyManager.PartyType type = _isConquestParty ? PartyManager.PartyType.Conquest : PartyManager.PartyType.Normal;
			// The renamed party is the one under the drum, which may differ from _curPartyIdx; the
			// select button label is refreshed only when they match.
			int index = _partySelectRoll.GetSnappedIndex();
			mPanel.Initialize( type, index );
			mPanel.BringIn( delegate( bool ret ) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない

				mPanel.Dismiss(true);
                if( _curPartyIdx == index ){
					SetPartySelectButton( type, _curPartyIdx );
				}
				string partyName = PartyManager.GetPartyName( type, index );
				// Normal-mode main party names get the same star decoration as in
				// BringPartySelDrum, so the drum entry stays consistent after a rename.
				if( index == _partyManager.MainPartyIdx && !_isConquestParty ) {
					partyName = "★　" + partyName + "　★";
				}
				_partySelectRoll.SetItemText( index, partyName );
			});
		}
	}

	//コールバック
	private void ExecRenameParty( int index ) {
		// Refreshes the select button only when the given index is the party being shown.
		PartyManager.PartyType type = _isConquestParty ? PartyManager.PartyType.Conquest : PartyManager.PartyType.Normal;
		if( _curPartyIdx == index ){
			SetPartySelectButton( type, _curPartyIdx );
		}
	}

	private void ShowPartyMenu() {
		// Returning early while a menu exists keeps two menus from being open at once.
		if( _panelPartyMenu != null ) return;

		_touchBlock.gameObject.SetActive(true);
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// The party menu shares the rename holder object as its parent.
		GameObject menuObj = NGUITools.AddChild( _nullRenameParty, Resources.Load("2D/Prefab/Party/Panel_PartyMenu") as GameObject );
		menuObj.name = "Panel_PartyMenu";

		_panelPartyMenu = menuObj.GetComponent<PanelPartyMenu>();
		if( _panelPartyMenu != null ){
			_panelPartyMenu.Initialize( this.gameObject, _partyManager, _panelPartyList, _curPartyIdx,
										PanelPartyMenu.WindowType.Top );
		}
	}
	/// <summary>
	/// Called back by the party menu with the party it ended on, and switches to it through
	/// SelectPartyFromPartyIndex, which does nothing when the index has not changed.
	/// </summary>
	public void ClosePartyMenu(int partyIndex) {
		if( _panelPartyMenu != null ) {
			DestroyObject(_panelPartyMenu.gameObject);
			_panelPartyMenu = null;
		}
		_touchBlock.gameObject.SetActive(false);
		SelectPartyFromPartyIndex(partyIndex);
	}

	// パーティ切り替えボタン
	private void Switch(){
		// Button entry point, which plays the sound; SwitchList(false) can be used to switch
		// silently.
		SwitchList(true);
	}

	private void SwitchList(bool playSE){
		// The change target is cleared on every call, including in states the switch below
		// ignores.
		_partyManager.SetChangeTarget(null);
		// Only the two list states toggle; in any other state this method changes nothing else.
		switch( _state ){
			case DispState.CardList_Party :
				if(playSE == true) {
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}

				// パーティ編成状況が変わっているならリストを再作成する
				bool isChanged = _partyManager.IsOtherMemberChanged();

				// The same rebuild test as ChangePartyMember, but it wants a Party_Other list, so
				// moving between the two entry points rebuilds the list each time.
				if( !_isCardListInitialized || isChanged || _curPartyIdx != _curOtherPartyIdx ||
					_panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Other ) {
					_panelCardList.CreateCardList( PartyManager.ListType.Party_Other, _curPartyIdx );
					_curOtherPartyIdx = _curPartyIdx;
					_isCardListInitialized = true;
					_partyManager.ClearChangedFlgOther();
				}

				_panelPartyList.Dismiss();
				_panelCardList.BringIn();
				_panelCardList.setDispWarning( false );

				if( _partySelectRoll != null ){
					DismissPartySelDrum();
				}

				_nullPartySelDrum.GetComponent<Collider>().enabled = false;
				_btnSelectParty.isEnabled = false;
	
				_lastState = _state;
				_state = DispState.CardList_Other;

				_btnReset.cachedGameObject.SetActive(false);

				_txtSwitch.spriteName = _labelBack;
				_txtSwitch.MakePixelPerfect();

				break;
			case DispState.CardList_Other :
				if(playSE == true) {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}

				// パーティ編成が変わっているならリストを再作成する
				if( _partyManager.IsPartyMemberChanged() ) {
					_panelPartyList.CreatePartyList( _curPartyIdx );
					_partyManager.ClearChangedFlgParty();
				}

				// The cost display is refreshed because members may have been swapped while the
				// card list was in.
				SetPartyCostInfo();
				_panelCardList.Dismiss();
				_panelPartyList.BringIn();
				_panelCardList.setDispWarning( true );
	
				_lastState = _state;
				_state = DispState.CardList_Party;
				if( SequenceManager.IsTutorial() ) {
					// チュートリアル中ならチュートリアル管理クラスに通知
					_partyTutorial.OnTapGUI();
				}else{
						// Outside the tutorial, party switching comes back along with the party
						// list.
						_btnSelectParty.isEnabled = true;
				}

				// チュートリアル中なら、Resetボタン設定はチュートリアル管理クラスの管轄とする
				if( ! SequenceManager.IsTutorial() ) {
					// パーティ一覧で使うのでここで判定
					bool newEnable = _panelPartyList.IsPartyMemberExists();
					if( _isConquestParty ) {
						newEnable &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
					}

					// The button was hidden when entering the other-cards list, so it is shown
					// again here and its state and label colour are refreshed.
					_btnReset.cachedGameObject.SetActive(true);
					_btnReset.isEnabled = newEnable;
					_btnReset.UpdateColor( newEnable, true );
					if( newEnable ) {
						_txtReset.color = Color.white;
					}else{
						_txtReset.color = Color.gray;
					}
				}

				// The switch label returns to its first sprite, the one Start set.
				_txtSwitch.spriteName = _labelOther;
				_txtSwitch.MakePixelPerfect();
				break;
		}
	}


	/// <summary>
	/// Sets every cover in _sideCover to the same active state.
	/// </summary>
	private void SetSideCover( bool set ) {
		for( int i = 0; i < _sideCover.Length; i++ ) {
			_sideCover[i].SetActive(set);
		}
	}

	// 仕様ボタンはCharaInfoが隠れる動作で終了
	private void OnClickExit() {
		// This does nothing unless character info is showing.
		if( _state != DispState.CharaInfo ) return;

		// 情報開いてる大元によって戻す
		if( _lastState == DispState.SupporterSelect ) {
			// キズナアビリティ一覧を読んでいる時
			SequenceManager.StartTransition( TransitionType.Fade, delegate() {
				_charaInfo.Hide(true);
				_supSelector.Show();
				// Example: list, then supporter select, then info. Exiting the info returns to
				// SupporterSelect with _lastState set to CardList_Party, so OnClickSupporterExit
				// later lands on the party list.
				_state = _lastState;			// 一覧表示
				_lastState = DispState.CardList_Party;
			} );
		}else{
			if( _lastState == DispState.CardList_Party ) {
				// パーティ一覧にいるならパーティメンバーを表示する
				_panelPartyList.Hide( false );
			}else if( _lastState == DispState.CardList_Other ) {
				// 他メンバー選択一覧表示中ならそちらを表示する
				_panelCardList.Hide( false );
			}

			// The buttons that ShowCardInfo hid are shown again when returning to a list.
			_nullButtons.SetActive(true);
			_state = _lastState;
			_lastState = DispState.CharaInfo;
		}
	}

	/// <summary>
	/// This does nothing unless supporter selection is showing.
	/// </summary>
	private void OnClickSupporterExit() {
		if( _state != DispState.SupporterSelect ) return;
		
		_panelPartyList.ResetSupporterBtn();
		_panelPartyList.Hide( false );

		// 設定項目の変更を管理クラスに伝える
		if( _isConquestParty && _partyManager.ResetSupporterMember() ) {
			// In conquest mode only, the party list is rebuilt when resetting the supporter
			// members reports a change.
			_panelPartyList.CreatePartyList( _curPartyIdx );
		}
		SetPartyCostInfo();

		_nullButtons.SetActive(true);

		// This returns to the list that was showing before SelectSupporter.
		_state = _lastState;			// 一覧表示
		_lastState = DispState.SupporterSelect;
	}

	/// <summary>
	/// Exits to Map through the same save-and-leave path as the other exits.
	/// </summary>
	private void OnClickMap( ) {
		// 決定音（一覧以外からなら）
		if( _state != DispState.CharaInfo ) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		ExitSeqParty("Map");
	}


	/// <summary>
	/// Exits to the Compose sequence; ExitSeqParty handles saving and static resets.
	/// </summary>
	private void OnClickCompose( ) {
		ExitSeqParty("Compose");
	}

	/// <summary>
	/// Same destination as OnClickMap, but without the confirm sound.
	/// </summary>
	private void OnClickGo( ) {
		ExitSeqParty("Map");
	}

	// 新規メンバー参加ならこっちから
	private void PlayNewComerDrama( int questID ) {
		// Plays the drama as a new-member event.
		PlayDrama( questID, true );
	}

	private void PlayQuestDrama( int questID ) {
		// Plays the drama as a quest event.
		PlayDrama( questID, false );
	}

	private void PlayDrama( int questID, bool isNewComer ) {
		// The BGM fades out over 0.3 s, and the panel swap happens inside the FadeWait
		// transition's callback, under the fade.
		SoundManager.GetBgmPlayer().FadeOut( 0.3f );
		SequenceManager.StartTransition( TransitionType.FadeWait, delegate() {
			// フェードの裏でドラマ表示のPrefabを対象オブジェクトにつける
			_charaInfo.Hide(true);
			SetSideCover(false);
			// Created once and kept for later dramas; it is left inactive right after creation.
			if( _dramaPanel == null ) {
				GameObject eventPanel = NGUITools.AddChild( _nullEventPlayer, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject );
				_dramaPanel = eventPanel.GetComponent<PanelDrama>();
				_dramaPanel.gameObject.SetActive(false);
			}
			_dramaPanel.PlayQuestDrama( questID, isNewComer );
			// PlayingEvent is set only after the drama has started, so Update begins polling
			// IsDramaDone from then on.
			_state = DispState.PlayingEvent;
		});
	}


	// パーティ選択ドラムロール

	private void BringPartySelDrum() {
		// 押せるボタンしかだめ
		if (!_btnSelectParty.isEnabled) return;
        // Reached only when the select button is enabled, as checked just above.
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int mainPartyIdx = _partyManager.MainPartyIdx;

		// On first open, the drum is built with one name per party slot, up to
		// PartyManager._maxPartySetNum.
		if( _partySelectRoll == null ){
			GameObject drumRollObj = NGUITools.AddChild( _nullPartySelDrum, Resources.Load("2D/Prefab/Common/Panel_DrumRoll") as GameObject );
			drumRollObj.name = "Panel_DrumRoll";
			// The drum's own collider starts disabled.
			drumRollObj.GetComponent<Collider>().enabled = false;

			_partySelectRoll = drumRollObj.GetComponent<DrumRoll>();
			List<string> partyNames = new List<string>(PartyManager._maxPartySetNum);

			string pName = string.Empty;
			for( int i = 0; i < PartyManager._maxPartySetNum; i++ ) {
				// The party type is cast from 1 in conquest mode and 0 otherwise.
				string str = PartyManager.GetPartyName((PartyManager.PartyType)(_isConquestParty ? 1:0), i);
				// Only the normal main party gets the star decoration.
				if( i == mainPartyIdx && ! _isConquestParty ) {
					pName = "★　" + str + "　★";
				}else{
					pName = str;
				}
				partyNames.Add(pName);
			}
			// "SelectParty" is the name of the message sent to this object when an item is chosen,
			// which reaches SelectParty(DrumRollItem).
			_partySelectRoll.Initialize( partyNames, _curPartyIdx, this.gameObject, "SelectParty" );

			// リネームボタン
			DrumRoll roll = drumRollObj.GetComponent<DrumRoll>();
			GameObject rendRoot = roll._drumRoot;
			_panelButtonRename = NGUITools.AddChild( rendRoot, Resources.Load("2D/Prefab/Party/Panel_ButtonRename") as GameObject );
			_panelButtonRename.name = "Panel_ButtonRename";
			// The rename button is placed inside the drum root at a fixed local offset.
			_panelButtonRename.transform.localPosition = new Vector3( 280, -150, -1);
			PanelButtonRename button = _panelButtonRename.GetComponent<PanelButtonRename>();
			GameObject obj = button._button;
			UIButtonMessage message = obj.GetComponent<UIButtonMessage>();
			// Pointing the button message at this object makes taps reach this class's handler
			// rather than the button's own object.
			message.target = this.gameObject;
		}else{
			// On later opens, every slot's text is rewritten, so renames made since the drum was
			// built are shown.
			string pName = string.Empty;
			for( int i = 0; i < PartyManager._maxPartySetNum; i++ ) {
				string str = PartyManager.GetPartyName((PartyManager.PartyType)(_isConquestParty ? 1:0), i);
				if( i == mainPartyIdx && ! _isConquestParty ) {
					pName = "★　" + str + "　★";
				}else{
					pName = str;
				}
				_partySelectRoll.SetItemText(i, pName);
			}
		}

		// The drum opens on the current party, and the fade background and collider flag mark it
		// as open.
		_partySelectRoll.BringIn( _curPartyIdx );
		_fadeBG.SetActive(true);
		_nullPartySelDrum.GetComponent<Collider>().enabled = true;
	}

	private void SelectParty( DrumRollItem selectedItem ){
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int snappedIdx = selectedItem.GetIndex();
		// Picking the party already shown just closes the drum.
		if( snappedIdx == _curPartyIdx ){
			DismissPartySelDrum();
			return;
		}

		// 編集中のフラグを持っていない場合、編成されていないメンバーがいたらシーンを進めることができない
		if( _partyManager.GetSubMemberNum(_curPartyIdx) > 0 && _partyManager.GetPartyMemberNum(_curPartyIdx) == 0 ){

			// The current party cannot be left while it has sub members but no main members.
			// Example: 0 main and 2 sub members shows this error, closes the drum and keeps
			// _curPartyIdx.
			SequenceManager.SetErrorWindow( delegate(bool ret) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
			}, "出撃パーティが設定されていません。\nサブパーティのみを設定することはできません。", "OK" );

			DismissPartySelDrum();
			return;
		}

		// The index changes before the rebuild, because CreatePartyList, the cost info and the
		// reset check all read _curPartyIdx.
		_curPartyIdx = snappedIdx;
		SetPartySelectButton( (PartyManager.PartyType)(_isConquestParty ? 1:0), _curPartyIdx );
	
		DismissPartySelDrum();
	
		_panelPartyList.CreatePartyList( _curPartyIdx );
		// The change flag is cleared after a fresh build, so SwitchList does not rebuild the same
		// party again.
		_partyManager.ClearChangedFlgParty();
		SetPartyCostInfo();
		_panelPartyList.SetMainPartyTagState();

		if( ! SequenceManager.IsTutorial() ) {
			// パーティ一覧で使うのでここで判定
			bool resetBtnEnable = _panelPartyList.IsPartyMemberExists();
			if( _isConquestParty ) {
				resetBtnEnable &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			}
			_btnReset.isEnabled = resetBtnEnable;
			_btnReset.UpdateColor( resetBtnEnable, true );
			if( resetBtnEnable ) {
				_txtReset.color = Color.white;
			}else{
				_txtReset.color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Same switch as SelectParty, driven by an index from the party menu. An unchanged index
	/// returns without closing the drum.
	/// </summary>
	private void SelectPartyFromPartyIndex( int partyIndex ){
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int snappedIdx = partyIndex;
		if( snappedIdx == _curPartyIdx ){
			return;
		}

		// 編集中のフラグを持っていない場合、編成されていないメンバーがいたらシーンを進めることができない
		if( _partyManager.GetSubMemberNum(_curPartyIdx) > 0 && _partyManager.GetPartyMemberNum(_curPartyIdx) == 0 ){

			SequenceManager.SetErrorWindow( delegate(bool ret) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
			}, "出撃パーティが設定されていません。\nサブパーティのみを設定することはできません。", "OK" );

			DismissPartySelDrum();
			return;
		}

		_curPartyIdx = snappedIdx;
		SetPartySelectButton( (PartyManager.PartyType)(_isConquestParty ? 1:0), _curPartyIdx );
	
		DismissPartySelDrum();
	
		_panelPartyList.CreatePartyList( _curPartyIdx );
		_partyManager.ClearChangedFlgParty();
		SetPartyCostInfo();
		_panelPartyList.SetMainPartyTagState();

		// Now that _curPartyIdx equals partyIndex, the index check inside passes and the label is
		// set again.
		SetPartySelectButtonFromIndex( partyIndex );

		if( ! SequenceManager.IsTutorial() ) {
			// パーティ一覧で使うのでここで判定
			bool resetBtnEnable = _panelPartyList.IsPartyMemberExists();
			if( _isConquestParty ) {
				resetBtnEnable &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			}
			_btnReset.isEnabled = resetBtnEnable;
			_btnReset.UpdateColor( resetBtnEnable, true );
			if( resetBtnEnable ) {
				_txtReset.color = Color.white;
			}else{
				_txtReset.color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Safe to call when no drum exists yet; it still hides the fade background and clears the
	/// collider flag.
	/// </summary>
	private void DismissPartySelDrum() {
		if( _partySelectRoll != null ){
			_partySelectRoll.Dismiss(false);
		}
		_fadeBG.SetActive(false);
		_nullPartySelDrum.GetComponent<Collider>().enabled = false;
	}

	// 装備変更があったら、パーティナンバー依存版を保存する
	private void SaveWeaponChange( CardInfo card ) {
		// Queues the card's current weapon in the manager; ExitSeqParty later collects it through
		// makeChangeWeaponForm.
		_partyManager.AddWeaponChangeList( card.idx, card.currentWeapon );
	}

	private void SaveWeaponLockChange( CardInfo card ) {
		// Queues the card's weapon and its weapon lock state in the manager.
		_partyManager.AddWeaponLockChangeList( card.idx, card.currentWeapon, card.lockedWeapon );
	}

	// パーティリセット(選択しているパーティのメンバー全員を外す
	private void ClearParty() {
        // A single member (IsReaderOnly) and a conquest party out on an expedition get a notice;
        // otherwise a yes/no confirmation is shown, with a red note for the normal main party.
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		CreateCommonDialog();
		string msg = string.Empty;
		string ok = string.Empty;
		string cancel = string.Empty;
		if( _panelPartyList.IsReaderOnly() ) {
			// リーダー一人だけ
			msg = "リーダーははずせません。\n";
			ok = "OK";
		}else if( _isConquestParty && DataManager.conquest.isExpeditionParty( _curPartyIdx ) ) {
			// 討伐隊で出撃中の隊
			msg = "出撃中の部隊は一括解除できません。\n";
			ok = "OK";
		}else{
			msg = "現在のパーティを全員はずします\n";
			if( _curPartyIdx == _partyManager.MainPartyIdx && ! _isConquestParty ) {
				msg += (NGUIFontColorTag.red + "※リーダーのみ、はずせません[-]\n");
			}
			msg += "\n";
			msg += "よろしいですか？";
			ok = "はい";
			cancel = "いいえ";
		}

		_panelCommon.SetCommonDialog( delegate(bool ret) {
										DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
										if( this == null ) return;	// シーンアウトしてたらなんもしない
										_panelCommon.Dismiss(true);
										_panelCommon = null;
										
										if( ret ) {
											SoundManager.GetSePlayer().PlaySE("SE_FIX");
											
											// If RemoveAllPartyMember returns false, the reset
											// button is greyed out.
											bool keepReaset = _panelPartyList.RemoveAllPartyMember();
											if( !keepReaset ) {
												// リセット出来なかったら消しておく
												_btnReset.isEnabled = false;
												_btnReset.UpdateColor( false, true );
												_txtReset.color = Color.gray;
											}
				
											SetPartyCostInfo();
											_panelPartyList.SetMainPartyTagState();
											
										}else{
											SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
											
										}
					
									}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancel.Length>0) ;
		// Only the confirmation case sets a cancel text, so only there is the last argument to
		// SetCommonDialog true.
		_panelCommon.SetOKButtonTxt( ok );
		_panelCommon.SetCancelButtonTxt( cancel );
	}

	// 対象パーティーグループのリセット
	private void ClearTargetParty( int partyIdx ) {
		// Called from the party menu. The target party becomes current first, because IsReaderOnly
		// reads the party list panel, which then shows the target.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		SelectPartyFromPartyIndex(partyIdx);
		SetTargetPartyCostInfo(partyIdx);
		_panelPartyList.SetTargetMainPartyTagState(partyIdx);
		_panelPartyList.CreatePartyList( partyIdx );

		string msg = string.Empty;
		string ok = string.Empty;
		string cancel = string.Empty;
		if( _panelPartyList.IsReaderOnly() ) {
			// リーダー一人だけ
			msg = "リーダーははずせません。\n";
			ok = "OK";
		}else if( _isConquestParty && DataManager.conquest.isExpeditionParty( partyIdx ) ) {
			// 討伐隊で出撃中の隊
			msg = "出撃中の部隊は一括解除できません。\n";
			ok = "OK";
		}
		// A dialog is shown only for the leader-only and expedition notices; otherwise the target
		// is cleared right away without confirmation.
		if( msg.Length > 0 ) {
			CreateCommonDialog();
			_panelCommon.SetCommonDialog( delegate(bool ret) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
				_panelCommon.Dismiss(true);
				_panelCommon = null;
				// Sends the party menu back to its top window; this depends on _panelPartyMenu
				// being open, as when called from the menu.
				_panelPartyMenu.setNextScene(PanelPartyMenu.WindowType.Top);
		        if( ret ) {
		            SoundManager.GetSePlayer().PlaySE("SE_FIX");

					bool keepReaset = _panelPartyList.RemoveAllTargetPartyMember(partyIdx);
					if( !keepReaset ) {
						// リセット出来なかったら消しておく
						_btnReset.isEnabled = false;
						_btnReset.UpdateColor( false, true );
						_txtReset.color = Color.gray;
					}

					SetTargetPartyCostInfo(partyIdx);
					_panelPartyList.SetTargetMainPartyTagState(partyIdx);
					_panelPartyList.CreatePartyList( partyIdx );

		        }else{
		            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		        }
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancel.Length>0) ;
			_panelCommon.SetOKButtonTxt( ok );
			_panelCommon.SetCancelButtonTxt( cancel );
		}else{
			// The direct path clears and redraws the target just as the dialog path does when
			// confirmed, then sends the menu back to its top window.
			_panelPartyList.CreatePartyList( partyIdx );
			bool keepReaset = _panelPartyList.RemoveAllTargetPartyMember(partyIdx);
			if( !keepReaset ) {
				// リセット出来なかったら消しておく
				_btnReset.isEnabled = false;
				_btnReset.UpdateColor( false, true );
				_txtReset.color = Color.gray;
			}
			SetTargetPartyCostInfo(partyIdx);
			_panelPartyList.SetTargetMainPartyTagState(partyIdx);
			_panelPartyList.CreatePartyList( partyIdx );
	        _panelPartyMenu.setNextScene(PanelPartyMenu.WindowType.Top);
		}
	}

	// 対象パーティーグループの上書きペースト
	private void PasteTargetParty( int[] partyIdx ) {
		// Called from the party menu with a two-element index array.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// PartyMenuCopy sends the source (copy base) first and the destination (the party
		// overwritten) second.
		int source = partyIdx[0];
		int dest = partyIdx[1];

		string msg = string.Empty;
		string ok = string.Empty;
		string cancel = string.Empty;
		msg = "上書きしました。";
		ok = "OK";

		// CopyPartyToTarget takes the destination first and the source second, the reverse of the
		// array order.
		bool isSuccess = _partyManager.CopyPartyToTarget(dest,source);
		// カレントタグを上書きしたらリスト更新
		if( _curPartyIdx == dest) {
			// Only when the overwritten party is the one being shown are its cost, tag and list
			// refreshed.
			SetTargetPartyCostInfo(dest);
			_panelPartyList.SetTargetMainPartyTagState(dest);
			_panelPartyList.CreatePartyList( dest );
		}
		// The confirmation and the menu's return to its top window happen only on success; a
		// failed copy shows nothing.
		if( isSuccess ) {
			CreateCommonDialog();
			_panelCommon.SetCommonDialog( delegate(bool ret) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
				_panelCommon.Dismiss(true);
				_panelCommon = null;
				_panelPartyMenu.setNextScene(PanelPartyMenu.WindowType.Top);
		        if( ret ) {
		            SoundManager.GetSePlayer().PlaySE("SE_FIX");

		        }else{
		            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		        }
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancel.Length>0) ;
			_panelCommon.SetOKButtonTxt( ok );
			_panelCommon.SetCancelButtonTxt( cancel );
		}
	}

	/// <summary>
	/// Any existing panel is deactivated and destroyed first, so each call starts from a newly
	/// created panel.
	/// </summary>
	private void CreateStrengthSelect( PanelStrengthItemSelect.StrengthItemUseType type ) {
		if(_panelStrengthSelect != null) {
			_panelStrengthSelect.gameObject.SetActive(false);
			NGUITools.Destroy(_panelStrengthSelect.gameObject);
			_panelStrengthSelect = null;
		}

		if( _panelStrengthSelect == null ) {
			GameObject strItemSelect = NGUITools.AddChild( _nullItemWindow, Resources.Load("2D/Prefab/Map/Panel_StrengthSelect") as GameObject );
			_panelStrengthSelect = strItemSelect.GetComponent<PanelStrengthItemSelect>();
		}
	}

	/// <summary>
	/// Only the MaxCostUp item type is offered from here.
	/// </summary>
	private void UseItem() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// 本来はボタンから種別を取るが、現在は強化アイテムの「コストアップ」しか使用不可な為
		// 無条件で設定している
		CreateStrengthSelect(PanelStrengthItemSelect.StrengthItemUseType.MaxCostUp);
		_panelStrengthSelect.Initialize( this.gameObject, PanelStrengthItemSelect.StrengthItemUseType.MaxCostUp, 1 );
		_panelStrengthSelect.BringIn();

		// The map button stays disabled until UseStrengthItem's server reply or
		// UseStrengthItemCancel turns it back on, which also blocks the back-key exit in Update.
		_btnMap.isEnabled = false;
	}

	/// <summary>
	/// The arcana menu is created on first tap and reused after that.
	/// </summary>
	private void OnTapMenuSwitch() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if(_arcanaMenu == null) {
			GameObject menu = NGUITools.AddChild( _arcanaMenuRoot, Resources.Load("2D/Prefab/Party/ArcanaMenu") as GameObject );
			_arcanaMenu = menu.GetComponent<ArcanaMenuWindow>();
			if( _arcanaMenu != null ){
				_arcanaMenu.Initialize( this.gameObject );
			}
		}

		if( _arcanaMenu != null ){
			// Partyに遷移(自己遷移)はボタンは非表示
			_arcanaMenu.SetButtonEnable(true);
			_arcanaMenu.SetButtonEnable(ArcanaMenuWindow.ButtonType.Party, false);
			_arcanaMenu.BringIn();
		}
	}

	/// <summary>
	/// Asks for confirmation before moving a card that belongs to another party, either as a member
	/// or as a supporter.
	/// </summary>
	private void WarningSwitch( CardListItem listItem ) {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		CreateCommonDialog();
		string msg = string.Empty;
		string ok = string.Empty;
		string cancel = string.Empty;

		// 設定しているメンバーであるか
		bool isSupporter = false;
		// A negative first element means the card is not a member of any party, so supporter slots
		// are checked next.
		int[] inPartyIdxList = _partyManager.getInPartyIdx( listItem.GetCharaID() );
		if( inPartyIdxList[0] < 0 ) {
			// パーティ所属ではないのでキズナアビリティが設定されているか
			inPartyIdxList = _partyManager.getInPartySupporterIdx( listItem.GetCharaID() );
			isSupporter = true;
		}

		// 大元のパーティ番号を保存
		int inPartyIdx = inPartyIdxList[0]+1;

		// キズナアビリティの場合　設定しているキャラクターとの接続状態を確認する
		PartyManager.MemberData supporterBase = _partyManager.GetOtherPartySupporterBase( _curPartyIdx, listItem.GetCharaID() );
		// The supporter wording is used only when the other party's base member was found;
		// otherwise the member wording is used.
		if( isSupporter && supporterBase != null ) {
			msg += (NGUIFontColorTag.red+ "第" + inPartyIdx + "部隊[-]の" + NGUIFontColorTag.blue + supporterBase._cardName + "[-]と\n" );
			msg += "絆を結んでいるキャラクターです。\n";
			msg += NGUIFontColorTag.blue + supporterBase._cardName + "[-]との設定が外れてしまいますが\n";
			msg += "よろしいですか？";
		}else{
			msg = "現在、" + NGUIFontColorTag.red + "第" + inPartyIdx + "部隊[-]に設定中です。\n";
			msg += "選択すると" + NGUIFontColorTag.red + "第" + inPartyIdx + "部隊[-]から外れてしまいますが\n";
			msg += "選択してもよろしいですか？";
		}

		ok = "はい";
		cancel = "いいえ";

		_panelCommon.SetCommonDialog( delegate(bool ret) {
										DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
										if( this == null ) return;	// シーンアウトしてたらなんもしない
										_panelCommon.Dismiss(true);
										_panelCommon = null;
				
										if( ret ) {
											SoundManager.GetSePlayer().PlaySE("SE_FIX");
											// On confirm, the card list moves either the supporter
											// or the member from the other party.
											if( isSupporter ){
												// キズナアビリティの切り替え処理
												_panelCardList.SwitchOtherPartySupporter(listItem);
											}else{
												_panelCardList.SwitchOtherPartyMember(listItem);
											}
										}else{
											SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					
										}
					
									}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancel.Length>0) ;
		_panelCommon.SetOKButtonTxt( ok );
		_panelCommon.SetCancelButtonTxt( cancel );
	}

	/// <summary>
	/// Reuses the current dialog if there is one; callers set _panelCommon to null after Dismiss,
	/// so the next call makes a new one.
	/// </summary>
	private void CreateCommonDialog() {
		// nullオブジェクトの下に生成する
		if( _panelCommon == null ) {
			GameObject commonDialog = NGUITools.AddChild( _nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			commonDialog.name = "Panel_Common";
			_panelCommon = commonDialog.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// Shared exit for Map, Go, Compose and Sell. Saves the current mode, waits in Wait with panel
	/// input frozen, checks the sub-only rule, then either changes sequence at once or sends the
	/// changes first.
	/// </summary>
	private void ExitSeqParty( string nextSeqName ) {
		// _tmpState is what both error callbacks restore, and they also unfreeze the panels.
		_tmpState = _state;
		_state = DispState.Wait;

		// 編集中のフラグを持っていない場合、コマンドの操作はできない
		_panelPartyList.SetUpdateState(false);
		_panelCardList.SetUpdateState(false);

		// 編集中のフラグを持っていない場合、編成されていないメンバーがいたらシーンを進めることができない
		if( _partyManager.GetSubMemberNum(_curPartyIdx) > 0 && _partyManager.GetPartyMemberNum(_curPartyIdx) == 0 ){
			// The same sub-only check as the party switches; here it cancels the exit and gives
			// control back.
			SequenceManager.SetErrorWindow( delegate(bool ret) {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
				_state = _tmpState;
				_panelPartyList.SetUpdateState(true);
				_panelCardList.SetUpdateState(true);

				// State戻し時にステータスを表示しを復帰
				if( _state == DispState.CharaInfo && _charaInfo != null ) {
					_charaInfo.ResetStaticData();
				}
			}, "出撃パーティが設定されていません。\nサブパーティのみを設定することはできません。", "OK" );
			return;
		}

		// Leaving for Compose or Sell drops the target party and the map's quest and helper
		// selection, and passes the conquest flag on to SeqCompose.
		if( nextSeqName == "Compose" || nextSeqName == "Sell" ){
			_targetPartyIdx = -1;
			SeqMap._selectedQuestId = -1;
			PanelHelperSelect._isHelperSelected = false;	// mapでの選択状態をクリアする
			SeqCompose._isConquestParty = _isConquestParty;
		}else if( _curPartyIdx >= 0 && _targetPartyIdx >= 0 ) {
			// When returning to a caller that passed a target, the target follows the party now
			// shown.
			_targetPartyIdx = _curPartyIdx;
		}
		// 冒険ステージからの遷移の場合、出撃しても帰ってくるのは冒険ステージ内
		// マップに戻る場合は、常に受けている選出隊は変わる

		bool isChanged    = _partyManager.IsFormationChanged();
		bool isLockChanged = _partyManager.IsLockMemberChanged();
		bool isWpLockChanged = _partyManager.IsLockWeaponChanged();
		// An empty string means there are no weapon changes to send.
		string weaponFormString = _partyManager.makeChangeWeaponForm();
		bool isSupporterChanged = false;
		// In conquest mode, the supporter change flag is read and cleared, and a change reported
		// by ResetSupporterMember is added to it; normal mode uses only ResetSupporterMember.
		if( _isConquestParty ) {
			isSupporterChanged = _partyManager.IsSupporterChanged();
			_partyManager.ClearChangedFlgSupporter();
			isSupporterChanged |= _partyManager.ResetSupporterMember();
		}else{
			isSupporterChanged = _partyManager.ResetSupporterMember();
		}
		// パーティ編成に変更がなかった場合は編成リクエストを送らず次へのシーケンス
		if( !isChanged && !isLockChanged && weaponFormString.Length == 0 && !isSupporterChanged ) {
			// With nothing to send, the sequence changes right away, and the conquest flag is
			// reset first.
			_isConquestParty = false;

			// まだトランジションが始まっていない事を想定して
			// 削除されずのこった戻り先を保持しているPrefabが
			// パーティに挿入されるのを防ぐ
			if( nextSeqName == "Sell") {
				// Sell has no sequence of its own; it opens Compose in Disposal mode.
				SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.Disposal;
				SequenceManager.ChangeSequence("Compose");
			}
			else {
				if (nextSeqName == "Compose") {
					SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
				}
				SequenceManager.ChangeSequence(nextSeqName);
			}
			// Max marks that a sequence change has been requested.
			_state = DispState.Max;
			return;
		}

		// The main party index is stored in PlayerPrefs under BattlePartyIdx and also sent with
		// the request.
		int partyIdx = _partyManager.MainPartyIdx;
		PlayerPrefs.SetInt( "BattlePartyIdx", partyIdx );

		SequenceManager.ShowProgressIcon( true );
		// Sends formation, locks, weapon data and the conquest flag in one request; the screen
		// stays in Wait until the reply.
		DataManager.accessor.setParties(
			delegate( DP_RESULT res ) {
				SequenceManager.ShowProgressIcon( false );
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない
				if( res == DP_RESULT.OK ) {
					// ローカルのデータを変更する
					if( ! _isConquestParty ){
						// The player's party info is updated locally only for normal parties,
						// using the arrays for the main party index.
						DataManager.user.player.UpdatePartyInfo( _partyManager.GetMainMemberArray( partyIdx ),
						                                         _partyManager.GetSubMemberArray( partyIdx ),
						                                         _partyManager.GetSupMainMemberArray( partyIdx ),
						                                         _partyManager.GetSupSubMemberArray( partyIdx ) );
					}

					// 編成成功
					_state = DispState.Max;
					if( nextSeqName == "Sell") {
						SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.Disposal;
						SequenceManager.ChangeSequence("Compose");
					}
					else {
						if (nextSeqName == "Compose") {
							SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
						}
						SequenceManager.ChangeSequence(nextSeqName);
					}
					// The conquest flag is cleared only after a successful save, so a failed
					// request keeps the screen in conquest mode.
					_isConquestParty = false;
				}else {
					// 編成失敗
					if( SequenceManager.IsTutorial() ) {
						// チュートリアル中の送信エラーはタイトルに戻す
						throw new Exception("ReturnToTitle");
					}
					// A generic network message that includes the numeric result; the specific
					// result codes below replace it with their own messages.
					string msg = "[D61900]ネットワークエラー[-]\nパーティの設定に失敗しました。\n再度設定してください。" +
							"\n(Err: " + (int)res + ")";
					if( res == DP_RESULT.ERR_CARD_NOT_HAVE_CARDS ) {
						// リーダーキャラクター以下の状態ではパーティを保存できない
						msg = "パーティの設定に失敗しました。\n\nメンバーを空っぽにすることはできません。\n再度設定してください。";
					}else if( res == DP_RESULT.ERR_SUPPORTER_NOT_ENOUGH_LV || res == DP_RESULT.ERR_SUPPORTER_NOT_OPEN ) {
						// ユーザーランクが足りない場合もしくは解放されていない場合
						msg = "パーティの設定に失敗しました。\n\n絆アビリティ機能が解放されていないため\n絆アビリティの設定をすることはできません。\n機能解放後、再度設定してください。";
					}else if( res == DP_RESULT.ERR_SUBJUGATION_DUPLICATE_OVER_PARTY ) {
						// 討伐戦で同一カードを複数編成
						msg = "パーティの設定に失敗しました。\n\n同一キャラクターが複数設定されているため\n討伐隊の設定をすることはできません。\n再度設定してください。";
					}else if( res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED ) {
						// 討伐戦が終わっている
						msg = "パーティの設定に失敗しました。\n\n討伐戦が終了しているため\n討伐隊の設定をすることはできません。\nホームへ戻ります。";
					}
					// Closing the error brings the screen back to its previous mode; a finished
					// conquest event instead goes to Map and clears the map's static values.
					SequenceManager.SetErrorWindow( delegate(bool r) {
							DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
							if( this == null ) return;	// シーンアウトしてたらなんもしない
							_state = _tmpState;
							_panelPartyList.SetUpdateState(true);
							_panelCardList.SetUpdateState(true);
							// State戻し時にステータスを表示しを復帰
							if( _state == DispState.CharaInfo && _charaInfo != null ) {
								_charaInfo.ResetStaticData();
							}
							if( res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED ) {
								// 出撃時に討伐戦が終了していた場合は画面遷移する
								SequenceManager.ChangeSequence("Map");
								SeqMap.ClearMapStaticValues();
							}
						}, msg, "OK" );
				}
			}, _partyManager.MainPartyIdx, _partyManager.setForm, _partyManager.setLocked, _partyManager.setUnlocked, weaponFormString, _isConquestParty );

	}

	/// <summary>
	/// The name is squeezed horizontally to fit. Width is taken as localScale.y times the printed
	/// width. Example: scale y 20 and printed width 6 give 120, which exceeds 90, so x becomes 20 ×
	/// 90 / 120 = 15; names that fit get x equal to y.
	/// </summary>
	private void SetPartySelectButton( PartyManager.PartyType type, int index ){
		string name = PartyManager.GetPartyName( type, index );
		_curPartyType[0].text = name;
		_curPartyType[1].text = name;

		// フォントサイズを設定する最大数（サイズ[px]×「全角数」が_maxNameWidthを超える場合はサイズを縮める
		Vector3 transform = _curPartyType[0].cachedTransform.localScale;
		Vector2 size = _curPartyType[0].font.CalculatePrintedSize( _curPartyType[0].text , true, UIFont.SymbolStyle.None);
		float curWidth = transform.y * size.x;
		if( curWidth > _maxNameWidth ) {
			transform.x = transform.y * (_maxNameWidth / curWidth);
		}else{
			transform.x = transform.y;
		}

		_curPartyType[0].cachedTransform.localScale = transform;
		_curPartyType[1].cachedTransform.localScale = transform;
	}

	// 対象チームの
	public void SetPartySelectButtonFromIndex( int index ){
		// Changes nothing unless the index is the party currently shown.
		if( _curPartyIdx != index ) {
			return;		// set target.
		}
		PartyManager.PartyType type = _isConquestParty ? PartyManager.PartyType.Conquest : PartyManager.PartyType.Normal;
		string name = PartyManager.GetPartyName( type, index );
		_curPartyType[0].text = name;
		_curPartyType[1].text = name;

		// フォントサイズを設定する最大数（サイズ[px]×「全角数」が_maxNameWidthを超える場合はサイズを縮める
		Vector3 transform = _curPartyType[0].cachedTransform.localScale;
		Vector2 size = _curPartyType[0].font.CalculatePrintedSize( _curPartyType[0].text , true, UIFont.SymbolStyle.None);
		float curWidth = transform.y * size.x;
		if( curWidth > _maxNameWidth ) {
			transform.x = transform.y * (_maxNameWidth / curWidth);
		}else{
			transform.x = transform.y;
		}

		_curPartyType[0].cachedTransform.localScale = transform;
		_curPartyType[1].cachedTransform.localScale = transform;
	}

	// 強化アイテム使用
	private void UseStrengthItem( StrengthItem item ) {
		// The progress icon stays up until the server replies.
		SequenceManager.ShowProgressIcon(true);

		// itemIDを渡して使用系を呼ぶ
		DataManager.accessor.useItem( delegate( DP_RESULT res ) {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) return;	// シーンアウトしてたらなんもしない

				// The map button comes back on whatever the result, ending the block that UseItem
				// set.
				_btnMap.isEnabled = true;

				if( res == DP_RESULT.OK ) {
					//　アイテム使用成功

					// 常設物なら、Max個数を再設定。カード再生
					if( _panelCardList != null ) {
						// On success, the maximum cost is read again, and the cost display, card
						// states and any open party menu are updated to match.
						_maxPartyCost = DataManager.user.player.nowMaxCost();
						SetPartyCostInfo();
						_panelCardList.ResetCardState();

						// メニュー回りもリセットする
						if( _panelPartyMenu != null ) {
							_panelPartyMenu.SetMaxCost();
						}
					}
				}else{
					// アイテム使用材料が足りないなどは、ここでは弾かない
				}
			}, item.GetItemId(), 0);
	}

	/// <summary>
	/// Closing the item window without using an item also turns the map button back on.
	/// </summary>
	private void UseStrengthItemCancel() {
		_btnMap.isEnabled = true;
	}



	/////////////////////////////////////////////////////////
	//アルカナメニュー
	private void OnTapButton_Party() {
		// Party is the current screen, so this just closes the arcana menu.
		if( _arcanaMenu != null ){
			_arcanaMenu.Dismiss();
		}
	}

	/// <summary>
	/// Arcana menu entry that leaves for Compose through ExitSeqParty.
	/// </summary>
	private void OnTapButton_Compose() {
		ExitSeqParty("Compose");
	}

	/// <summary>
	/// Arcana menu entry that leaves for Compose in Disposal mode through ExitSeqParty.
	/// </summary>
	private void OnTapButton_Sell() {
		ExitSeqParty("Sell");
	}

	// ユーザーアイテムウィンドウ表示中
	public bool IsOpenUseItemWindow() {
		// False when no item panel has been created yet.
		if(_panelStrengthSelect != null && !_panelStrengthSelect.IsClose()) {
			return true;
		}
		return false;
	}
	public bool IsOpenUseItemConfirmWindow() {
		// False when no item panel exists; otherwise it reports whether the panel's confirmation
		// window is open.
		if(_panelStrengthSelect != null && _panelStrengthSelect.IsConfirmWindowOpen()) {
			return true;
		}
		return false;
	}


	#endregion

}
