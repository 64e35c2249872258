/*
 * Drives the material search screen as a per-frame state machine: Init requests the friend list,
 * Load queues five textures and requests the search list, LoadWait polls until the textures and
 * server results are in, and Start builds the panel and card list before settling in Wait. Server
 * callbacks only set flags (_isGetFriendList, _isGetSerchList, _isNotOpen) or open a dialog, and
 * Update reads those flags on later frames. Opening or closing the character list is split in two:
 * public methods set _listType and start a fade, and the Wait state finishes the fade once the
 * list panel reports it is in or out. Only one common dialog is held at a time in _commonDialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ===============================================================
// 素材探索画面のシーケンス管理
// ===============================================================
public class SeqSearchMaterial : MonoBehaviour
{
	public Camera _camera;
	public GameObject	_nullWindow;
	public GameObject	_nullCommonDialog;
	public PanelSearchMaterial	_PanelSearchMaterial;
	public GameObject	_edgeCover_L;
	public GameObject	_edgeCover_R;
	public CardResourceManager	_resource;
	public UITexture	_searchBG;

	// ------------------------------------
	// ローカル変数
	// ------------------------------------

	/** シーケンス */
	private enum Sequense
	{
		None,
		Init,
		Load,
		LoadWait,
		Start,
		Wait,
		End,
		Max,
	}

	private enum CardListType
	{
		None,
		FadeIn,
		FadeOut,
	}
	/// <summary>
	/// Current state, advanced only by Update, by the dialog and tap callbacks, and by the public
	/// reset and start methods.
	/// </summary>
	private Sequense _seq;

	/// <summary>
	/// Card index of the character chosen to search; -1 means none. Being static, it is shared by
	/// every instance and outlives this component.
	/// </summary>
	public static long _baseCharaIdx = -1;
	public static readonly int	_PresentBoxRecommendNum = 185;	//「おすすめのみ」表示対象キャラのnetwork_index

	/// <summary>
	/// Pending card-list fade: set to FadeIn or FadeOut when a fade starts, and put back to None by
	/// the Wait state once the panel has finished moving.
	/// </summary>
	private CardListType _listType = CardListType.None;

	private PartyManager _partyManager;
	private CharaInfo	_charaInfo;
	private	List<ItemComposeResource> _resouceListItems;

	/** シーケンスが動いてからの経過時間 */
	private	float	_sequenseTime		= 0.0f;

	/// <summary>
	/// The one dialog on screen, or null; each dialog callback that dismisses it also nulls it so
	/// CreateCommonDialog can build the next one.
	/// </summary>
	private PanelCommonDialog	_commonDialog	= null;
	private bool _isInit = false;
	public bool _isGetFriendList = false;
	public bool _isGetSerchList = false;
	public PanelCardList _panelCardList;
	/// <summary>
	/// Set when the server answers the search list with ERR_SEARCH_MATERIAL_NOT_OPEN, letting
	/// LoadWait proceed without a search list.
	/// </summary>
	bool _isNotOpen = false;
	/// <summary>
	/// True while the character list is shown; the Android back handling in Update only acts while
	/// it is set.
	/// </summary>
	bool _isDispCardList = false;

	private GameObject _charaInfoPanel;
	public GameObject _root3D;
	
	private static Action<bool> asp;

	// ------------------------------------------------
	/**
	 * シーケンスを設定し、経過時間をリセット
	 */
	// ------------------------------------------------
	void SetSequence( Sequense seq ){
		_seq = seq;
		_sequenseTime = 0f;
	}

	/// <summary>
	/// Awake
	/// </summary>
	void Awake(){
		// シーケンスの初期化
		SetSequence(Sequense.Init);
	}

	/// <summary>
	/// FingerGestures.OnFingerTap is a static event, so the handler is added on enable and removed
	/// on disable to stop taps reaching a disabled component.
	/// </summary>
	void OnEnable()
	{
		FingerGestures.OnFingerTap += Reward_OnFingerTap;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= Reward_OnFingerTap;
	}

	/**
	 * 更新
	 */
	void Update(){
		// 通信エラーダイアログ等の兼ね合いで遷移遮断
		if ( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max && _isDispCardList ) {
			// Back closes the open card list only when no block flag is set and no loading
			// transition is running; returning skips the state machine for this frame.
			DismissCardList();
			return;
		}

		// 時間取得
		_sequenseTime += Time.deltaTime;

		switch( _seq ){
		case Sequense.None:
			break;
		case Sequense.Init:
			// Clears the search and init flags so a restart through SearchMaterialListReset
			// reloads the list and rebuilds the panel.
			_isInit = false;
			_isGetSerchList = false;

			// The state moves on before the friend list answers; LoadWait later checks
			// _isGetFriendList instead of this callback.
			_seq = Sequense.Load;
			DataManager.accessor.getFriendList((result) =>
			{
				DebugUtils.Assert(this!=null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's overloaded == reports a destroyed component as null, so a response that
				// arrives after the screen is gone is dropped.
				if(this==null){
					return;
				}
				// ERR_API_NOT_MODIFIED counts as success, since the friend list the client already
				// holds is still current.
				if (result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED) {
					_isGetFriendList = true;
				}
				else
				{
					// On failure no flag is set, so the state stays in LoadWait and the only way
					// on is the dialog's button, which goes back to the map.
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
							(ret) => {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						SequenceManager.ChangeSequence("Map");
						SeqMap.ClearMapStaticValues();
					},
							PanelCommonDialog.TitleType.None,
							"ネットワークエラー",
							this.networkErrorString(result),
							false, true);
					_commonDialog.SetCancelButtonTxt("戻る");
				}
			}, false);
			SequenceManager.ShowProgressIcon(true);
			break;
		case Sequense.Load:
			// Only queues the loads; LoadWait fetches each texture by name and waits until none is
			// null.
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", "SearchMaterialBG");
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", "search_area_icon_00");
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", "search_area_icon_01");
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", "search_area_icon_02");
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", "search_area_icon_03");
			
			DataManager.accessor.getSearchList((result) =>
			{
				DebugUtils.Assert(this!=null, "Lambda中にオブジェクトが無効になった模様");
				if(this==null){
					return;
				}
				if (result == DP_RESULT.OK)
				{
					_isGetSerchList = true;
				}
				else
				{
					// チュートリアル中の場合は諦めてタイトルへ
					if (SequenceManager.IsTutorial()) {
						throw new System.Exception ("ReturnToTitle");
					}

					if(result == DP_RESULT.ERR_SEARCH_MATERIAL_NOT_OPEN)
					{
						_isNotOpen = true;
					}
					else
					{
						CreateCommonDialog();
						_commonDialog.SetCommonDialog(
								(ret) => {
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							SequenceManager.ChangeSequence("Map");
							SeqMap.ClearMapStaticValues();
						},
								PanelCommonDialog.TitleType.None,
								"ネットワークエラー",
								this.networkErrorString(result),
								false, true);
						_commonDialog.SetCancelButtonTxt("戻る");
					}
				}
			});
			_seq = Sequense.LoadWait;
			break;
		case Sequense.LoadWait:
			Texture2D bgTex = AssetBundleManager.Get().GetObject(typeof(Texture2D), "SearchMaterialBG") as Texture2D;
			Texture2D area00Tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), "search_area_icon_00") as Texture2D;
			Texture2D area01Tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), "search_area_icon_01") as Texture2D;
			Texture2D area02Tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), "search_area_icon_02") as Texture2D;
			Texture2D area03Tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), "search_area_icon_03") as Texture2D;

			// Polled every frame: all five textures and the friend list must be present, plus
			// either a loaded search list or the not-open answer.
			if (bgTex != null &&
			    area00Tex != null && area01Tex != null && area02Tex != null && area03Tex != null &&
			    _isGetFriendList)
			{
				if (_isGetSerchList || _isNotOpen)
				{
					SequenceManager.ShowProgressIcon(false);
					_searchBG.mainTexture = bgTex;
					_seq = Sequense.Start;
				}
			}
			break;
		case Sequense.Start:
			// Read every frame while in Start; a null, disabled or capped area selects the locked
			// branch below.
			daAreaInfo areaInfo = DataManager.map.getAreaInfo( 2 );
			if (_isNotOpen)
			{
				// Content not open: the panel is still built once so the screen shows, then a
				// notice whose OK leads to End.
				if(!_isInit)
				{
					InitSearchMaterial();
					_isInit = true;
				}

				// Waits until no dialog is open and the list panel has left the screen, since
				// InitSearchMaterial dismisses the list.
				if(_commonDialog == null && _isInit && !_panelCardList.IsPanelIn())
				{
					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					SequenceManager.FinishTransition();
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
						(ret) => {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						DebugUtils.Assert(this!=null, "Lambda中にオブジェクトが無効になった模様");
						if(this==null){
							return;
						}
						_commonDialog.Dismiss();
						_commonDialog = null;
						SetSequence(Sequense.End);
					},
						PanelCommonDialog.TitleType.None,
						string.Empty,
						"コンテンツ開始までしばらくお待ちください",
						true, false);
					
					_commonDialog.SetOKButtonTxt("OK");
				}
			}
			else if(areaInfo != null && areaInfo.enable && areaInfo.isCapped == false)
			{
				if(!_isInit)
				{
					// Open area: the panel is built once, and the first-visit explanation is shown
					// while the stored value is anything other than 3.
					InitSearchMaterial();

					// コモンダイアログ
					int ret = PlayerPrefs.GetInt("SearchMaterialFirstIn");
					if (ret != 3 && _commonDialog == null)
					{
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						CreateCommonDialog();
						_commonDialog.SetCommonDialog(
							(ret2) => {
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							DebugUtils.Assert(this!=null, "Lambda中にオブジェクトが無効になった模様");
							if(this==null){
								return;
							}
							_commonDialog.Dismiss();
							_commonDialog = null;
							// Storing 3 keeps the explanation from showing on later visits.
							PlayerPrefs.SetInt("SearchMaterialFirstIn", 3);
						},
							PanelCommonDialog.TitleType.CommonBase,
							"キャラクターを探索させよう！",
							"キャラクターを探索に送ると、\nアイテムを探し、成長して帰ってきます。\n\nどの探索枠を使うか選択してください。",
							true, false);
						
						_commonDialog.SetOKButtonTxt("OK");
					}

					_isInit = true;
				}

				// Moves to Wait as soon as the list is hidden, without waiting for the explanation
				// dialog to close.
				if(_isInit && !_panelCardList.IsPanelIn())
				{
					SetSequence(Sequense.Wait);

					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					SequenceManager.FinishTransition();

					// 探索ボタンを有効に
					if(_PanelSearchMaterial != null)
					{
						_PanelSearchMaterial.SetListButtonEnable(true);
					}
				}
			}
			else
			{
				if(!_isInit)
				{
					// Locked area: same pattern as the not-open branch, with a message saying the
					// feature is not yet unlocked.
					InitSearchMaterial();
					_isInit = true;
				}
				
				if(_commonDialog == null && _isInit && !_panelCardList.IsPanelIn())
				{
					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					SequenceManager.FinishTransition();
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
						(ret) => {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						DebugUtils.Assert(this!=null, "Lambda中にオブジェクトが無効になった模様");
						if(this==null){
							return;
						}
						_commonDialog.Dismiss();
						_commonDialog = null;
						SetSequence(Sequense.End);
					},
						PanelCommonDialog.TitleType.None,
						string.Empty,
						"『探索』は2章クリア後に開放されます。",
						true, false);
					
					_commonDialog.SetOKButtonTxt("OK");
				}
			}
			break;

		case Sequense.Wait:

			if(_listType == CardListType.FadeIn)
			{
				// The fade started by BringCardListIn ends only once the list has fully slid in;
				// the edge covers are then shown and the event effect hidden.
				if(_panelCardList.IsPanelIn())
				{
					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					_edgeCover_L.SetActive(true);
					_edgeCover_R.SetActive(true);
					_PanelSearchMaterial.setCardListButton(true);
					_PanelSearchMaterial.setEventEffect(false);
					SequenceManager.FinishTransition();
					_listType = CardListType.None;
				}
			}
			else if(_listType == CardListType.FadeOut)
			{
				// Reverse of the FadeIn case: once the list is out, the covers are hidden, the
				// event effect restored and the fade ended.
				if(!_panelCardList.IsPanelIn())
				{
					SoundManager.GetBgmPlayer().Play("BGM_MENU");
					_edgeCover_L.SetActive(false);
					_edgeCover_R.SetActive(false);
					_PanelSearchMaterial.setCardListButton(false);
					_PanelSearchMaterial.setEventEffect(true);
					SequenceManager.FinishTransition();
					_listType = CardListType.None;
				}
			}
			
			break;
		// 終了
		case Sequense.End:
			SequenceManager.ShowTouchPlease (false);
			// The state is not changed here, so this call repeats on each Update while in End.
			SequenceManager.ChangeSequence ("Map");
			break;
			
		case Sequense.Max:
			break;
		}

	}

	void Reward_OnFingerTap(int fingerIndex, Vector2 fingerPos){
		// A tap ends the screen only while the state is None; in every other state taps are
		// ignored.
		switch( _seq ){
			case Sequense.None:
				
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				SetSequence( Sequense.End );
				break;
			
			case Sequense.End:
				break;
			case Sequense.Max:
				break;
		}
	}

	/// <summary>
	/// 素材探索を初期化する
	/// </summary>
	private void InitSearchMaterial()
	{
		// Looks up the window root and builds the panel from its prefab only when no panel was
		// assigned in the inspector.
		if(_nullWindow == null){
			_nullWindow = GameObject.Find("Null_Window");
		}
		if(_PanelSearchMaterial == null && _nullWindow != null) {
			GameObject goBase = NGUITools.AddChild(_nullWindow, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchMaterial") as GameObject);
			_PanelSearchMaterial = goBase.GetComponent<PanelSearchMaterial>();
		}
		_PanelSearchMaterial.gameObject.SetActive (true);
		
		// 初期化
		_PanelSearchMaterial.Initialize(this.gameObject, _resource);

		// パーティー管理インスタンス生成
		_partyManager = new PartyManager(false);
		_charaInfo = null;

		_panelCardList.InitCardList(this.gameObject, _partyManager, PartyManager.ListType.Material_Seacher, SeqMap.isConquestTown);
		_panelCardList.SetTweenEventReceiver (this.gameObject, "DoneTweenCharaList");
		_panelCardList.SetCardNumInfo ();
		// The list is built then dismissed so it starts hidden; Start waits for IsPanelIn to be
		// false before going on.
		_panelCardList.Dismiss();

		_baseCharaIdx = -1;

		_PanelSearchMaterial.setCardListButton(false);

		_listType = CardListType.None;
	}

	/// <summary>
	/// マップシーンボタンを押したら
	/// </summary>
	private void OnClickMap()
	{
		SetSequence(Sequense.End);
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
	}

	/// <summary>
	/// キャラクターリストをスライドイン
	/// </summary>
	private void BringCardListIn()
	{
		_isDispCardList = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_listType = CardListType.FadeIn;
		// The list is created and brought in inside the transition callback; the Wait state's
		// FadeIn case ends that transition.
		SequenceManager.StartTransition(TransitionType.FadeWait, () =>
		{
			_panelCardList.CreateCardList(PartyManager.ListType.Material_Seacher, _partyManager.MainPartyIdx);
			_panelCardList.BringIn();
		});
	}

	private void DismissCardList()
	{
		_isDispCardList = false;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_listType = CardListType.FadeOut;
		SequenceManager.StartTransition(TransitionType.FadeWait, () =>
		                                {
			// The detail view and its panel are destroyed behind the fade, before the list is
			// dismissed.
			if (_charaInfo != null)
			{
				_charaInfo.Destroy();
			}
			if(_charaInfoPanel != null)
				DestroyObject(_charaInfoPanel);
			_panelCardList.Dismiss();
		});
	}

	/// <summary>
	/// ベースキャラを決定する
	/// </summary>
	public void SetBaseCharacter(CardInfo card)
	{
		_isDispCardList = false;
		// キャラが選択されていない場合は解除
		if(card == null)
		{
			_baseCharaIdx = -1;
		}
		else
		{
			// Switching choices clears the earlier card's compose mark first; e.g. with base 12
			// and card 15 chosen, card 12 gets ComposeType.None and the index becomes 15, while
			// choosing 12 again skips the reset.
			if (_baseCharaIdx >= 0 && _baseCharaIdx != card.idx) {
				// 前のデータを解除
				CardInfo befCard = DataManager.user.player.GetCardInfoByIndex (_baseCharaIdx);
				_partyManager.ChangeTypeCompose (befCard, PartyManager.ComposeType.None);
			}

			PartyManager.CharacterType playerType = _partyManager.GetCharaType(_partyManager.MainPartyIdx, card.idx);
			int playerNum = _partyManager.GetMainPartyIdx(_partyManager.MainPartyIdx, card.idx);
			_baseCharaIdx = card.idx;
		}

		// Only when the list is shown does the choice go into the panel slot and the list fade
		// out; otherwise only the index changes.
		if(_panelCardList.IsPanelIn()){
			_listType = CardListType.FadeOut;
			PartyManager.MemberData memberData = new PartyManager.MemberData(card, PartyManager.CharacterType.None, -1);
			_PanelSearchMaterial.setCardItem(memberData, _resource);
			SequenceManager.StartTransition(TransitionType.FadeWait, () =>
			{
			 	_panelCardList.Dismiss();
			});
		}
	}

	public void DeSelectBaseItem()
	{
		_baseCharaIdx = -1;
		// Unlike resetData, this clears only the index and the panel slot, leaving the card's
		// compose mark as it is.
		if(_panelCardList.IsPanelIn()){
			_listType = CardListType.FadeOut;
			_PanelSearchMaterial.resetCardItem();
			SequenceManager.StartTransition(TransitionType.FadeWait, () =>
			{
				_panelCardList.Dismiss();
			});
		}
	}

	public void resetData()
	{
		// 探索するキャラクターをリセット
		if(_baseCharaIdx >= 0){
			CardInfo card = DataManager.user.player.GetCardInfoByIndex( _baseCharaIdx );
			_partyManager.ChangeTypeCompose( card, PartyManager.ComposeType.None );
			_partyManager.ResetComposeState();
		}
		_baseCharaIdx = -1;

		_PanelSearchMaterial.resetCardItem();

		_panelCardList.SetCardNumInfo();
	}

	/// <summary>
	/// CommonDialogを作成する
	/// </summary>
	private void CreateCommonDialog()
	{
		// If a dialog already exists, the assert fires and that dialog is reused, so the caller's
		// SetCommonDialog reconfigures it.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
		if(_nullCommonDialog == null) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if(_commonDialog == null)
		{
			GameObject goCommon = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = goCommon.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// キャラ詳細を開く
	/// </summary>
	/// <param name="card">Card.</param>
	public void ShowCardInfo(CardInfo card)
	{
		ShowCardInfo (card, CharaInfo.SideMenuType.Searcher);
	}

	/// <summary>
	/// キャラ詳細を開く
	/// </summary>
	/// <param name="card">Card.</param>
	public void ShowCardInfo(CardInfo card, CharaInfo.SideMenuType type)
	{
		if(_charaInfo == null)
		{			
			// The detail panel is built once under the dialog root; the first CharaInfo found,
			// counting inactive children, is used.
			_charaInfoPanel = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
			_charaInfoPanel.name = "UI_Root_CharaInfo";
			CharaInfo[] cih = _charaInfoPanel.GetComponentsInChildren<CharaInfo>(true);
			if(cih != null && cih.Length > 0)
			{				
				_charaInfo = cih[0];
			// Initialized only on first creation, with the menu type of that first call; later
			// calls pass their type to Show alone.
			_charaInfo.Initialize(_camera, base.gameObject, type, _root3D);
			}
			else
			{
				_charaInfo = null;
				return;
			}
		}
		_charaInfo.Show(card, type);
	}
	
	private string networkErrorString( DP_RESULT result ) {

		string str = "[D61900]サーバとの通信に失敗しました[-]\n\n電波状況を確認し、改善されない場合は\nサーバが混み合っている可能性があります。\n";
		if ( SequenceManager.IsTutorial() ){
			str += "時間をあけて再度お試しください。";
		}else{
			str += "時間をあけて再度お試しいただくか\n『戻る』でクエストを選び直してください。";
		}
		// The numeric result is appended for support; a result whose integer value is 5 ends the
		// message with "(Err:5)".
		str += "\n(Err:" + (int)result + ")";
		return str;
	}

	#region タップ処理

	/// <summary>
	/// 続けるボタンを押したとき
	/// </summary>
	private void OnClickGo()
	{
		OnClickMap();
	}

	#endregion

	public void SearchMaterialListReset()
	{
		_isInit = false;
		// Restarts from Init, so both lists are requested again and the panel is rebuilt in Start.
		SetSequence(Sequense.Init);
	}

	public void SearchMaterialListStart() {
		// Jumps straight to Start; with _isInit still true, InitSearchMaterial is skipped and only
		// the list-hidden check runs.
		SetSequence(Sequense.Start);
	}

	public void UpdateCardNum()
	{
		_panelCardList.SetCardNumInfo ();
	}
}
