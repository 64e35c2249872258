/*
 * Runs the card compose and sell screen. Start rebuilds the card list and any still-owned base
 * from the static selection, then the screen waits in Wait, where taps and the Android back key
 * act. Update compares the resource count with the one on show and refreshes counters, frames and
 * buttons. Compose and sell go to the server in Exec; success moves to ComposeResult or rebuilds
 * the sell list, and failure shows a dialog that returns to Wait. The static fields outlive the
 * scene, so the result screen and later visits see the last choices.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ===============================================================
// カード合成・売却画面のシーケンス管理
// ===============================================================
public class SeqCompose : MonoBehaviour
{
	public Camera _camera;
	public CardResourceManager _resourceManager;
	public PanelCardList _panelCardList;
	public ComposeBase _composeBase;
	public GameObject _nullResource;
	public UIButton _btnCompose;
	public UIButton _btnSell;
	public UILabel _txtResourceNum;
	public UILabel _txtSellPrice;
	public GameObject _nullCommonDialog;
	public GameObject _root3D;
	public SeqComposeTutorial _composeTutorial;

	/// <summary>
	/// 画面を開いたときに出す一覧. ComposeMain は合成、Disposal は売却
	/// </summary>
	public enum SceneOpenMode
	{
		ComposeMain,
		Disposal,
	}

	/// <summary>
	/// Static, so it survives scene changes; in this class only ClearComposeData sets it back to
	/// ComposeMain.
	/// </summary>
	public static SceneOpenMode _sceneOpenMode = SceneOpenMode.ComposeMain;
	/// <summary>
	/// Only values above 0 count as chosen in this class's checks, and the value is kept after
	/// leaving so the next Start can pick the base again.
	/// </summary>
	public static long _baseCharaIdx = -1;					// ベースに選んだカード(-1は未選択)
	public static bool _isConquestParty = false;
	public static bool _weaponReinforce = false;			// 武器強化の合成をしたか
	public static readonly int _maxComposeResourceNum = 10;	// 一度に使える素材の数
	public static readonly int _maxSellNum = 30;			// 一度に売却できる数

	private enum State
	{
		Init,
		Wait,
		Exec,
		End,
	}

	/// <summary>
	/// Only Wait accepts input; Exec lasts while a server request is out, and End is set once the
	/// screen is being left, so later taps and back presses are dropped.
	/// </summary>
	private State _state;
	private PartyManager _partyManager;
	private PanelCommonDialog _commonDialog = null;
	private CharaInfo _charaInfo = null;
	/// <summary>
	/// Frame objects are created on first use and then reused.
	/// </summary>
	private List<ItemComposeResource> _resourceItems = new List<ItemComposeResource>();
	/// <summary>
	/// Running total of the sale price of the cards picked for sale; zeroed after a successful
	/// sale.
	/// </summary>
	private int _sellPrice = 0;
	private int _shownResourceNum = 0;		// 数と枠に出している素材の数

	/// <summary>
	/// 合成・売却の選択を忘れる
	/// </summary>
	public static void ClearComposeData()
	{
		_sceneOpenMode = SceneOpenMode.ComposeMain;
		_baseCharaIdx = -1;
		_isConquestParty = false;
		_weaponReinforce = false;
	}

	void Start()
	{
		SoundManager.GetBgmPlayer().Play("BGM_MENU");
		_partyManager = new PartyManager(false);
		// Compose state is reset before the saved base is looked up, so entry starts without
		// earlier picks.
		_partyManager.ResetComposeState();
		// 前回のベースがまだ手元にあれば選び直す
		CardInfo baseCard = (_baseCharaIdx > 0) ? DataManager.user.player.GetCardInfoByIndex(_baseCharaIdx) : null;
		// A saved base of 0 or less, or one no longer found among the player's cards, is dropped.
		if (baseCard == null) {
			_baseCharaIdx = -1;
		}
		PartyManager.ListType type = (_sceneOpenMode == SceneOpenMode.Disposal) ? PartyManager.ListType.Selling : PartyManager.ListType.Compose_Base;
		_panelCardList.InitCardList(gameObject, _partyManager, type, _isConquestParty);
		_panelCardList.SetCardNumInfo();
		if (baseCard != null) {
			_partyManager.ChangeTypeCompose(baseCard, PartyManager.ComposeType.Base);
			_composeBase.SetCardInfo(baseCard, _partyManager.GetCharaType(_partyManager.MainPartyIdx, baseCard.idx), _partyManager.GetMainPartyIdx(_partyManager.MainPartyIdx, baseCard.idx));
		}
		else {
			_composeBase.SetCardInfo(null, PartyManager.CharacterType.None, -1);
		}
		// The list shown first: Selling in Disposal mode, otherwise resources when a base was
		// restored and bases when not.
		_panelCardList.CreateCardList((_sceneOpenMode == SceneOpenMode.Disposal) ? PartyManager.ListType.Selling : (baseCard != null ? PartyManager.ListType.Compose_Resource : PartyManager.ListType.Compose_Base), _partyManager.MainPartyIdx);
		_panelCardList.BringIn();
		_panelCardList.SetCardTex();
		UpdateButtons();
		_state = State.Wait;
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.StartTutorial();
		}
		// Lets a FadeWait transition into this screen finish once setup is done.
		SequenceManager.FinishTransition();
	}

	void Update()
	{
		if (_state != State.Wait) {
			return;
		}
		// 一覧で素材を選び直したら、数・枠・合成ボタンを合わせる
		if (_partyManager.GetComposeResourceNum() != _shownResourceNum) {
			// The count last shown by UpdateButtons is compared each frame, so a pick made in the
			// list shows up on the next frame.
			UpdateButtons();
			if (SequenceManager.IsTutorial()) {
				_composeTutorial.OnTapGUI();
			}
		}
		// The back key is ignored while a transition or system window blocks input.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {
			OnClickBack();
		}
	}

	//=====================================================================
	// 一覧からの知らせ

	/// <summary>
	/// ベースを選んだら一覧をしまう. 素材の一覧は素材の枠から出す
	/// </summary>
	public void SetBaseCharacter(CardInfo card)
	{
		// A null card clears the base and reopens the base list.
		if (card == null) {
			DeSelectBaseItem();
			return;
		}
		_baseCharaIdx = card.idx;
		_composeBase.SetCardInfo(card, _partyManager.GetCharaType(_partyManager.MainPartyIdx, card.idx), _partyManager.GetMainPartyIdx(_partyManager.MainPartyIdx, card.idx));
		_composeBase.SetCardTex();
		_panelCardList.Dismiss();
		UpdateButtons();
	}

	public void DeSelectBaseItem()
	{
		_baseCharaIdx = -1;
		_partyManager.ResetComposeState();
		_composeBase.SetCardInfo(null, PartyManager.CharacterType.None, -1);
		UpdateResources();
		// Without a base the list goes back to offering bases.
		_panelCardList.CreateCardList(PartyManager.ListType.Compose_Base, _partyManager.MainPartyIdx);
		_panelCardList.SetCardTex();
		UpdateButtons();
	}

	public void SelectSellingCard(CardListItem item)
	{
		// Prices add and subtract as cards are picked, so the total holds only while each select
		// is matched by one deselect of the same card.
		_sellPrice += item.GetSellPrice();
		UpdateButtons();
	}

	public void DeSelectSellingCard(CardListItem item)
	{
		_sellPrice -= item.GetSellPrice();
		UpdateButtons();
	}

	/// <summary>
	/// 素材の枠を押したら、その素材を一覧で見せる
	/// </summary>
	public void SelectResourceCard(long cardIdx)
	{
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(cardIdx);
		if (card != null) {
			ShowCardInfo(card);
		}
	}

	/// <summary>
	/// 素材の枠の取り消し
	/// </summary>
	public void RemoveResourceCard(long cardIdx)
	{
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(cardIdx);
		// Setting the compose type to None takes the card out of the resources before the resource
		// list is rebuilt.
		_partyManager.ChangeTypeCompose(card, PartyManager.ComposeType.None);
		_panelCardList.CreateCardList(PartyManager.ListType.Compose_Resource, _partyManager.MainPartyIdx);
		_panelCardList.SetCardTex();
		UpdateButtons();
	}

	public void OnLockSelect(CardListItem listItem)
	{
		_partyManager.IsLockMemberChanged();
		// The reply may come after the screen is gone; comparing this to null (Unity's
		// destroyed-object check) keeps the callback from touching it then. On OK the locked cards
		// are read again.
		DataManager.accessor.changeCardLockState((DP_RESULT res) => {
			if (this == null) { return; }
			if (res == DP_RESULT.OK) {
				_partyManager.GetCurLockedCards();
			}
		}, _partyManager.setLocked, _partyManager.setUnlocked);
	}

	public void ShowCardInfo(PartyManager.MemberData memData)
	{
		if (memData != null) {
			ShowCardInfo(memData._cardInfo);
		}
	}

	public void ShowCardInfo(CardInfo card)
	{
		if (card == null) {
			return;
		}
		// The info panel is built once on first use and kept; if the prefab holds no CharaInfo,
		// nothing is shown.
		if (_charaInfo == null) {
			GameObject panel = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
			panel.name = "UI_Root_CharaInfo";
			CharaInfo[] infos = panel.GetComponentsInChildren<CharaInfo>(true);
			if (infos == null || infos.Length == 0) {
				return;
			}
			_charaInfo = infos[0];
			_charaInfo.Initialize(_camera, gameObject, CharaInfo.SideMenuType.Compose, _root3D);
		}
		// The base card opens with the ComposeBase side menu, any other card with Compose.
		_charaInfo.Show(card, (_baseCharaIdx == card.idx) ? CharaInfo.SideMenuType.ComposeBase : CharaInfo.SideMenuType.Compose);
	}

	//=====================================================================
	// 表示

	/// <summary>
	/// 選んだ素材を枠に並べる
	/// </summary>
	private void UpdateResources()
	{
		PartyManager.MemberData[] resources = _partyManager.GetComposeResources();
		// All _maxComposeResourceNum (10) slots are refreshed: with 3 resources, frames 0 to 2 get
		// them and frames 3 to 9 get null.
		for (int i = 0; i < _maxComposeResourceNum; i++) {
			if (i >= _resourceItems.Count) {
				GameObject obj = NGUITools.AddChild(_nullResource, Resources.Load("2D/Prefab/Compose/ItemComposeResource") as GameObject);
				obj.name = string.Format("ItemComposeResource{0:D2}", i);
				_resourceItems.Add(obj.GetComponent<ItemComposeResource>());
			}
			_resourceItems[i].Initialize(_resourceManager, this, (i < resources.Length) ? resources[i] : null);
		}
	}

	private void UpdateButtons()
	{
		int resourceNum = _partyManager.GetComposeResourceNum();
		// Recording the count here keeps Update from refreshing again for the same count.
		_shownResourceNum = resourceNum;
		// For example, 3 resources show 3/10, and a price of 12345 shows 12,345G.
		_txtResourceNum.text = resourceNum + "/" + _maxComposeResourceNum;
		_txtSellPrice.text = _sellPrice.ToString("#,0") + "G";
		// Compose needs a base above 0 and at least one resource; sell needs at least one card
		// picked for sale.
		_btnCompose.isEnabled = _baseCharaIdx > 0 && resourceNum > 0;
		_btnSell.isEnabled = _partyManager.GetSellingCardNum() > 0;
		UpdateResources();
	}

	private void CreateCommonDialog()
	{
		if (_commonDialog == null) {
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	private void ShowError(DP_RESULT res)
	{
		CreateCommonDialog();
		// Closing the dialog drops it so the next error builds a new one, and puts the screen back
		// in Wait so the buttons work again.
		_commonDialog.SetCommonDialog((bool ret) => {
			if (this == null) { return; }
			_commonDialog.Dismiss();
			_commonDialog = null;
			_state = State.Wait;
		}, PanelCommonDialog.TitleType.None, "ネットワークエラー", "通信に失敗しました。\n(Err: " + (int)res + ")", true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	//=====================================================================
	// ボタン

	/// <summary>
	/// ベースの枠: ベースの一覧を出す
	/// </summary>
	private void OnTapBaseFrame()
	{
		if (_state != State.Wait) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		BringCardListIn(PartyManager.ListType.Compose_Base);
	}

	/// <summary>
	/// 素材の枠: ベースが決まっていれば素材の一覧を出す
	/// </summary>
	private void OnTapResourceFrame()
	{
		// Resources can be picked only once a base is chosen.
		if (_state != State.Wait || _baseCharaIdx <= 0) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		BringCardListIn(PartyManager.ListType.Compose_Resource);
	}

	/// <summary>
	/// 素材の決定: 一覧をしまう
	/// </summary>
	private void OnTapDecide()
	{
		if (_state != State.Wait) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_panelCardList.Dismiss();
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}
	}

	private void BringCardListIn(PartyManager.ListType type)
	{
		_panelCardList.CreateCardList(type, _partyManager.MainPartyIdx);
		_panelCardList.BringIn();
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}
	}

	/// <summary>
	/// 合成の実行. 結果は SeqComposeResult が見せる
	/// </summary>
	private void OnClickCompose()
	{
		if (_state != State.Wait || _baseCharaIdx <= 0) {
			return;
		}
		PartyManager.MemberData[] resources = _partyManager.GetComposeResources();
		if (resources.Length == 0) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}
		long[] materials = new long[resources.Length];
		// The material count and each rarity reach SeqComposeResult through its static fields
		// before the request goes out.
		SeqComposeResult._resourceCharaNum = resources.Length;
		_weaponReinforce = false;
		for (int i = 0; i < resources.Length; i++) {
			materials[i] = resources[i]._cardInfo.idx;
			SeqComposeResult._resourceCharaRarity[i] = resources[i].GetRarity();
			// True when any material is a WeaponReinforce card.
			_weaponReinforce |= resources[i]._cardInfo.type == CardType.WeaponReinforce;
		}
		// The exp-up id sent is 0 when the base is not an exp-up character.
		CharaExpUpInfo expUp = _composeBase.IsExpUpChara() ? _composeBase.GetExpUpInfo() : null;
		// Exec blocks the buttons and the back key until the reply arrives.
		_state = State.Exec;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.execCompose((DP_RESULT res) => {
			// The icon is hidden before the destroyed check, so it goes away even if the screen is
			// gone.
			SequenceManager.ShowProgressIcon(false);
			if (this == null) { return; }
			// On success the compose picks are reset and the screen ends; an error shows
			// ShowError's dialog, which returns to Wait.
			if (res == DP_RESULT.OK) {
				_partyManager.ResetComposeState();
				_state = State.End;
				SequenceManager.ChangeSequence("ComposeResult");
			}
			else {
				ShowError(res);
			}
		}, _baseCharaIdx, materials, (expUp != null) ? expUp.id : 0);
	}

	/// <summary>
	/// 売却の実行
	/// </summary>
	private void OnClickSell()
	{
		if (_state != State.Wait) {
			return;
		}
		PartyManager.MemberData[] sells = _partyManager.GetSellingCards();
		if (sells.Length == 0) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		long[] cards = new long[sells.Length];
		for (int i = 0; i < sells.Length; i++) {
			cards[i] = sells[i]._cardInfo.idx;
		}
		_state = State.Exec;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.sellCard((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) { return; }
			if (res == DP_RESULT.OK) {
				// After a sale the sold cards leave the manager, the total is zeroed, and the
				// Selling list and card count are rebuilt before input opens again.
				_partyManager.RemoveComposedCards(PartyManager.ComposeType.Sell);
				_sellPrice = 0;
				_panelCardList.CreateCardList(PartyManager.ListType.Selling, _partyManager.MainPartyIdx);
				_panelCardList.SetCardNumInfo();
				_panelCardList.SetCardTex();
				UpdateButtons();
				_state = State.Wait;
			}
			else {
				ShowError(res);
			}
		}, cards);
	}

	private void OnClickBack()
	{
		if (_state != State.Wait) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		// End is set first so repeated taps or back presses are dropped; ClearComposeData is not
		// called, so the base choice carries over to the next visit.
		_state = State.End;
		_partyManager.ResetComposeState();
		SequenceManager.ChangeSequence("Map");
	}
}
