/*
 * Runs the party check panel shown before a battle. Initialize fills the quest header, preloads
 * icon textures for every form's members and the helper, and creates one PartyCheckItem per usable
 * form. BringIn then picks the starting form, lays the items out around it and shows the first
 * warning that blocks starting. Drags and arrow taps call FlickPartyList, which picks the next or
 * previous item, wraps at the ends and starts a slide; Update advances that slide every frame
 * through ListAnimation until the items snap to cell positions. _listIdx maps a form number to a
 * position in _partyCheckItems, while _curPartyIdx holds the form number, so the two must stay in
 * step. Button presses are reported to the parent object with SendMessage, and warnings,
 * item-target mode and closing each turn the same set of buttons on or off.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PanelPartyCheck : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of one slide between neighbouring cells. ListAnimation moves the items by
	/// _targetTrans * deltaTime / _slideTime each frame, so at 60 fps with a 300-wide cell each
	/// step is about 300 * 0.0167 / 0.222 ≈ 22.5 units.
	/// </summary>
	private const float _slideTime = 0.222222f;
	public SpringPanel _springPanel;
	public UIGrid _gridPartyItems;
	public UILabel _titleLabel;
	public UITweener _tweener;
	public UILabel _startLabel;
	public UIButton _startButton;
	public UIButton _backButton;
	public UIButton _partyButton;
	public UIButton _itemButton;
	public UIImageButton _recordButton;
	public UILabel _itemButtonTxt;
	public UISlicedSprite _itemButtonBase;
	public UnityEngine.GameObject _nullQuestInfo;
	public UITexture _questIcon;
	public TweenScale _tweenText;
	public UnityEngine.GameObject _nullLv;
	public UILabel _txtQuestName;
	public UILabel _txtQuestLv;
	public UILabel _txtField;
	public UILabel _txtEdit;
	public UILabel _txtRecord;
	public UISprite _QuestLvSprite;
	/// <summary>
	/// Both arrow arrays are read at indexes 0 and 1 directly, so each must hold at least two
	/// objects.
	/// </summary>
	public UnityEngine.GameObject[] _arrowLeft;
	public UnityEngine.GameObject[] _arrowRight;
	
	public PanelPartyWarning _panelPartyWarning;
	
	// Private Fields.
	private List<PartyCheckItem> _partyCheckItems;
	/// <summary>
	/// Receives OnClickPartyDecide, OnClickPartyCancel and OnClickUseItem through SendMessage. It
	/// is set only in Initialize, so those handlers need Initialize to have run first.
	/// </summary>
	private UnityEngine.GameObject _parent;
	/// <summary>
	/// Grid cell width read from the UIGrid. FlickPartyList uses it both as the slide distance and
	/// as the offset for the item it wraps around.
	/// </summary>
	private float cellSizeX;
	/// <summary>
	/// Maps a form number to an index in _partyCheckItems, or to -1 when Initialize made no item
	/// for that form. Awake sizes it to PartyManager._maxPartySetNum and Initialize writes one
	/// entry per player form, so the form count must not exceed that size.
	/// </summary>
	private int[] _listIdx;
	/// <summary>
	/// This is a form number, not a list position; go through _listIdx before indexing
	/// _partyCheckItems.
	/// </summary>
	private int _curPartyIdx;    // 現在のパーティ番号
	/// <summary>
	/// Set when a drag begins on the InfoPanel collider and cleared as soon as one flick fires, so
	/// a single drag moves the list by at most one cell.
	/// </summary>
	private bool _enableFlick;
	private Vector2 _flickStartPos;
	/// <summary>
	/// While true, drags and arrow taps are ignored. It is set while a decision, cancel, close or
	/// item-target choice is pending.
	/// </summary>
	private bool _disableInput;

	/// <summary>
	/// Entry limit of the selected quest, or null. When it is set, an item that fails
	/// IsLimitEntryOK shows the limit warning and blocks starting.
	/// </summary>
	private LimitBattleData _limitEntry;
	/// <summary>
	/// Switches between 0 and 1 in TweenTxt: 0 shows the level block and 1 shows the field name.
	/// </summary>
	private int _curTxtIdx;
	private QuestDigest _selectedQuest;
	/// <summary>
	/// True while the player picks which member receives _useItem. selectUseItem checks it to
	/// choose between leaving that mode and asking the parent to open item use.
	/// </summary>
	private bool _selectTarget;
	private StrengthItem _useItem;
	/// <summary>
	/// Set by Initialize when a conquest is passed. It switches the form source to
	/// DataManager.conquest, keeps empty forms as items, and changes the start label and the
	/// warning checks.
	/// </summary>
	private bool _isConquestParty = false;
	
	// 録画用
	private enum RecordType
	{
		RecordTypeOFF = 0,
		RecordTypeON
	}
	
	private readonly Color _colorRed = new Color(0.81f, 0.22f, 0.13f, 1.0f);
	private readonly string _recordButtonOffName = "com_button_record_01";
	private readonly string _recordButtonOnName = "com_button_record_02";
	/// <summary>
	/// The panel's own record toggle. Update turns it back to OFF through OnTapRecord when the
	/// recorder reports that it was cancelled or never started.
	/// </summary>
	private PanelPartyCheck.RecordType _recordType= PanelPartyCheck.RecordType.RecordTypeOFF;
	/// <summary>
	/// These three options are copied from the record dialog in RecordStart and read back through
	/// isRecFull, isRecExceptStory and isRecWithCommentary.
	/// </summary>
	private bool _isFullRecord = false;
	private bool _isExceptStory = false;
	private bool _isCommentary = false;
	/// <summary>
	/// Parent object for dialogs. It is found by name the first time it is needed and then reused.
	/// </summary>
	private UnityEngine.GameObject _nullCommonDialog;
	private PanelCommonDialog _commonDialog;
	/// <summary>
	/// Created on demand in OnTapRecord. RecordStart and RecordCancel clear it after dismissing the
	/// dialog.
	/// </summary>
	private PanelRecordSetting _recordSettingDialog;		// ダイアログ
	private RecWrapper _recWrapper;
	
	// Awakeメソッド.
	void Awake(){
		// Resets all per-show state. Initialize must run before the first Update, because Update
		// indexes _partyCheckItems through _listIdx and the list is empty until then.
		gameObject.SetActive(true);
		
		_parent = null;
		_partyCheckItems = new List<PartyCheckItem>(PartyManager._maxPartySetNum);
		_curPartyIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
		// No slide is pending, and a _warpIdx of -1 means no item is being wrapped to the other
		// end.
		_targetTrans = 0;
		_lateTrans = 0;
		_warpIdx = -1;
		_selectedQuest = null;
		_disableInput = false;
		_selectTarget = false;
		_isFullRecord = false;
		_isExceptStory = false;
		_isCommentary = false;
		_listIdx = new int[PartyManager._maxPartySetNum];
		
		// The tutorial hides the party edit button. Other code only turns that button's isEnabled
		// on or off while the button is active.
		if( SequenceManager.IsTutorial() ){
			_partyButton.cachedGameObject.SetActive(false);
		} else {
			_partyButton.cachedGameObject.SetActive(true);
		}
		
		// 録画用情報生成.
		_recWrapper = DataManager.record.getRecWrapper();
		_recordType = PanelPartyCheck.RecordType.RecordTypeOFF;
		
		// _isFix being true means no slide is running. In that state ListAnimation reapplies
		// SetFocus every frame and FlickPartyList is allowed to start a new slide.
		_isFix = true;
		
		// パーティ警告ウィンドウ非表示.
		_panelPartyWarning.Hide();
		_limitEntry = null;
	}

	void OnEnable()
	{
		// The drag handlers are attached here and removed in OnDisable, so they only receive drag
		// events while the panel is enabled.
		FingerGestures.OnFingerDragBegin += PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += PartyCheck_OnFingerDragMove;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= PartyCheck_OnFingerDragMove;
	}
	
	void Update ()
	{
		// The Android back key only acts during item-target mode, with no common dialog open and
		// no member selected for an EXP item. It then leaves target mode and plays the cancel
		// sound.
		if (SequenceManager.IsAndroidBack () && !SequenceManager.GetBlockFlag ()) {
			if (gameObject.activeSelf && _selectTarget && _commonDialog == null && !isSelectExpItem ()) {
				selectUseItem (true);
			}
		}

		// The focused item shows its EXP-up info only while it is within 90 units of the centre,
		// measured as the spring panel offset plus the item's x. Outside that range, for example
		// mid-slide, the info is hidden on every item.
		if( _springPanel.cachedTransform.localPosition.x 
			+ _partyCheckItems[_listIdx[_curPartyIdx]].transform.localPosition.x > -90
			&& _springPanel.cachedTransform.localPosition.x 
			+ _partyCheckItems[_listIdx[_curPartyIdx]].transform.localPosition.x < 90 ){
			_partyCheckItems[_listIdx[_curPartyIdx]].setDispExpUpInfo(true);
		} else {
			for( int i = 0; i < _partyCheckItems.Count; i ++ ){
				_partyCheckItems[i].setDispExpUpInfo(false);
			}
		}

		// 回復薬関連処理.
		int itemNum = DataManager.user.player.GetItemNum( ItemCode.ATK_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.DEF_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.SPD_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.EXP_UP_01 );
		// Stamina items count toward the item button only in the cover event area. The button
		// stays visible while any counted item is held.
		if( SeqMap.isCoverEventArea ){
			itemNum += DataManager.user.player.GetItemNum( ItemCode.STAMINA_02 );
		}
		if( itemNum > 0 ){
			_itemButton.cachedGameObject.SetActive(true);
		} else {
			_itemButton.cachedGameObject.SetActive(false);
		}
		
		// 録画終了.
		if( _recordType == PanelPartyCheck.RecordType.RecordTypeON ){
			// When recording ended or was cancelled elsewhere, the ON branch of OnTapRecord sets
			// the button back to OFF and stops the recorder if it is still running.
			if( DataManager.record.isCanceled || !DataManager.record.isStarted ){
				OnTapRecord();
			}
		}
		
		// Advances or settles the slide started by FlickPartyList, so a flick only completes if
		// this runs every frame.
		ListAnimation ();
	}

	
	
	// PanelPartyCheckを初期化、パーティ画面の破棄.
	public void Initialize(MapTextureManager texManager, UnityEngine.GameObject parent, QuestDigest selectedQuest, BossParam selectedRaid, ConquestParam selectedConquest, UzuSelectedInfo selectedUzu, FixedHelperData spGuestData = null )
	{
		// Call once before BringIn. The header block below runs only when some quest source is
		// given; the form loop after it always builds the items.
		_parent = parent;
		_selectedQuest = selectedQuest;
		// Any non-null conquest switches the whole panel to conquest forms and labels.
		if (selectedConquest != null) {
			_isConquestParty = true;
		}
		_titleLabel.text = "パーティ確認";
		_txtEdit.text = "パーティ編成";
		
		// スフォギルドの情報.
		TotalWarTargetInfo twtInfo = null;
		// The guild target is looked up from the client's selected target id, but only when target
		// data exists. A found target counts as a quest source below.
		if( DataManager.totalwar.targetdata != null ){
			int targetID = DataManager.totalwar.clientData.selected_target_id;
			twtInfo = DataManager.totalwar.targetdata.getTargetInfo( targetID );
		}
		
		// クエストパネル.
		if (selectedQuest != null || selectedRaid != null || selectedConquest != null || twtInfo != null || selectedUzu != null ) {
			_nullQuestInfo.SetActive (true);
			UnityEngine.Texture2D icon = texManager.GetSelectedQuestIcon();
			// A missing icon or the blank placeholder icon hides the icon instead of drawing it.
			if( icon != null && icon.name != "cha_2d_icon_Blank" ){
				_questIcon.enabled = true;
				_questIcon.mainTexture = icon;
				_questIcon.MarkAsChangedLite();
			} else {
				_questIcon.enabled = false;
			}
			// bgName stays empty for raids, and when no stage background resolves. An empty name
			// later turns the text tween off.
			string bgName = string.Empty;
			// レイド.
			if( selectedRaid != null ){
				// Because of the else-if order, a raid takes priority over every other source. An
				// angry raid gets a name prefix and later hides the level block.
				if( selectedRaid.anger_flg ){
					_txtQuestName.text = "暴走" + selectedRaid.name;
				} else {
					_txtQuestName.text = selectedRaid.name;
				}
				_txtQuestLv.text = selectedRaid.lv.ToString();
			}
			// 進行度.
			else if( selectedConquest != null ){
				_txtQuestName.text = selectedConquest.name;
				_txtQuestLv.text = selectedConquest.level.ToString();
				bgName = DataManager.battleinfo.GetBgName( selectedConquest.bg );
				_questIcon.enabled = false;
			}
			// スフォギルド.
			else if( twtInfo != null ){
				// Indexed by twtInfo.difficulty, which must be 0 to 4. Values 0 to 3 give a tier
				// name and 4 gives an empty suffix.
				string[] difficultyStr = new string[]{
					"初級", "中級", "上級", "超上級", string.Empty,
				};
				_txtQuestName.text = "戦士ギルドからの依頼・" 
									+ difficultyStr[twtInfo.difficulty];
				_txtQuestLv.text = twtInfo.level.ToString();
				bgName = DataManager.battleinfo.GetBgName( twtInfo.bg );
				_questIcon.enabled = false;
			} 
			// その他.
			else if( selectedQuest != null ){
				// Route quests show a fixed name and no icon.
				if( selectedQuest.kind == QuestKind.Route ){
					_txtQuestName.text = "ルートバトル";
					_questIcon.enabled = false;
				} else {
					_txtQuestName.text = selectedQuest.name;
				}
				_txtQuestLv.text = selectedQuest.difficulty.ToString();
				// The background comes from bg_list at the current step. This only happens when
				// stepCurrent is non-negative and within the list.
				if( selectedQuest.stepCurrent >= 0 && selectedQuest.bg_list != null ){
					int idx = selectedQuest.stepCurrent;
					if( idx < selectedQuest.bg_list.Length ){
						bgName = DataManager.battleinfo.GetBgName( selectedQuest.bg_list[idx] );
					}
				}
			}
			// 渦
			else if( selectedUzu != null ){
				_txtQuestName.text = selectedUzu._questName;
				
				// Difficulty and background stay 0 if the master content or the stage is not
				// found.
				int difficulty = 0;
				int bg = 0;
				UzuMasterContentData masterContentData = DataManager.Uzu.GetMasterContent( selectedUzu._uzuId, selectedUzu._scheduleId );
				if( masterContentData != null ){
					UzuMasterStage masterStage = masterContentData.GetMasterStage( selectedUzu._stageNo );
					if( masterStage != null ){
						difficulty = masterStage.difficulty;
						bg = masterStage.bg;
					}
				}
				
				_txtQuestLv.text = difficulty.ToString();
				// Lv100以上の場合色を変更する.
				if( difficulty >= 100 ){
					// A level of 100 or more turns both the level text outline and its sprite red.
					_txtQuestLv.effectColor = new Color( 1f, 0f, 0f, 1f );
					_QuestLvSprite.color = new Color( 1f, 0f, 0f, 1f );	
				}
				
				bgName = DataManager.battleinfo.GetBgName( bg );
            }

			// クエスト名を変わらせる.
			Vector2 size = _txtQuestName.font.CalculatePrintedSize( 
				_txtQuestName.text, true, UIFont.SymbolStyle.None);
			// Fits the name into 320 units by shrinking only the x scale. With a y scale of 1 and
			// a printed width of 400, makeX is 400, so x becomes 1 * 320 / 400 = 0.8. Widths up to
			// 320 reset x to match y.
			Vector3 localScale = _txtQuestName.cachedTransform.localScale;
			float makeX = localScale.y * size.x;
			if( makeX > 320 ){
				localScale.x = localScale.y * ( 320.0f / makeX );
			}else{
				localScale.x = localScale.y;
			}
			_txtQuestName.cachedTransform.localScale = localScale;
			
			_txtField.text = bgName;
			if( selectedRaid != null && selectedRaid.anger_flg ){
				_nullLv.SetActive(false);
			}else{
				_nullLv.SetActive(true);
			}
			_txtField.cachedGameObject.SetActive(false);
			// The panel starts on the level view; TweenTxt later switches between the level and
			// the field name.
			_curTxtIdx = 0;
			
			// テキストtween.
			if( bgName.Length > 0 ){
				// With a field name, the scale tween starts after a 2 second delay and TweenTxt
				// keeps alternating the views. Without a field name the tween stays off and the
				// level stays shown.
				_tweenText.enabled = true;
				_tweenText.ResetForward();
				_tweenText.delay = 2;
				_tweenText.Play(true);
			} else {
				_tweenText.enabled = false;
			}
			
			// 参加可能レベル関連.
			_limitEntry = null;
			// Only a normal quest can carry an entry limit.
			if (selectedQuest != null && selectedQuest.entry_limited != null) {
				_limitEntry = selectedQuest.entry_limited;
			}
		} else {
			_nullQuestInfo.SetActive (false);
		}

		//----------------------------
		// ここより下はFormIndexが変わる処理のみ
		//
		// サポーターの取得
		bool supporterOpenStatus = PartyManager.IsSupporterSkillOpen();
		// Only the starting capacity; the id lists grow past 7 when needed.
		int maxCards = 7;
		var ids = new List<int>( maxCards );
		var sup_ids = new List<int>( maxCards );
		
		// The loop runs once per player form, even in conquest mode, where the forms themselves
		// come from the conquest data.
		int formSize = DataManager.user.player.forms.Length;
		
		int[] partyMemberNum = new int[ formSize ];
		PartyForm partyForm = null;
		CardInfo cardInfo = null;
		CardInfo supCardInfo = null;
		int strID = -1;
		int supID = -1;

		// Collects unique card IDs of all members in all forms for icon preloading, and counts the
		// main members of each form. Sub members are not counted, so a form with only sub members
		// counts as empty.
		for( int i = 0; i < formSize; ++i ) {
			if( _isConquestParty ){
				partyForm = DataManager.conquest.GetPartyForm( i );
			}else{
				partyForm = DataManager.user.player.GetPartyForm( i );
			}
			partyMemberNum[ i ] = 0;

			// main
			for( int j=0; j < partyForm.mainForm.Length; ++j ) {
				// A negative slot value marks an empty slot.
				if( partyForm.mainForm[ j ] < 0 ) {
					continue;
				}

				// card インデックスからユニークIDを取得
				cardInfo = DataManager.user.player.GetCardInfoByIndex( partyForm.mainForm[ j ] );
				if( cardInfo != null ) { 
					strID = cardInfo.ID;
					if( ! ids.Contains( strID ) ) {
						ids.Add( strID );
					}
				}
				// sup
				if( supporterOpenStatus ) {
					// The supporter slot is read with the same index j as its main slot, so
					// supMainForm must be at least as long as mainForm. Supporter IDs of 0 or less
					// are skipped.
					supCardInfo = DataManager.user.player.GetCardInfoByIndex( partyForm.supMainForm[ j ] );
					if( supCardInfo != null ) {
						supID = supCardInfo.ID;
						if( supID > 0 && ! sup_ids.Contains( supID ) ) {
							sup_ids.Add( supID );
						}
					}
				}
				// Counted whenever the slot index is non-negative, even when the card lookup
				// returned null.
				partyMemberNum[ i ]++;
			}
			// sub
			for( int j=0; j < partyForm.subForm.Length; ++j ) {
				if( partyForm.subForm[ j ] < 0 ) {
					continue;
				}
				// card インデックスからユニークIDを取得
				cardInfo = DataManager.user.player.GetCardInfoByIndex( partyForm.subForm[ j ] );
				if( cardInfo != null ) { 
					strID = cardInfo.ID;
					if( ! ids.Contains( strID ) ) {
						ids.Add( strID );
					}
				}
				// sup
				if( supporterOpenStatus ) {
					supCardInfo = DataManager.user.player.GetCardInfoByIndex( partyForm.supSubForm[ j ] );
					if( supCardInfo != null ) {
						supID = supCardInfo.ID;
						if( supID > 0 && ! sup_ids.Contains( supID ) ) {
							sup_ids.Add( supID );
						}
					}
				}
			}
		}

		// ヘルパーはパーティに関わらず必ずいるので追加
		// イベントクエのガチャガチャによるギミック
		int helper_cid = -1;
		int helper_sup_cid = -1;
		// A fixed helper from spGuestData takes priority over the selected helper, so spGuestData
		// must be non-null when the quest has a fixed helper. The choice is stored in
		// DataManager.quest.curFixHelper, which is cleared in the other cases. A fixed helper adds
		// no supporter ID.
		if( selectedQuest != null && selectedQuest.isExistFixedHelper ){
			FixedHelperData f = spGuestData;
			helper_cid = f.cid;
			DataManager.quest.curFixHelper = spGuestData;
		} else if ( DataManager.battle.selectedHelper != null ){
			helper_cid = DataManager.battle.selectedHelper.card.ID;
			helper_sup_cid = DataManager.battle.selectedHelper.sup_cid;
			DataManager.quest.curFixHelper = null;
		} else {
			DataManager.quest.curFixHelper = null;
		}
		// Helper IDs of 0 or less, including the -1 default, are not added.
		if ( helper_cid > 0 && ! ids.Contains( helper_cid ) ) {
			ids.Add( helper_cid );
		}
		if ( helper_sup_cid > 0 && ! sup_ids.Contains( helper_sup_cid ) ) {
			sup_ids.Add( helper_sup_cid );
		}
		// Textures loaded earlier are released first. Long icons are then built for the members
		// and the helper, and square icons for supporters only when there is at least one
		// supporter.
		texManager.UnloadResources();
		texManager.CreateLongIconTextures( ids );
		
		if ( sup_ids != null && sup_ids.Count > 0 ) {
			texManager.CreateIconTextures( sup_ids, null, false );
		}
		//------------------------
		
		// パーティアイテムの生成.
		UnityEngine.GameObject obj = null;
		PartyCheckItem script = null;
		int validCount = 0;
		bool isFieldSkill = false;
		// Field skills apply when the current step's field_type entry is positive, or anywhere in
		// the total-war town.
		if( selectedQuest != null 
			&& selectedQuest.field_type != null
			&& selectedQuest.stepCurrent >= 0 
			&& selectedQuest.field_type.Length > selectedQuest.stepCurrent 
			&& selectedQuest.field_type[selectedQuest.stepCurrent] > 0 ){
			isFieldSkill = true;
		}
		if( SeqMap.isTotalWarTown ){
			isFieldSkill = true;
		}
		cellSizeX = _gridPartyItems.cellWidth;
		UnityEngine.GameObject parentObj = _gridPartyItems.gameObject;
		// The prefab is loaded once and then instantiated once per form.
		UnityEngine.GameObject prefab = Resources.Load( "2D/Prefab/Map/PartyCheckItem" ) as GameObject;
		for( int i = 0; i < formSize; ++i ) {
			// デッキ初回未作成対策 カードが選べない場合は生成しない
			if( partyMemberNum[ i ] == 0 && ! _isConquestParty ) {
				// Outside conquest mode, a form with no main members gets no item and a -1 in
				// _listIdx. Conquest mode keeps every form, so each one can show its own warning.
				_listIdx[ i ] = -1;
				continue;
			}
			
			obj = NGUITools.AddChild( parentObj, prefab );
			obj.name = "PartySelItem_" + i;
			script = obj.GetComponent<PartyCheckItem>();
			// Each item gets the panel object, its form number, the helper and the entry limit.
			// Fixed-helper quests pass spGuestData instead of the selected helper.
			if( selectedQuest != null && selectedQuest.isExistFixedHelper ){
				script.Initialize( this.gameObject, texManager, i, spGuestData, selectedQuest.entry_limited, isFieldSkill, _isConquestParty );
			}else{
				LimitBattleData limitedData = null;
				if (selectedQuest != null && selectedQuest.entry_limited != null) {
					limitedData = selectedQuest.entry_limited;
				}
				script.Initialize( this.gameObject, texManager, i, DataManager.battle.selectedHelper, limitedData, isFieldSkill, _isConquestParty );
			}
			_partyCheckItems.Add( script );
			// An item's list position equals the number of items created before it, so
			// _partyCheckItems follows form order and skips forms that got no item.
			_listIdx[ i ] = validCount;
			validCount ++;
		}
		_gridPartyItems.Reposition();
		cellSizeX = _gridPartyItems.cellWidth;
		
		// With only one item the list cannot move, so both pairs of arrows are hidden.
		if( _partyCheckItems.Count == 1 ){
			for( int i = 0; i < 2; i ++ ){
				_arrowLeft[i].SetActive(false);
				_arrowRight[i].SetActive(false);
			}
		}

		// 遠征.
		if( _isConquestParty ){
			// A fullAttack value of 1 selects the full-attack label with a yellow tint and a red
			// outline; any other value uses the normal colours.
			if( DataManager.conquest.fullAttack == 1 ){
				_startLabel.text = "全力で攻略！";
			    _startLabel.color = new Color (0.84f, 1f, 0.16f, 0.89f);
				_startLabel.effectColor = new Color (0.65f, 0f, 0f, 1f);
			}else{
				_startLabel.text = "攻略開始！";
			    _startLabel.color = new Color (1f, 1f, 1f, 0.89f);
				_startLabel.effectColor = new Color (0f, 0.39f, 0.29f, 1f);
			}
		}else{
			_startLabel.text = "始める！";
		    _startLabel.color = new Color (1f, 1f, 1f, 0.89f);
			_startLabel.effectColor = new Color (0f, 0.39f, 0.29f, 1f);
		}

		if( SequenceManager.IsTutorial() ){
			// NOTICE:チュートリアルでは録画ボタンを非表示.
			_recordButton.gameObject.SetActive(false);
		}
		else {
			// 録画ボタン表示.
			int enable = PlayerPrefs.GetInt("RecordEnabled");
			// The stored preference must be 0 or 1, and 0 is also what an unset key returns; any
			// other value hides the record button. The button is also hidden when the recorder
			// reports no support.
			if( enable == 1 || enable == 0 ){
				// 録画サポートチェック.
				if( !_recWrapper.IsSupported() ){
					_recordButton.gameObject.SetActive(false);
				}
				else{
					_recordButton.gameObject.SetActive(true);
					// すでに録画中だった場合は録画ボタンを押下状態にしておく.
					if( DataManager.record.isStarted && !DataManager.record.isCanceled ){
						// 初回さわってデフォルトスプライトにしてからもろもろ.
						_recordButton.isEnabled = false;
						// The sprite names are changed between disabling and re-enabling the
						// button, the same sequence that OnTapRecord and RecordStart use.
						_recordButton.normalSprite = _recordButtonOnName;
						_recordButton.hoverSprite = _recordButtonOnName;
						_recordButton.pressedSprite = _recordButtonOnName;
						_recordButton.isEnabled = true;
						
						_txtRecord.text = "録画\nON";
						// Shows a recording that is already running. If that recording ends,
						// Update switches the button back off.
						_recordType = PanelPartyCheck.RecordType.RecordTypeON;
					}
					else {
						// 初回さわってデフォルトスプライトにしてからもろもろ.
						_recordButton.isEnabled = false;
						_recordButton.normalSprite = _recordButtonOffName;
						_recordButton.hoverSprite = _recordButtonOffName;
						_recordButton.pressedSprite = _recordButtonOffName;
						_recordButton.isEnabled = true;
						
						_txtRecord.text = "録画\nOFF";
						_recordType = PanelPartyCheck.RecordType.RecordTypeOFF;
					}
				}
			} else {
				_recordButton.gameObject.SetActive(false);
			}
		}

		// Initialize leaves the focus on form 0; BringIn chooses the real starting form.
		_curPartyIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;	
	}
	
	
	// PanelPartyCheckを表示.
	public void BringIn()
	{
		// Must run after Initialize. It picks the starting form, places the items and sets up the
		// warnings.
		gameObject.SetActive (true);
		if( _isConquestParty ) {
			SetupConquestPartySelect();
		} else {
			SetupPartySelect();
		}
		
		// 回復薬表示.
		int itemNum = DataManager.user.player.GetItemNum( ItemCode.ATK_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.DEF_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.SPD_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.EXP_UP_01 );
		// Unlike Update, this count leaves out stamina items; Update corrects the button's
		// visibility on the next frame.
		if( itemNum > 0 ){
			_itemButton.cachedGameObject.SetActive(true);
		} else {
			_itemButton.cachedGameObject.SetActive(false);
		}

		// Plays the show tween forward. TweenEventReceiver treats a forward finish as shown and a
		// reverse finish as closed.
		_tweener.Play (true);
		// Every button is enabled first, and the warning checks below may turn start, item and
		// record off again.
		_startButton.isEnabled = true;
		_backButton.isEnabled = true;
		_itemButton.isEnabled = true;
		_recordButton.isEnabled = true;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = true;
		}
		_disableInput = false;
		
		// Assumes _listIdx for _curPartyIdx is valid. If SetupPartySelect had to fall back,
		// _curPartyIdx is moved to the form of the item that is focused.
		int listIdx = _listIdx[_curPartyIdx];
		// Only the first failing check is shown, in this order: entry limit, conquest party in
		// another field, conquest member away, empty conquest party, search, cost. Only the final
		// else hides the warning and enables the buttons.
		if( _limitEntry != null && ! _partyCheckItems[listIdx].IsLimitEntryOK() ) {
			SetLimitWarning(true);
		}
		else if ( _isConquestParty && DataManager.conquest.isExpeditionOtherField( _curPartyIdx ) ) {
			SetConquestWarning(true, ConquestWarningType.ExpeditionParty);
		}
		else if ( _isConquestParty && DataManager.conquest.isExpenditionPartyMember( _curPartyIdx ) ) {
			SetConquestWarning(true, ConquestWarningType.ExpeditionMember);
		}
		else if ( _isConquestParty && ! DataManager.conquest.GetPartyForm( _curPartyIdx ).isEnable ) {
			SetConquestWarning(true, ConquestWarningType.EmptyParty);
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else if ( ! _partyCheckItems[listIdx].IsSearchEntryOK() ) {
			SetSearchWarning(true);
		}
		else if ( ! _partyCheckItems[listIdx].IsCostEntryOK() ) {
			SetCostWarning(true);
		} else {
			SetLimitWarning(false);
			SetConquestWarning(false, ConquestWarningType.ExpeditionParty);
			SetCostWarning(false);
			SetSearchWarning(false);
		}
		ClientData.BattleType btype = DataManager.clientData.battleType;
		// In Uzu battles the item button is turned off after the warning checks, whatever state
		// they left it in.
		if( btype == ClientData.BattleType.Uzu ){
			_itemButton.isEnabled = false;
		}
	}
	
	
	// PanelPartyCheckを非表示.
	public void Dismiss()
	{
		// Returns at once when the tween is not playing forward, so repeated calls do nothing. The
		// reverse finish then destroys the panel in TweenEventReceiver.
		if (_tweener.direction != AnimationOrTween.Direction.Forward) return;
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		_itemButton.isEnabled = false;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		// Clears the form handed back from the party editor, so the next open reads the saved
		// preference instead.
		SeqParty._targetPartyIdx = -1;
		
		_tweener.Play(false);
	}
	
	public bool IsExitBtnActive(){
		// True only while the panel is shown and the back button is usable, which rules out a
		// pending decision, item-target mode and closing.
		return gameObject.activeSelf && _backButton.isEnabled;
	}
	
	void SetupPartySelect()
	{
		// Outside the tutorial, the starting form is the one handed back from the party editor, or
		// else the saved BattlePartyIdx preference. In the tutorial the current value is kept.
		if( ! SequenceManager.IsTutorial() ) {
			if ( SeqParty._targetPartyIdx >= 0 ) {
				_curPartyIdx = SeqParty._targetPartyIdx;
			}
			else {
				_curPartyIdx = PlayerPrefs.GetInt("BattlePartyIdx");
			}
			PartyForm partyForm = DataManager.user.player.GetPartyForm( _curPartyIdx );
			// Moves to the first enabled form. If no form is enabled, the index stays as it was.
			if( ! partyForm.isEnable ) {
				// 現在のパーティが無効な場合 有効な値に補正
				for( int i = 0; i < DataManager.user.player.PartyFormMax; ++i ) {
					if ( DataManager.user.player.GetPartyForm( i ).isEnable ) {
						_curPartyIdx = i;
						break;
					}
				}
			}
		}
		int listIdx = _listIdx[_curPartyIdx];
		// A form without an item falls back to the player's current form and overwrites the
		// preference with it. That form must have an item of its own.
		if( listIdx < 0 ) {
			// 不正な値の場合 指定されたパーティに移動
			int newIdx = DataManager.user.player.nowFormIdx;
			PlayerPrefs.SetInt("BattlePartyIdx", newIdx);
			_curPartyIdx = newIdx;
			listIdx = _listIdx[newIdx];
		}
		SetFocus( listIdx );
		
		// Icons are refreshed on every item, not only the focused one.
		for( int i = 0; i < _partyCheckItems.Count; ++i ) {
			_partyCheckItems[i].SetCharaIcon();
		}
	}
	
	/// <summary>
	/// Lays the items out in a row with the focused one at x 0. With a cell width of 300 and
	/// listIdx 1, items 0, 1 and 2 land at -300, 0 and 300. ListAnimation calls this every frame
	/// while no slide runs, so any drift is undone.
	/// </summary>
	void SetFocus( int listIdx )
	{
		for( int i = 0; i < _partyCheckItems.Count; ++i ) {
			Vector3 transform = _partyCheckItems[i].transform.localPosition;
			transform.x = (i - listIdx) * _gridPartyItems.cellWidth;
			_partyCheckItems[i].transform.localPosition = transform;
		}
	}

	void SetupConquestPartySelect()
	{
		_titleLabel.text = "討伐隊確認";
		// A non-negative current party means a conquest is under way. That party is shown
		// read-only, and swipes and arrows refuse to change it.
		_curPartyIdx = DataManager.conquest.CurrentPartyIdx();
		if( _curPartyIdx >= 0 ) {
			_txtEdit.text = "討伐隊確認";
		}else{
			if ( SeqParty._targetPartyIdx >= 0 ) {
				_curPartyIdx = SeqParty._targetPartyIdx;
			}
			if ( _curPartyIdx < 0 ){
				// 行けるパーティを探す
				int partyIdx = -1;
				// Picks the first form that is enabled, not on an expedition and with no member
				// away. It also remembers the first form not on an expedition as a fallback, and
				// the final fallback is form 0.
				for( int i = 0; i < DataManager.user.player.PartyFormMax; ++i ) {
					if ( DataManager.conquest.GetPartyForm( i ).isEnable 
						&& ! DataManager.conquest.isExpeditionParty( i )
						&& ! DataManager.conquest.isExpenditionPartyMember( i )
					) {
						_curPartyIdx = i;
						break;
					}
					if ( ! DataManager.conquest.isExpeditionParty( i ) && partyIdx < 0 ){
						partyIdx = i;
					}
				}
				if( _curPartyIdx < 0 && partyIdx >= 0 ) {
					_curPartyIdx = partyIdx;
				}
			}
			if ( _curPartyIdx < 0 ) {
				_curPartyIdx = 0;
			}
			// The edit label reads as confirm when the chosen party is in another field, and as
			// edit otherwise.
			if( DataManager.conquest.isExpeditionOtherField( _curPartyIdx ) ){
				_txtEdit.text = "討伐隊確認";
			}else{
				_txtEdit.text = "討伐隊編成";
			}
		}
		int listIdx = _listIdx[_curPartyIdx];
		// Falls back to the conquest's current form index and saves it under the same preference
		// key that normal parties use.
		if( listIdx < 0 ) {
			// 不正な値の場合 指定されたパーティに移動
			int newIdx = DataManager.conquest.nowFormIdx;
			PlayerPrefs.SetInt("BattlePartyIdx", newIdx);
			listIdx = _listIdx[newIdx];
		}
		SetFocusConquest( listIdx );
		
		for( int i = 0; i < _partyCheckItems.Count; ++i ) {
			_partyCheckItems[i].SetCharaIcon();
		}
	}
	
	/// <summary>
	/// Uses the same layout rule as SetFocus.
	/// </summary>
	void SetFocusConquest( int listIdx )
	{
		for( int i = 0; i < _partyCheckItems.Count; ++i ) {
			Vector3 transform = _partyCheckItems[i].transform.localPosition;
			transform.x = (i - listIdx) * _gridPartyItems.cellWidth;
			_partyCheckItems[i].transform.localPosition = transform;
		}
	}
	
	/// <summary>
	/// Enters target mode for item. The item button stays pressable but its component is disabled,
	/// and it turns into a red cancel button. Start, back, record, party, the arrows and swiping
	/// are locked, and every item is given the item and allowed to accept a selection.
	/// selectUseItem undoes all of this.
	/// </summary>
	public void SelectItemTarget(StrengthItem item)
	{
		_selectTarget = true;
		_useItem = item;
		_itemButton.isEnabled = true;
		_itemButton.enabled = false;
		_itemButtonTxt.text = "やめる";
		_itemButtonBase.color = _colorRed;
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		_recordButton.isEnabled = false;
		for( int i = 0; i < 2; i ++ ){
			_arrowLeft[i].SetActive(false);
			_arrowRight[i].SetActive(false);
		}
		_disableInput = true;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		
		for( int i= 0; i < _partyCheckItems.Count; i ++ ){
			_partyCheckItems[i].setUseItem(item);
			_partyCheckItems[i].enableSelectItem(true);
		}
	}
	
	public void resetButtons()
	{
		// Enables the buttons and input again but neither leaves target mode nor reapplies
		// warnings, so start becomes enabled even when a warning is shown.
		_startButton.isEnabled = true;
		_backButton.isEnabled = true;
		_itemButton.isEnabled = true;
		_recordButton.isEnabled = true;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = true;
		}
		_disableInput = false;		
	}

	// TweenEvent
	void TweenEventReceiver ()
	{
		// A finish in any direction other than forward means Dismiss ran, so the panel deactivates
		// and destroys itself. A forward finish refocuses the current form.
		if (_tweener.direction != AnimationOrTween.Direction.Forward) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		} else {
			SetFocus( _listIdx[ _curPartyIdx ] );
		}
	}
	
	void OnClickDecide()
	{
		// All input is locked before the parent is notified, so a second tap cannot send the
		// decision again.
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		_itemButton.isEnabled = false;
		_recordButton.isEnabled = false;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		SeqParty._targetPartyIdx = -1;
		// Only normal parties are saved as the preferred form. The parent receives the form
		// number, not the list position.
		if( ! _isConquestParty ) {
			PlayerPrefs.SetInt("BattlePartyIdx", _curPartyIdx );
		}
		_parent.SendMessage( "OnClickPartyDecide", _curPartyIdx );
	}
	
	void OnClickCancel()
	{
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		_itemButton.isEnabled = false;
		_recordButton.isEnabled = false;
		if( _partyButton.cachedGameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		SeqParty._targetPartyIdx = -1;
		_parent.SendMessage( "OnClickPartyCancel" );
	}

	void OnClickParty()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Hands the current form and mode to the party sequence. SetupPartySelect and
		// SetupConquestPartySelect read _targetPartyIdx back the next time the panel opens.
		SeqParty._targetPartyIdx = _curPartyIdx;
		SeqParty._isConquestParty = _isConquestParty;
		SequenceManager.ChangeSequence("Party");
	}
	
	public void resetCharaItems()
	{
		// Turns selection off on the items but keeps target mode and the item they were given.
		for( int i=0; i < _partyCheckItems.Count; i ++ ){
			_partyCheckItems[i].enableSelectItem(false);
		}		
	}
	
	public bool isSelectExpItem()
	{
		// Polls every item without stopping early and returns true if any of them reports a
		// selection.
		bool ret = false;
		for( int i = 0; i < _partyCheckItems.Count; i ++ ){
			ret |= _partyCheckItems[i].isSelectItem();
		}
		return ret;
	}
	
	void OnClickUseItem()
	{
		int itemNum = DataManager.user.player.GetItemNum( ItemCode.ATK_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.DEF_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.SPD_UP_01 )
						+ DataManager.user.player.GetItemNum( ItemCode.EXP_UP_01 );
		if( SeqMap.isCoverEventArea ){
			itemNum += DataManager.user.player.GetItemNum( ItemCode.STAMINA_02 );
		}
		
		// With nothing usable, the button hides itself instead of opening item use.
		if( itemNum == 0 ){
			_itemButton.cachedGameObject.SetActive(false);
			return;
		}
		selectUseItem(true);
	}
	
	private void selectUseItem(bool playSE = true)
	{
		// Works as a toggle. In target mode it restores the buttons, the arrows (only with more
		// than one item), input and the items, then plays the cancel sound. Otherwise it locks the
		// buttons, leaves _disableInput unchanged and asks the parent to open item use.
		if( _selectTarget ){
			_startButton.isEnabled = true;
			_backButton.isEnabled = true;
			_itemButton.isEnabled = true;
			_recordButton.isEnabled = true;
			if( _partyButton.cachedGameObject.activeSelf ){
				_partyButton.isEnabled = true;
			}
			_itemButton.enabled = true;
			_itemButtonTxt.text = "アイテム";
			_itemButtonBase.color = new Color (1f, 1f, 1f, 1f);
			
			if( _partyCheckItems.Count > 1 ) {
				for( int i = 0; i < 2; i ++ ){
					_arrowLeft[i].SetActive(true);
					_arrowRight[i].SetActive(true);
				}
			}
			_disableInput = false;
			for( int i =0; i < _partyCheckItems.Count; i ++ ){
				_partyCheckItems[i].resetUseItem();
				_partyCheckItems[i].enableSelectItem(false);
			}
			_selectTarget = false;
			_useItem = null;
			if( playSE ){
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		}
		else {
			_startButton.isEnabled = false;
			_backButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			if( _partyButton.cachedGameObject.activeSelf ){
				_partyButton.isEnabled = false;
			}
			_parent.SendMessage( "OnClickUseItem" );
			if( playSE ){
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");				
			}
		}
	}
	
	private void PartyCheck_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos ) {
		// A flick needs more than one item, free input, and a touch whose last hit was the
		// collider named InfoPanel.
		if( _partyCheckItems.Count <= 1 || _disableInput ) {
			_enableFlick = false;
			return;
		}
		RaycastHit curHit = UICamera.lastHit;
		if( curHit.collider == null || curHit.collider.name != "InfoPanel" ) {
			_enableFlick = false;
			return;
		}

		_enableFlick = true;
		// The start point is the finger position when the drag began, not the gesture's own start
		// position.
		_flickStartPos = fingerPos;
	}
	

	
	private void PartyCheck_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta ) {
		if( ! _enableFlick ) {
			return;
		}
		// In conquest mode with a party already out, a swipe cannot change the party.
		if( _isConquestParty && DataManager.conquest.CurrentPartyIdx() >= 0 ) {
			return;
		}

		// Once horizontal travel passes 10 units, one flick fires with the sign of that travel.
		// Dragging right gives a positive value, which moves the focus to the previous item.
		float diffX = fingerPos.x - _flickStartPos.x;
		if( Mathf.Abs(diffX) > 10f ) {
			FlickPartyList( (int)(diffX) );
			_enableFlick = false;
		}
	}
	
	private void OnTapArrow( UnityEngine.GameObject obj ) {
		if( _partyCheckItems.Count <= 1 || _disableInput ) {
			return;
		}
		if( _isConquestParty && DataManager.conquest.CurrentPartyIdx() >= 0 ) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The left arrow passes +1 (previous item) and the collider named Collider_R passes -1
		// (next item), following the same sign rule as a drag.
		int flickDir = 1;
		if( obj.name == "Collider_R" ) {
			flickDir = -1;
		}
		FlickPartyList( flickDir );
	}
	
	// 録画切り替え.
	private void OnTapRecord()
	{
		// Turning ON to OFF happens at once and stops the recorder and clears record progress only
		// if it is recording. Turning OFF to ON only opens the settings dialog, and RecordStart
		// switches the state when the player confirms.
		if( _recordType == PanelPartyCheck.RecordType.RecordTypeON ){
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			// OFF
			_recordButton.isEnabled = false;
			_recordButton.normalSprite = _recordButtonOffName;
			_recordButton.hoverSprite = _recordButtonOffName;
			_recordButton.pressedSprite = _recordButtonOffName;
			_recordButton.isEnabled = true;
			
			_txtRecord.text = "録画\nOFF";
			_recordType = PanelPartyCheck.RecordType.RecordTypeOFF;
			
			if( _recWrapper.isRecording() ){
				// レコーダーが動いていたら止める.
				_recWrapper.StopRecoding();
				DataManager.record.ClearProgress();
			}
		}
		else{
			// 共通ダイアログの戻先を作っておく.
			if( _nullCommonDialog == null ){
				_nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
			}
			
			// NGクエストかどうかをチェックして, 録画NGクエストならメッセージだけ表示してもどる.
			if( _selectedQuest != null ){
				// A quest flagged is_disable_lobi shows a one-button notice instead of the
				// settings dialog. Without a selected quest, the settings dialog opens directly.
				QuestCurrent quest = DataManager.quest.findCurrent( _selectedQuest.quest_id );
				if( quest != null && quest.is_disable_lobi ){
					string message = "このクエストは録画できません。";
					// 共通ダイアログにして返事のあとの処理を始めておく.
					CreateCommonDialog();
					// The callback checks for a destroyed panel before touching the dialog,
					// because the dialog can answer after this object is gone.
					System.Action<bool> dialogAction = delegate(bool result)
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}
						_commonDialog.Dismiss();
						_commonDialog = null;
					};
					_commonDialog.SetCommonDialog( dialogAction, PanelCommonDialog.TitleType.None, string.Empty, message, true, false);
					_commonDialog.SetOKButtonTxt( "OK" );
				}
				else {
					// The dialog is created once under the dialog root and reused while the
					// reference is still set.
					if( _recordSettingDialog == null ){
						UnityEngine.GameObject obj = NGUITools.AddChild( _nullCommonDialog, 
									Resources.Load( "2D/Prefab/Common/Panel_RecordWindow" ) as GameObject );
						_recordSettingDialog = obj.GetComponent<PanelRecordSetting>();
					}
					_recordSettingDialog.SetDialog( this.gameObject );
				}
			}
			else {
				if( _recordSettingDialog == null ){
					UnityEngine.GameObject obj = NGUITools.AddChild( _nullCommonDialog, 
								Resources.Load( "2D/Prefab/Common/Panel_RecordWindow" ) as GameObject );
					_recordSettingDialog = obj.GetComponent<PanelRecordSetting>();
				}
				_recordSettingDialog.SetDialog( this.gameObject );
			}
		}
	}
	
	// 開始設定ダイアログの開始通知.
	public void RecordStart()
	{
		// Unity's overloaded null check makes this return early if the component was destroyed
		// before the dialog reported back.
		DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
		if (this == null)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		// 録画設定を触っていた場合に備えて値を退避しておく.
		_isFullRecord = _recordSettingDialog.isFullRecord();
		_isExceptStory = _recordSettingDialog.isExceptStory();
		_isCommentary = _recordSettingDialog.isCommentary();

		_recordSettingDialog.Dismiss(true);
		_recordSettingDialog = null;
		
		// ON
		_recordButton.isEnabled = false;
		_recordButton.normalSprite = _recordButtonOnName;
		_recordButton.hoverSprite = _recordButtonOnName;
		_recordButton.pressedSprite = _recordButtonOnName;
		_recordButton.isEnabled = true;
		
		_txtRecord.text = "録画\nON";
		_recordType = PanelPartyCheck.RecordType.RecordTypeON;
	}
	
	// 開始設定ダイアログの中止通知.
	public void RecordCancel()
	{
		DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
		if (this == null)
		{
			return;
		}
		// The state stays OFF; only the dialog is closed.
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_recordSettingDialog.Dismiss(true);
		_recordSettingDialog= null;
	}
	
	// 録画Onかどうかをかえす.
	public bool isRecord()
	{
		// Reports the panel's toggle, not whether the recorder is actually running.
		bool ret = false;
		
		if( _recordType == PanelPartyCheck.RecordType.RecordTypeON ){
			ret = true;
		}
		
		return ret;
	}
	
	// クエスト開始時に録画全編かどうかを返答する.
	public bool isRecFull()
	{
		return _isFullRecord;
	}
	
	// クエスト開始時にストーリー除くかどうかを返答する.
	public bool isRecExceptStory()
	{
		return _isExceptStory;
	}
	
	// 解説付き録画かどうかを返す
	public bool isRecWithCommentary()
	{
		return _isCommentary;
	}
	
	private void FlickPartyList( int direction ) {
		// A flick that arrives while a slide is still running is dropped.
		if( ! _isFix ) {
			return;
		}

		int idx = 0;
		// cur is the list position of the current form. A positive direction targets the previous
		// item with a positive slide; anything else targets the next item with a negative slide.
		// _lateTrans holds the remaining distance as a positive number in both cases.
		int cur = _listIdx[ _curPartyIdx ];
		_isFix = false;
		if( direction > 0 ) {
			idx = cur - 1;
			_targetTrans = cellSizeX;
			_lateTrans = cellSizeX;
		} else {
			idx = cur + 1;
			_targetTrans = -cellSizeX;
			_lateTrans = cellSizeX;
		}

		// 最左右のものを検出
		int maxIdx = 0;
		// Finds the rightmost and leftmost items by their current x, comparing against truncated
		// integer positions.
		int minIdx = 0;
		int maxX = -9999999;
		int minX = 9999999;
		for(int i = 0; i < _partyCheckItems.Count; i ++ ){
			if(_partyCheckItems[i].transform.localPosition.x > maxX ){
				maxX = (int)_partyCheckItems[i].transform.localPosition.x;
				maxIdx = i;
			}
			if(_partyCheckItems[i].transform.localPosition.x < minX ){
				minX = (int)_partyCheckItems[i].transform.localPosition.x;
				minIdx = i;
			}
		}
		
		// 最左端のパーティから右をタッチされたら右端に移動.
		if( direction < 0 && _curPartyIdx == _partyCheckItems[maxIdx].GetPartyIdx() ){
			Vector3 rightTransform = _partyCheckItems[maxIdx].transform.localPosition;
			rightTransform.x = cellSizeX;
			_partyCheckItems[minIdx].transform.localPosition = rightTransform;
			_warpIdx = minIdx;
		}
		// 最右端のパーティから左をタッチされたら左端に移動.
		else if( direction > 0 && _curPartyIdx == _partyCheckItems[minIdx].GetPartyIdx() ){
			Vector3 leftTransform = _partyCheckItems[minIdx].transform.localPosition;
			leftTransform.x = -cellSizeX;
			_partyCheckItems[maxIdx].transform.localPosition = leftTransform;
			_warpIdx = maxIdx;
		}

		// 変更後のIndexを補正
		if( idx < 0 ) {
			// The list position wraps, so the previous item of 0 is the last item and the next
			// item after the last is 0.
			idx = _partyCheckItems.Count - 1;
		}
		else if( idx >= _partyCheckItems.Count ) {
			idx = 0;
		}
		_springPanel.enabled = true;
		// _curPartyIdx is updated at once from the target item's form number, so the warnings
		// below already refer to the new form while the slide runs.
		_curPartyIdx = _partyCheckItems[ idx ].GetPartyIdx();

		// Uses the same warning order as BringIn, except that each conquest case also sets the
		// edit label and the Uzu item lock applies only when no warning is shown.
		if( _limitEntry != null && ! _partyCheckItems[idx].IsLimitEntryOK() ) {
			SetLimitWarning(true);
		}
		else if ( _isConquestParty && DataManager.conquest.isExpeditionOtherField( _curPartyIdx ) ) {
			_txtEdit.text = "討伐隊確認";
			SetConquestWarning(true, ConquestWarningType.ExpeditionParty);
		}
		else if ( _isConquestParty && DataManager.conquest.isExpenditionPartyMember( _curPartyIdx ) ) {
			_txtEdit.text = "討伐隊編成";
			SetConquestWarning(true, ConquestWarningType.ExpeditionMember);
		}
		else if ( _isConquestParty && ! DataManager.conquest.GetPartyForm( _curPartyIdx ).isEnable ) {
			_txtEdit.text = "討伐隊編成";
			SetConquestWarning(true, ConquestWarningType.EmptyParty);
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else if ( ! _partyCheckItems[idx].IsSearchEntryOK() ) {
			SetSearchWarning(true);
		}
		else if ( ! _partyCheckItems[idx].IsCostEntryOK() ) {
			SetCostWarning(true);
		} else {
			if( _isConquestParty ) {
				_txtEdit.text = "討伐隊編成";
			}
			SetLimitWarning(false);
			SetConquestWarning(false, ConquestWarningType.ExpeditionParty);
			SetSearchWarning(false);
			SetCostWarning(false);
			
			ClientData.BattleType btype = DataManager.clientData.battleType;
			if( btype == ClientData.BattleType.Uzu ){
				_itemButton.isEnabled = false;
			}
		}
	}
	
	private void SetLimitWarning(bool set)
	{
		// Each Set*Warning(true) shows its message and turns off start, item and record. Passing
		// false hides the shared warning panel and turns them all back on, so any false call
		// clears whichever warning was shown.
		if( set ) {
			_panelPartyWarning.SetLimitedWarning(_limitEntry);
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else {
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_itemButton.isEnabled = true;
			_recordButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}
	
	public void SetCostWarning(bool set)
	{
		if( set ) {
			_panelPartyWarning.SetCostWarning();
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else {
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_itemButton.isEnabled = true;
			_recordButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}
	
	public void SetSearchWarning(bool set)
	{
		if( set ) {
			_panelPartyWarning.SetSearchWarning();
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else {
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_itemButton.isEnabled = true;
			_recordButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}
	
	/// <summary>
	/// type is only used when set is true.
	/// </summary>
	private void SetConquestWarning( bool set, ConquestWarningType type = ConquestWarningType.ExpeditionParty ) {
		if( set ) {
			_panelPartyWarning.SetConquestWarning(type);
			_startButton.isEnabled = false;
			_itemButton.isEnabled = false;
			_recordButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else {
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_itemButton.isEnabled = true;
			_recordButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}

	private void TweenTxt()
	{
		// After a forward play it switches between the level and field views and plays backward
		// with no delay. After a backward play it waits 2 seconds and plays forward again.
		if (_tweenText.direction == AnimationOrTween.Direction.Forward) {
			_curTxtIdx ++;
			_curTxtIdx %= 2;
			if (_curTxtIdx == 0) {
				_nullLv.SetActive(true);
				_txtField.cachedGameObject.SetActive(false);
			} else {
				_nullLv.SetActive(false);
				_txtField.cachedGameObject.SetActive(true);
			}
			_tweenText.ResetForward (false);
			_tweenText.delay = 0;
			_tweenText.Play (false);
		} else {
			_tweenText.ResetForward ();
			_tweenText.delay = 2;
			_tweenText.Play (true);
		}
	}

	/// <summary>
	/// Signed slide distance of the current flick; its sign gives the direction.
	/// </summary>
	private float _targetTrans;
	/// <summary>
	/// Remaining distance, reduced each frame by the truncated step. The slide ends on the first
	/// frame whose truncated step is not smaller than what remains.
	/// </summary>
	private float _lateTrans;
	/// <summary>
	/// The item FlickPartyList moved to the other end, or -1 when none was moved.
	/// </summary>
	private int _warpIdx;
	/// <summary>
	/// False while a slide is running.
	/// </summary>
	private bool _isFix = false;
	private float _cellSizeX;
	private void ListAnimation(){
		if( ! _isFix ){
			// Step for this frame. With _targetTrans at 300 and 60 fps it is about 22.5 units, and
			// the check below compares the remaining distance against its truncated value, 22.
			float tmpTrans = ( _targetTrans * Time.deltaTime / _slideTime );
			bool check = false;
			if( _targetTrans > 0 && _lateTrans > (int)(tmpTrans) ){
				check = true;
			}
			else if( _targetTrans < 0 && _lateTrans > (int)(tmpTrans * -1) ){
				check = true;
			}
			// While more than one step remains, every item shifts by the step. Otherwise the
			// remaining distance is not moved, and the snap below finishes the slide.
			if( check ){
				for(int i = 0; i < _partyCheckItems.Count; i ++ ){
					Vector3 trans;
					trans = new Vector3();
					trans.x += tmpTrans;
					trans.y = 0f;
					trans.z = 0f;
					_partyCheckItems[i].transform.localPosition += trans;
				}
				if( _targetTrans >= 0 ){
					_lateTrans -= (int)( tmpTrans ) ;
				} else {
					_lateTrans += (int)( tmpTrans ) ;
				}
			} else {
				if( _targetTrans >= 0 ){
					_lateTrans -= (int)( tmpTrans ) ;
				} else {
					_lateTrans += (int)( tmpTrans ) ;
				}
				
				// メッチャ突っかかるから、処理終了時に補正をかける.
				for(int i = 0; i < _partyCheckItems.Count; i ++ ){
					Vector3 trans = _partyCheckItems[i].transform.localPosition;
					// The wrapped item is placed at the centre directly.
					if( _warpIdx == i ){
						trans.x = 0;
					} else {
						// Snaps each item to the nearest multiple of the cell width, measured from
						// zero. With a cell of 300 and x at -310, mod is 10 and 300 - 10 = 290 >
						// 150, so x becomes -300. With x at 280, mod is 280 and 20 is not above
						// 150, so x becomes 300.
						float mod = Mathf.Abs( trans.x ) % _gridPartyItems.cellWidth;
						if( _gridPartyItems.cellWidth - mod > _gridPartyItems.cellWidth / 2.0f ){
							// 左に行き過ぎ.
							if( trans.x < 0 ){
								trans.x += ( mod );
							} else {
								trans.x -= ( mod );
							}
						} else {
							if( trans.x < 0 ){
								trans.x -= ( _gridPartyItems.cellWidth - mod );
							} else {
								trans.x += ( _gridPartyItems.cellWidth - mod );
							}
						}
					}
					
					_partyCheckItems[i].transform.localPosition = trans;
				}	
				_isFix = true;
				_warpIdx = -1;
			}
		} else {
			// While no slide runs, the row is laid out around the current form every frame.
			SetFocus( _listIdx[ _curPartyIdx ] );
		}
	}
	
	private void CreateCommonDialog()
	{
		// Finds the dialog root by name on first use and builds the common dialog only if none is
		// open. The callback in OnTapRecord clears _commonDialog after dismissing it.
		if( _nullCommonDialog == null ){
			_nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
		}
		if( _commonDialog == null ){
			UnityEngine.GameObject obj = NGUITools.AddChild( _nullCommonDialog, 
						Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			_commonDialog = obj.GetComponent<PanelCommonDialog>();	
		}
	}
}
