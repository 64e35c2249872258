/*
 * Builds and drives a horizontally scrolling card list for the party, compose, alchemy,
 * material-search and selling screens, where what is shown and how each card may be picked depend
 * on the current PartyManager.ListType. InitCardList must run first to store the sequence object
 * and PartyManager. CreateCardList then fetches a sorted and filtered list, fills a pool of at
 * most 13 CardListItem objects and resets the scroll state, and SetCardTex runs ResetCardState on
 * every pooled item to set its select state and arrow. Each frame, Update refreshes the cost text,
 * recycles pool items as a ring while a long list scrolls, and drives the auto-scroll buttons and
 * scroll bar. Taps and sort-panel results go back to the sequence object by SendMessage, and any
 * changed filter is saved through PartyManager before the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake reads _listPanel, _txtCost and two entries of _autoScrollBtn without null checks, so these
/// inspector fields have to be assigned before the component wakes.
/// </summary>
public class PanelCardList : MonoBehaviour
{
	public Transform _uiRoot;
	public CardResourceManager _resourceManager;
	public GameObject _listPanel;
	/// <summary>
	/// Grid whose cellWidth is the unit for item spacing, the scroll limit _scrollPosMax, SetFocus
	/// offsets and the scroll-bar position.
	/// </summary>
	public UIGrid _listRootChara;
	public UITweener _tweenChara;
	public UITweener _tweenSortButton;
	public GameObject _btnSort;
	public GameObject _nullSortSelect;
	public GameObject _nullWarning;
	public GameObject _nullCostInfo;
	/// <summary>
	/// Card-count group whose y is moved to 5, 20, 195 or 285 depending on list type, cost-up state
	/// and whether the cost info is visible.
	/// </summary>
	public Transform _nullCardNum;
	public UILabel _txtCost;
	public UILabel _txtCardNum;
	public UILabel _noCardInfo;
	public UILabel _txtCostUpTime;
	public GameObject _nullScrollBar;
	public Transform _transScrollBar;
	/// <summary>
	/// Two auto-scroll buttons. Update shows index 0 while the panel x is at or below -10, which is
	/// away from the start, and index 1 while x is at least _scrollPosMax + 10, where more cards
	/// lie ahead.
	/// </summary>
	public GameObject[] _autoScrollBtn;
	public UISprite _listTag;
	/// <summary>
	/// SetListTagType activates only the entry whose array index equals the ListTagType value and
	/// hides the rest.
	/// </summary>
	public GameObject[] _listTagType;
	/// <summary>
	/// World x positions of the two border markers, read once per CreateCardList and passed to
	/// every item through SetScrollBorder.
	/// </summary>
	public Transform _scrollBorderLeft;
	public Transform _scrollBorderRight;
	private PanelCommonDialog _panelCommon;
	private UIPanel _clippedPanel;
	private UIDraggablePanel _charaPanel;
	private Transform _panelTrans;
	/// <summary>
	/// Unfiltered card list fetched once in InitCardList. BringSortList passes it by ref to build
	/// the voice actor, graphic designer and home lists for the sort panel.
	/// </summary>
	private List<PartyManager.MemberData> _allCards;
	/// <summary>
	/// Sorted and filtered list for the current type. The item pool shows a window of at most 13
	/// consecutive entries of it.
	/// </summary>
	private List<PartyManager.MemberData> _cardList;
	/// <summary>
	/// Max acts as "no list yet" after Awake. CreateCardList reapplies display layout and clipping
	/// only when the requested type differs from this stored value.
	/// </summary>
	private PartyManager.ListType _listType;
	private GameObject _seqObj;
	private PartyManager _partyManager;
	private GameObject _tweenEventReceiver;
	private string _reciverFuncName;
	/// <summary>
	/// Pool of at most 13 items. With more than 13 cards it works as a ring buffer, so a slot index
	/// stops matching on-screen order once the list has scrolled.
	/// </summary>
	private List<CardListItem> _listItems;
	private PanelFilterSelect _panelFilter;
	private PanelSearchFilterSelect _panelSearchFilter;
	private PanelAlchemyFilterSelect _panelAlchemyFiiter;
	private int _totalCardNum;
	/// <summary>
	/// Number of cards currently picked as compose or alchemy material or for sale. OnCardTap
	/// checks it against the per-mode limit before another pick is allowed.
	/// </summary>
	private int _curSelectNum;
	private int _totalCost;
	/// <summary>
	/// Set by SetConstInfo but recomputed from player data each frame in costUpDispUpdate while the
	/// cost label is active.
	/// </summary>
	private int _maxCost;
	/// <summary>
	/// _leftMostIdx and _rightMostIdx are the _cardList indices held at the two ends of the pool
	/// window. _anchorIdx is the pool slot of the middle item that Update watches, and it is -1
	/// until CreateCardList runs.
	/// </summary>
	private int _leftMostIdx;
	private int _rightMostIdx;
	private int _anchorIdx;
	/// <summary>
	/// Left and right x limits for the anchor item, set in InitCardList. Passing one shifts the
	/// window by one card.
	/// </summary>
	private float _borderLeft;
	private float _borderRight;
	private bool _updatePanel;
	private bool _isPanelIn;
	private bool _isDispWarning;
	/// <summary>
	/// Clip range captured in Awake, used as the base that SetClippingType modifies, so changes
	/// never accumulate.
	/// </summary>
	private Vector4 _defaultClippingRange;
	/// <summary>
	/// Clips taken from the two scroll buttons' Animation components and sampled by hand in Update
	/// rather than played.
	/// </summary>
	private AnimationClip[] _animScrollBtn;
	private bool _updateScrollBar;
	/// <summary>
	/// _scrollStep is the scroll-bar length per card (760 / card count). _scrollPosMax is the most
	/// negative panel x the list can reach.
	/// </summary>
	private float _scrollStep;
	private float _scrollPosMax;
	/// <summary>
	/// -1, 0 or 1, set by CardListOnPressScroll while a scroll button is held and read by Update.
	/// </summary>
	private int _autoScrollDirection;
	private int _curPartyIdx;
	private bool _isConquestMode;
	/// <summary>
	/// Full length of the scroll track and the number of cards the bar length represents at rest.
	/// Both feed the bar width and _scrollPosMax.
	/// </summary>
	private readonly float _scrollBarSize = 760f;
	private readonly float _defScrollScale = 3.8f;
	public PanelCardList()
	{
	}
	/// <summary>
	/// Pool size and window width. Ring recycling in Update and ReplaceTexture only happens when
	/// the list is longer than this.
	/// </summary>
	private static readonly int _itemNum = 13;
	/// <summary>
	/// Puts the panel into an empty starting state and caches the clipping panel, draggable panel
	/// and transform that the rest of the class uses.
	/// </summary>
	private void Awake()
	{
		this._allCards = null;
		this._cardList = null;
		this._leftMostIdx = 0;
		this._rightMostIdx = 0;
		this._anchorIdx = -1;
		this._totalCost = 0;
		this._maxCost = 0;
		this._txtCost.text = string.Empty;
		this._clippedPanel = this._listPanel.GetComponent<UIPanel>();
		this._defaultClippingRange = this._clippedPanel.clipRange;
		this._charaPanel = this._listPanel.GetComponent<UIDraggablePanel>();
		this._panelTrans = this._listPanel.transform;
		this._animScrollBtn = new AnimationClip[2];
		// In the tutorial the scroll buttons are hidden and never get a press listener, and Update
		// also skips all scroll-button handling.
		for (int i = 0; i < 2; i++)
		{
			this._animScrollBtn[i] = this._autoScrollBtn[i].GetComponent<Animation>().clip;
			if (SequenceManager.IsTutorial())
			{
				this._autoScrollBtn[i].SetActive(false);
			}
			else
			{
				this._autoScrollBtn[i].SetActive(true);
				UIEventListener listener = UIEventListener.Get(this._autoScrollBtn[i]);
				listener.onPress += new UIEventListener.BoolDelegate(this.CardListOnPressScroll);
			}
		}
		this._autoScrollDirection = 0;
		this._listItems = new List<CardListItem>();
		this._updatePanel = false;
		this._isPanelIn = false;
		this._isDispWarning = false;
		this._panelFilter = null;
		this._panelSearchFilter = null;
		this._panelAlchemyFiiter = null;
		this._tweenEventReceiver = null;
		this._reciverFuncName = string.Empty;
		this._updateScrollBar = false;
		this._nullScrollBar.SetActive(false);
		// Max marks that no list type has been applied yet.
		this._listType = PartyManager.ListType.Max;
		this._nullCardNum.gameObject.SetActive(true);
		this._nullCostInfo.SetActive(true);
		this._curPartyIdx = 0;
	}
	/// <summary>
	/// Stores the type, conquest flag and collaborators, then applies the layout for the type.
	/// Borders are ±300 scaled by the UI root's x scale, so a scale of 1 gives -300 and 300.
	/// SetClippingType is not called here, and because the type is stored, a later CreateCardList
	/// with the same type also skips it.
	/// </summary>
	public void InitCardList(GameObject sequenceObj, PartyManager partyManager, PartyManager.ListType type, bool isConquest)
	{
		this._listType = type;
		this._isConquestMode = isConquest;
		this.SetListDispItems(type);
		this._seqObj = sequenceObj;
		this._partyManager = partyManager;
		this._totalCardNum = 0;
		this._curSelectNum = 0;
		this._borderLeft = -300f * this._uiRoot.localScale.x;
		this._borderRight = 300f * this._uiRoot.localScale.x;
		this._updatePanel = false;
		// The full list uses SortType.Max, Filter_Normal and no filter lists. It is only used as
		// input for building the sort panel's lists.
		this._allCards = this._partyManager.GetAllCards(PartyManager.SortType.Max, PartyManager.FilterCategoryType.Filter_Normal, null, null);
		// Clears the static flag that ExecFilterSort treats as a forced change.
		PartyManager.ResetSortWeaponChanged();
	}
	/// <summary>
	/// In NGUI, clipRange holds center x, center y, width and height. Selling and CheckSelling move
	/// the center to y 49 with height 542, and every other type returns to the default from Awake.
	/// The panel is disabled while clipping changes and its position is zeroed, so the list starts
	/// at its origin.
	/// </summary>
	public void SetClippingType(PartyManager.ListType type)
	{
		this._clippedPanel.enabled = false;
		Vector4 defaultClippingRange = this._defaultClippingRange;
		if (type == PartyManager.ListType.Selling || type == PartyManager.ListType.CheckSelling)
		{
			defaultClippingRange.y = 49f;
			defaultClippingRange.w = 542f;
		}
		this._clippedPanel.clipRange = defaultClippingRange;
		this._listPanel.transform.localPosition = Vector3.zero;
		this._clippedPanel.enabled = true;
	}
	/// <summary>
	/// Formats the cost label as total/max, with the total in red when it exceeds the max. For
	/// example, 52 and 50 show a red 52 followed by /50. The max turns red while the player's
	/// cost-up effect is active.
	/// </summary>
	public void SetConstInfo(int totalCost, int costMax)
	{
		this._totalCost = totalCost;
		this._maxCost = costMax;
		string maxCostText = string.Empty;
		if (DataManager.user.player.onCostUpAffect)
		{
			maxCostText += NGUIFontColorTag.red;
			maxCostText += this._maxCost.ToString();
			maxCostText += "[-]";
		}
		else
		{
			maxCostText += this._maxCost.ToString();
		}
		if (totalCost <= costMax)
		{
			this._txtCost.text = totalCost + "/" + maxCostText;
		}
		else
		{
			this._txtCost.text = NGUIFontColorTag.red + totalCost + "[-]/" + maxCostText;
		}
	}
	/// <summary>
	/// Picks label position and scale from the digit count of cardMax: 1000 or more gives x 5.5 and
	/// scale 20, 100 to 999 gives x 6 and scale 22, and below 100 gives x 8 and scale 26. For
	/// example, 350 lands in the middle case. The text is then the owned count over cardMax.
	/// </summary>
	public void SetCardNumInfo()
	{
		int cardSize = DataManager.user.player.card.Length;
		int cardMax = DataManager.user.player.cardMax;
		if (cardMax / 1000 > 0)
		{
			if (cardMax / 1000 > 0)
			{
				this._txtCardNum.cachedTransform.localPosition = new Vector3(5.5f, -25f, -3f);
				this._txtCardNum.cachedTransform.localScale = new Vector3(20f, 26f, 1f);
			}
			else if (cardMax / 100 > 0)
			{
				this._txtCardNum.cachedTransform.localPosition = new Vector3(6f, -25f, -3f);
				this._txtCardNum.cachedTransform.localScale = new Vector3(22f, 26f, 1f);
			}
			else
			{
				this._txtCardNum.cachedTransform.localPosition = new Vector3(8f, -25f, -3f);
				this._txtCardNum.cachedTransform.localScale = new Vector3(26f, 26f, 1f);
			}
		}
		else if (cardMax / 100 > 0)
		{
			this._txtCardNum.cachedTransform.localPosition = new Vector3(6f, -25f, -3f);
			this._txtCardNum.cachedTransform.localScale = new Vector3(22f, 26f, 1f);
		}
		else
		{
			this._txtCardNum.cachedTransform.localPosition = new Vector3(8f, -25f, -3f);
			this._txtCardNum.cachedTransform.localScale = new Vector3(26f, 26f, 1f);
		}
		this._txtCardNum.text = cardSize + "/" + cardMax;
	}
	private void Update()
	{
		// Runs before the _updatePanel check, so the cost text and card-count layout keep
		// refreshing while the list is paused.
		this.costUpDispUpdate();
		if (!this._updatePanel)
		{
			return;
		}
		if (!SequenceManager.IsTutorial())
		{
			float x = this._panelTrans.localPosition.x;
			// While a scroll button is held, the list keeps scrolling until it is within 10 units
			// of the end it is moving toward, and both button animations are frozen at their first
			// frame.
			if (this._autoScrollDirection != 0)
			{
				if ((this._autoScrollDirection < 0 && x > this._scrollPosMax + 10f) || (this._autoScrollDirection > 0 && x < -10f))
				{
					// Direction -1, from a button whose name contains "R", passes -0.3 to Scroll
					// and moves the content toward _scrollPosMax.
					float scrollAmount = 0.3f * (float)this._autoScrollDirection;
					this._charaPanel.Scroll(scrollAmount);
				}
				this._animScrollBtn[0].SampleAnimation(this._autoScrollBtn[0], 0f);
				this._animScrollBtn[1].SampleAnimation(this._autoScrollBtn[1], 0f);
			}
			else
			{
				// With no button held, each button is shown only while there is room to scroll in
				// its direction, judged against the same 10-unit margins.
				if (x < this._scrollPosMax + 10f)
				{
					if (this._autoScrollBtn[1].activeSelf)
					{
						this._autoScrollBtn[1].SetActive(false);
					}
				}
				else if (!this._autoScrollBtn[1].activeSelf)
				{
					this._autoScrollBtn[1].SetActive(true);
				}
				if (x > -10f)
				{
					if (this._autoScrollBtn[0].activeSelf)
					{
						this._autoScrollBtn[0].SetActive(false);
					}
				}
				else if (!this._autoScrollBtn[0].activeSelf)
				{
					this._autoScrollBtn[0].SetActive(true);
				}
				for (int i = 0; i < 2; i++)
				{
					if (this._autoScrollBtn[i].activeSelf)
					{
						// Sampling at real time modulo the clip length loops the animation on
						// unscaled time, independent of Time.timeScale.
						float sampleTime = Time.realtimeSinceStartup % this._animScrollBtn[i].length;
						this._animScrollBtn[i].SampleAnimation(this._autoScrollBtn[i], sampleTime);
					}
				}
			}
		}
		// Ring recycling moves the window by at most one card per frame. When the middle item
		// crosses the left border and cards remain past the right end, the left end is reused on
		// the right, and the reverse happens at the right border.
		if (this._totalCardNum > PanelCardList._itemNum)
		{
			float currentPosX = this._listItems[this._anchorIdx].GetCurrentPosX();
			if (this._rightMostIdx < this._totalCardNum - 1 && currentPosX < this._borderLeft)
			{
				this._leftMostIdx++;
				this._rightMostIdx++;
				this.ReplaceTexture(1);
			}
			else if (this._leftMostIdx > 0 && currentPosX > this._borderRight)
			{
				this._leftMostIdx--;
				this._rightMostIdx--;
				this.ReplaceTexture(-1);
			}
		}
		// Only set when the list has more than 3 cards.
		if (this._updateScrollBar)
		{
			this.UpdateScrollBar();
		}
	}
	/// <summary>
	/// Shows and tweens in the list and the sort button, then refreshes every item's state with
	/// SetCardTex before input is accepted again through _updatePanel. When the cost info is
	/// hidden, the card count moves up to y 195, and TweenReceiverCardList moves it back to 285
	/// when the panel leaves.
	/// </summary>
	public void BringIn()
	{
		this._tweenChara.cachedGameObject.SetActive(true);
		this._tweenChara.GetComponent<Collider>().enabled = true;
		this._tweenChara.Play(true);
		this.SetCardTex();
		this._btnSort.SetActive(true);
		this._btnSort.GetComponent<Collider>().enabled = true;
		this._tweenSortButton.enabled = true;
		this._tweenSortButton.Play(true);
		if (!this._nullCostInfo.activeSelf)
		{
			Vector3 localPosition = this._nullCardNum.localPosition;
			localPosition.y = 195f;
			this._nullCardNum.localPosition = localPosition;
		}
		this._updatePanel = true;
	}
	/// <summary>
	/// Tweens the list and sort button out. Disabling the sort button's collider makes
	/// BringSortList ignore presses. Any open filter panels are closed, and Material_Seacher also
	/// hides the card count.
	/// </summary>
	public void Dismiss()
	{
		this._tweenChara.GetComponent<Collider>().enabled = true;
		this._tweenChara.Play(false);
		this._btnSort.GetComponent<Collider>().enabled = false;
		this._tweenSortButton.Play(false);
		if (this._panelFilter != null)
		{
			this._panelFilter.Dismiss();
		}
		if (this._panelSearchFilter != null)
		{
			this._panelSearchFilter.Dismiss();
		}
		if (this._panelAlchemyFiiter != null)
		{
			this._panelAlchemyFiiter.Dismiss(true);
		}
		if (this._listType == PartyManager.ListType.Material_Seacher)
		{
			this._nullCardNum.gameObject.SetActive(false);
		}
		this._updatePanel = false;
	}
	/// <summary>
	/// Shows or hides the list at once, without the list tween, and sets _isPanelIn directly.
	/// Hiding closes open filter panels and stops updates. Showing brings the sort button back and
	/// refreshes every item with SetCardTex.
	/// </summary>
	public void Hide(bool hide)
	{
		this._tweenChara.cachedGameObject.SetActive(!hide);
		if (hide)
		{
			if (this._panelFilter != null)
			{
				this._panelFilter.Dismiss();
			}
			if (this._panelSearchFilter != null)
			{
				this._panelSearchFilter.Dismiss();
			}
			if (this._panelAlchemyFiiter != null)
			{
				this._panelAlchemyFiiter.Dismiss(true);
			}
			this._updatePanel = false;
		}
		else
		{
			this._btnSort.SetActive(true);
			this._btnSort.GetComponent<Collider>().enabled = true;
			this._tweenSortButton.Play(true);
			this._updatePanel = true;
			this.SetCardTex();
		}
		this._isPanelIn = !hide;
	}
	/// <summary>
	/// _updatePanel gates Update's scrolling logic and every tap handler in this class.
	/// </summary>
	public void SetUpdateState(bool update)
	{
		this._updatePanel = update;
	}
	public bool IsPanelIn()
	{
		return this._isPanelIn;
	}
	/// <summary>
	/// TweenReceiverCardList sends funcName to this object, with no receiver required.
	/// </summary>
	public void SetTweenEventReceiver(GameObject obj, string funcName)
	{
		this._tweenEventReceiver = obj;
		this._reciverFuncName = funcName;
	}
	public PartyManager.ListType GetCurrentListType()
	{
		return this._listType;
	}
	/// <summary>
	/// Rebuilds the list for a type and party. It reapplies layout when the type changes, reseeds
	/// the selection count, loads the saved sort and filter, fetches cards, fills or trims the item
	/// pool, resets scrolling and sizes the scroll bar. Callers follow it with SetCardTex, which
	/// sets each item's select state.
	/// </summary>
	public void CreateCardList(PartyManager.ListType type, int partyIdx)
	{
		this._tweenChara.cachedGameObject.SetActive(true);
		if (type != this._listType)
		{
			this.SetListDispItems(type);
			this.SetClippingType(type);
		}
		this._listType = type;
		this._curPartyIdx = partyIdx;
		this._curSelectNum = 0;
		// The pick counter restarts from what PartyManager already holds, so earlier picks survive
		// a rebuild.
		if (this._listType == PartyManager.ListType.Compose_Resource || this._listType == PartyManager.ListType.Alchemy)
		{
			this._curSelectNum = this._partyManager.GetComposeResourceNum();
		}
		else if (this._listType == PartyManager.ListType.Selling || this._listType == PartyManager.ListType.CheckSelling)
		{
			this._curSelectNum = this._partyManager.GetSellingCardNum();
		}
		// The window restarts at cards 0 to 12 with the anchor in slot 0. The anchor moves to the
		// middle slot further down, and only when the list is longer than the pool.
		this._leftMostIdx = 0;
		this._rightMostIdx = PanelCardList._itemNum - 1;
		this._anchorIdx = 0;
		// These defaults apply in the tutorial or while the type is Max. Alchemy sorts by card
		// number by default.
		PartyManager.SortType sortType = PartyManager.SortType.Default;
		if (this._listType == PartyManager.ListType.Alchemy)
		{
			sortType = PartyManager.SortType.CardNum;
		}
		PartyManager.FilterCategoryType filterCategoryType = PartyManager.FilterCategoryType.Filter_Normal;
		List<int> filterList = null;
		List<int> filterHomeList = null;
		// Saved filter, home filter, category and sort are loaded per list type and conquest flag.
		// CheckSelling reads Selling's saved sort so both views share one order.
		if (!SequenceManager.IsTutorial() && this._listType != PartyManager.ListType.Max)
		{
			PartyManager.InitSortType();
			filterList = this._partyManager.LoadCardFilterList(this._listType, SeqParty._isConquestParty);
			filterHomeList = this._partyManager.LoadCardFilterHomeList(this._listType, SeqParty._isConquestParty);
			filterCategoryType = PartyManager._cardFilterCategory[(int)this._listType];
			sortType = this._partyManager.LoadCardSortType((this._listType != PartyManager.ListType.CheckSelling) ? this._listType : PartyManager.ListType.Selling, SeqParty._isConquestParty);
		}
		if (this._listType == PartyManager.ListType.Party_Select)
		{
			this._cardList = this._partyManager.GetPartySelectMember(partyIdx, sortType, filterCategoryType, filterList, filterHomeList);
		}
		else if (this._listType == PartyManager.ListType.Party_Other)
		{
			this._cardList = this._partyManager.GetOtherMember(partyIdx, sortType, filterCategoryType, filterList, filterHomeList);
		}
		else if (this._listType == PartyManager.ListType.Compose_Base)
		{
			this._cardList = this._partyManager.GetComposeBaseList(sortType, filterCategoryType, filterList, filterHomeList);
		}
		else if (this._listType == PartyManager.ListType.Compose_Resource)
		{
			this._cardList = this._partyManager.GetComposeResourceList(sortType, filterCategoryType, filterList, filterHomeList);
		}
		else if (this._listType == PartyManager.ListType.Material_Seacher)
		{
			this._cardList = this._partyManager.GetSearchBaseList(sortType, filterCategoryType, filterList, filterHomeList);
		}
		else if (this._listType == PartyManager.ListType.Alchemy)
		{
			this._cardList = this._partyManager.GetAlchemyMaterialList(sortType, filterCategoryType, filterList);
		}
		else
		{
			this._cardList = this._partyManager.GetAllCards(sortType, filterCategoryType, filterList, filterHomeList);
		}
		if (type == PartyManager.ListType.CheckSelling)
		{
			// CheckSelling keeps only cards marked for sale. The i-- makes the element that
			// shifted into slot i get checked too.
			for (int i = 0; i < this._cardList.Count; i++)
			{
				if (!this._partyManager.IsSellingCard(this._cardList[i]._cardInfo.idx))
				{
					this._cardList.RemoveAt(i);
					i--;
				}
			}
		}
		// With no cards, every pooled item is destroyed. The empty-list branch below then shows
		// the no-card text, hides the scroll bar and returns without building items.
		if (this._cardList == null || this._cardList.Count == 0)
		{
			this._totalCardNum = 0;
			this.DestoryAllCardList();
		}
		else
		{
			this._totalCardNum = this._cardList.Count;
		}
		this._resourceManager.UnloadResouces(0, true);
		if (this._totalCardNum == 0)
		{
			this._noCardInfo.cachedGameObject.SetActive(true);
			this._nullScrollBar.SetActive(false);
			this._updateScrollBar = false;
			this.ResetListPositon();
			return;
		}
		this._noCardInfo.cachedGameObject.SetActive(false);
		GameObject itemObj = null;
		CardListItem listItem = null;
		int count = this._listItems.Count;
		// Border x positions are read once and given to every item filled in this pass.
		float borderLeftX = this._scrollBorderLeft.position.x;
		float borderRightX = this._scrollBorderRight.position.x;
		// Never more than 13 items. A 5-card list fills 5 slots.
		int dispNum = PanelCardList._itemNum;
		if (PanelCardList._itemNum > this._totalCardNum)
		{
			dispNum = this._totalCardNum;
		}
		// True only outside conquest when the party being edited is the main party. It is passed
		// to SetPartyTag for every item.
		bool isMainParty = !SeqParty._isConquestParty && this._partyManager.MainPartyIdx == this._curPartyIdx;
		bool isPartySelect = this._listType == PartyManager.ListType.Party_Select;
		GameObject gridObj = this._listRootChara.gameObject;
		GameObject itemPrefab = null;
		// Existing pool items are reused in order, and new ones are instantiated from a prefab
		// loaded at most once per call. Each is named by its card index in three digits, such as
		// CardListItem_007.
		for (int j = 0; j < dispNum; j++)
		{
			if (j >= count)
			{
				if (itemPrefab == null)
				{
					itemPrefab = (Resources.Load("2D/Prefab/Party/CardListItem") as GameObject);
				}
				itemObj = NGUITools.AddChild(gridObj, itemPrefab);
				itemObj.name = string.Format("CardListItem_{0:D3}", j);
				listItem = itemObj.GetComponent<CardListItem>();
				listItem.Initialize(this._resourceManager, base.gameObject, this._cardList[j], isPartySelect);
				listItem.SetIndex(j);
				this._listItems.Add(listItem);
			}
			else
			{
				listItem = this._listItems[j];
				listItem.cachedGameObject.name = string.Format("CardListItem_{0:D3}", j);
				listItem.SetCardInfo(this._cardList[j], isPartySelect);
				listItem.SetIndex(j);
			}
			// In party lists, Party and Sub members get their slot index from PartyManager, other
			// types get -1, and other lists show no party tag.
			if (type == PartyManager.ListType.Party_Select || type == PartyManager.ListType.Party_Other)
			{
				if (this._cardList[j]._type == PartyManager.CharacterType.Party)
				{
					listItem.SetPartyTag(PartyManager.CharacterType.Party, this._partyManager.GetMainPartyIdx(partyIdx, this._cardList[j]._cardInfo.idx), isMainParty);
				}
				else if (this._cardList[j]._type == PartyManager.CharacterType.Sub)
				{
					listItem.SetPartyTag(PartyManager.CharacterType.Sub, this._partyManager.GetSubPartyIdx(partyIdx, this._cardList[j]._cardInfo.idx), isMainParty);
				}
				else
				{
					listItem.SetPartyTag(this._cardList[j]._type, -1, isMainParty);
				}
			}
			else
			{
				listItem.SetPartyTag(PartyManager.CharacterType.None, -1, isMainParty);
			}
			listItem.SetLockState(type == PartyManager.ListType.Party_Other);
			if (this._listType == PartyManager.ListType.Party_Select || this._listType == PartyManager.ListType.Party_Other)
			{
				listItem.SetBGMState(true);
			}
			else
			{
				listItem.SetBGMState(false);
			}
			// A card is shown as not sellable when its sell price is 0, it is locked, or it is in
			// any party deck.
			if (type == PartyManager.ListType.Selling || type == PartyManager.ListType.CheckSelling)
			{
				bool canSell = true;
				if (this._cardList[j]._cardInfo.sellPrice == 0 || this._cardList[j]._cardInfo.locked || this._partyManager.ExistInAnyPartyDeck(this._cardList[j]._cardInfo.idx))
				{
					canSell = false;
				}
				listItem.SetItemForSale(true, canSell);
			}
			else
			{
				listItem.SetItemForSale(false, false);
			}
			if (type == PartyManager.ListType.Party_Select)
			{
				listItem.SetSupporterBtn(true, false);
			}
			else
			{
				listItem.SetSupporterBtn(false);
			}
			if (type == PartyManager.ListType.Compose_Base)
			{
				listItem.SetExpUpTag(true);
			}
			else
			{
				listItem.SetExpUpTag(false);
			}
			if (type == PartyManager.ListType.Material_Seacher)
			{
				listItem.SetSearchUpUpTag(true, DataManager.search.getCurAreaID());
			}
			else
			{
				listItem.SetSearchUpUpTag(false, DataManager.search.getCurAreaID());
			}
			listItem.SetScrollBorder(borderLeftX, borderRightX);
		}
		// Trims items beyond the new card count, walking backward from the last slot. For example,
		// a pool of 13 with 5 cards destroys slots 12 down to 5, and with 13 or more cards nothing
		// is removed.
		for (int k = count - 1; k >= this._totalCardNum; k--)
		{
			CardListItem removeItem = this._listItems[k];
			removeItem.cachedGameObject.SetActive(false);
			NGUITools.Destroy(removeItem.cachedGameObject);
			this._listItems.Remove(removeItem);
		}
		// Springs are stopped and the grid is repositioned before the anchor is set, so items sit
		// at cellWidth steps from the origin.
		this._charaPanel.DisableSpring();
		this._listRootChara.Reposition();
		if (this._totalCardNum > PanelCardList._itemNum)
		{
			// With 13 slots this is slot 6, the middle of the window.
			this._anchorIdx = (PanelCardList._itemNum - 1) / 2;
		}
		this.ResetListPositon();
		// Example with 20 cards: _scrollStep = 760 / 20 = 38 and the bar is 38 × 3.8 = 144.4 wide.
		// _scrollPosMax = -(20 - 3.8) × cellWidth, which is -1620 if cellWidth were 100.
		if (this._totalCardNum > 3)
		{
			this._updateScrollBar = true;
			this._scrollStep = this._scrollBarSize / (float)this._totalCardNum;
			Vector3 localScale = this._transScrollBar.localScale;
			localScale.x = this._scrollStep * this._defScrollScale;
			this._transScrollBar.localScale = localScale;
			this._scrollPosMax = -(this._listRootChara.cellWidth * (float)this._totalCardNum - this._listRootChara.cellWidth * this._defScrollScale);
			Vector3 localPosition = this._nullScrollBar.transform.localPosition;
			// Selling lists are clipped higher and shorter, so their scroll bar sits at y -226
			// instead of -320.
			if (this._listType == PartyManager.ListType.Selling || this._listType == PartyManager.ListType.CheckSelling)
			{
				localPosition.y = -226f;
			}
			else
			{
				localPosition.y = -320f;
			}
			this._nullScrollBar.transform.localPosition = localPosition;
		}
		else
		{
			this._updateScrollBar = false;
		}
		this._nullScrollBar.SetActive(this._updateScrollBar);
		for (int l = 0; l < this._listItems.Count; l++)
		{
			CardListItem item = this._listItems[l];
			item.SetAnimation();
		}
		PartyManager.ResetSortWeaponChanged();
	}
	/// <summary>
	/// Moves the draggable panel by the negative of its current local position, which puts it back
	/// at its origin. Springs are stopped first so no motion is left running.
	/// </summary>
	private void ResetListPositon()
	{
		this._charaPanel.DisableSpring();
		Vector3 localPosition = this._charaPanel.cachedTransform.localPosition;
		localPosition *= -1f;
		this._charaPanel.MoveRelative(localPosition);
	}
	/// <summary>
	/// Indices 0 to 2 leave the position alone. Larger ones shift left by cellWidth × (index - 2)
	/// plus 40, so index 5 with cellWidth 100 moves -340. The move adds to the current position, so
	/// it assumes a freshly reset list, as in the CheckSelling rebuild.
	/// </summary>
	public void SetFocus(int index)
	{
		if (index < 3)
		{
			return;
		}
		float x = -(this._listRootChara.cellWidth * (float)(index - 2));
		x -= 40f;
		this._charaPanel.MoveRelative(new Vector3(x, 0f, 0f));
	}
	/// <summary>
	/// Takes a pool slot index, not a card index. Once the ring has rotated they differ.
	/// Out-of-range slots return null.
	/// </summary>
	public GameObject GetCardItem(int index)
	{
		if (index < 0 || index >= this._listItems.Count)
		{
			return null;
		}
		return this._listItems[index].cachedGameObject;
	}
	public void DisableScrollList(bool disable)
	{
		this._charaPanel.enabled = !disable;
	}
	/// <summary>
	/// Activates only the tag object whose position in _listTagType equals the enum value.
	/// </summary>
	private void SetListTagType(PanelCardList.ListTagType type)
	{
		for (int i = 0; i < this._listTagType.Length; i++)
		{
			this._listTagType[i].SetActive(i == (int)type);
		}
	}
	/// <summary>
	/// Sets the header tag, cost-info visibility and card-count height for a type. Party lists show
	/// cost info, with the count at y 5 and a remaining-time text during a cost-up effect and at y
	/// 20 otherwise. Selling lists hide cost info and put the count at 195. Material search and the
	/// remaining types put it at 285, and material search also hides the count.
	/// </summary>
	private void SetListDispItems(PartyManager.ListType type)
	{
		switch (type)
		{
		case PartyManager.ListType.Party_Other:
		{
			this._nullCostInfo.SetActive(true);
			this._listTag.spriteName = "main_gui_logoV_hikae_01";
			this.SetListTagType(PanelCardList.ListTagType.Design);
			Vector3 localPosition = this._nullCardNum.localPosition;
			if (DataManager.user.player.onCostUpAffect)
			{
				localPosition.y = 5f;
				int costUpAffectTime = DataManager.user.player.CostUpAffectTime;
				// The remaining time is split into days, hours, minutes and seconds. For example,
				// 3725 seconds gives 0, 1, 2 and 5, shown as " 1: 2:05" after the prefix, because
				// {0,2} pads with a space and D2 pads with a zero. More than a day shows only the
				// day count, and under an hour shows minutes and seconds, such as " 2: 5" for 125.
				int days = costUpAffectTime / 86400;
				int hours = costUpAffectTime / 3600 % 24;
				int minutes = costUpAffectTime % 3600 / 60;
				int seconds = costUpAffectTime % 60;
				string remainText = string.Empty;
				remainText = "あと" + string.Format("{0,2}:{1,2}:{2:D2}", hours, minutes, seconds);
				this._txtCostUpTime.enabled = true;
				if (days > 0)
				{
					remainText = "あと" + days + "日";
				}
				else if (hours <= 0)
				{
					remainText = "あと" + string.Format("{0,2}:{1,2}", minutes, seconds);
				}
				this._txtCostUpTime.text = remainText;
			}
			else
			{
				localPosition.y = 20f;
				this._txtCostUpTime.enabled = false;
			}
			this._nullCardNum.localPosition = localPosition;
			break;
		}
		case PartyManager.ListType.Party_Select:
		{
			this._nullCardNum.gameObject.SetActive(true);
			this._nullCostInfo.SetActive(true);
			this._listTag.spriteName = "main_gui_logo_V_sentaku_02";
			this.SetListTagType(PanelCardList.ListTagType.Design);
			Vector3 localPosition2 = this._nullCardNum.localPosition;
			if (DataManager.user.player.onCostUpAffect)
			{
				localPosition2.y = 5f;
				int costUpAffectTime2 = DataManager.user.player.CostUpAffectTime;
				int days = costUpAffectTime2 / 86400;
				int hours = costUpAffectTime2 / 3600 % 24;
				int minutes = costUpAffectTime2 % 3600 / 60;
				int seconds = costUpAffectTime2 % 60;
				string remainText = string.Empty;
				remainText = "あと" + string.Format("{0,2}:{1,2}:{2:D2}", hours, minutes, seconds);
				this._txtCostUpTime.enabled = true;
				if (days > 0)
				{
					remainText = "あと" + days + "日";
				}
				else if (hours <= 0)
				{
					remainText = "あと" + string.Format("{0,2}:{1,2}", minutes, seconds);
				}
			}
			else
			{
				localPosition2.y = 20f;
				this._txtCostUpTime.enabled = false;
			}
			this._nullCardNum.localPosition = localPosition2;
			break;
		}
		case PartyManager.ListType.CheckSelling:
		{
			this._nullCardNum.gameObject.SetActive(true);
			this._nullCostInfo.SetActive(false);
			// CheckSelling switches to the SystemFont tag and keeps whatever sprite the Design tag
			// last had.
			this.SetListTagType(PanelCardList.ListTagType.SystemFont);
			Vector3 localPosition3 = this._nullCardNum.localPosition;
			localPosition3.y = 195f;
			this._nullCardNum.localPosition = localPosition3;
			break;
		}
		case PartyManager.ListType.Selling:
		{
			this._nullCardNum.gameObject.SetActive(true);
			this._nullCostInfo.SetActive(false);
			this._listTag.spriteName = "main_gui_logo_V_sentaku_02";
			this.SetListTagType(PanelCardList.ListTagType.Design);
			Vector3 localPosition4 = this._nullCardNum.localPosition;
			localPosition4.y = 195f;
			this._nullCardNum.localPosition = localPosition4;
			break;
		}
		case PartyManager.ListType.Material_Seacher:
		{
			this._nullCardNum.gameObject.SetActive(false);
			this._nullCostInfo.SetActive(false);
			this._listTag.spriteName = "main_gui_logo_V_sentaku_02";
			this.SetListTagType(PanelCardList.ListTagType.Design);
			Vector3 localPosition5 = this._nullCardNum.localPosition;
			localPosition5.y = 285f;
			this._nullCardNum.localPosition = localPosition5;
			break;
		}
		default:
		{
			this._nullCardNum.gameObject.SetActive(true);
			this._nullCostInfo.SetActive(false);
			this._listTag.spriteName = "main_gui_logo_V_sentaku_02";
			this.SetListTagType(PanelCardList.ListTagType.Design);
			Vector3 localPosition6 = this._nullCardNum.localPosition;
			localPosition6.y = 285f;
			this._nullCardNum.localPosition = localPosition6;
			break;
		}
		}
		// Resizes the tag sprite to its new image after spriteName changes.
		this._listTag.MakePixelPerfect();
	}
	public void ResetCardState()
	{
		for (int i = 0; i < this._listItems.Count; i++)
		{
			this.ResetCardState(i);
		}
	}
	/// <summary>
	/// idx is a pool slot. Sets the item's select state, and in party selection its arrow, from the
	/// current list type and the card's relation to parties, supporters, searches and cost.
	/// </summary>
	public void ResetCardState(int idx)
	{
		CardListItem cardListItem = this._listItems[idx];
		switch (this._listType)
		{
		case PartyManager.ListType.Party_Select:
		{
			bool showArrow = false;
			bool stateDecided = false;
			CardListItem.SwitchArrowType switchArrowType = CardListItem.SwitchArrowType.None;
			CardInfo cardInfo = cardListItem.GetCardInfo();
			// The change target is the party slot item about to be replaced. Without one, its cost
			// counts as 0 in every cost calculation below.
			CardListItem changeTarget = this._partyManager.GetChangeTarget();
			CardInfo targetInfo = null;
			int targetCost = 0;
			if (changeTarget != null)
			{
				targetInfo = changeTarget.GetCardInfo();
				targetCost = changeTarget.GetCost();
			}
			this._nullCardNum.gameObject.SetActive(true);
			int charaId = cardInfo.ID;
			if (targetInfo != null)
			{
				int targetCharaId = targetInfo.ID;
				// Tapping the target card itself offers removal, except for the leader of the main
				// party outside conquest, whose message shows but is not actionable.
				if (targetInfo.idx == cardInfo.idx)
				{
					if (!SeqParty._isConquestParty && changeTarget.GetPartyIdx() == 0 && this._partyManager.MainPartyIdx == this._curPartyIdx)
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "リーダーは\nはずせません", false);
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "パーティから\nはずす", true);
					}
					stateDecided = true;
				}
				else if (targetCharaId != charaId && cardListItem.GetCharaType() == PartyManager.CharacterType.None)
				{
					if (this._partyManager.IsSameCharacter(targetCharaId, charaId))
					{
						if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, charaId, true))
						{
							string message = "絆アビリティに\n同じアルカナが\n設定されて\nいます";
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, message);
							stateDecided = true;
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
						}
					}
					else if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, charaId, true))
					{
						string message = "絆アビリティに\n同じアルカナが\n設定されて\nいます";
						cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, message);
						stateDecided = true;
					}
					else if (this._partyManager.IsExistInParty(this._curPartyIdx, charaId, false))
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
						stateDecided = true;
					}
					else if (this._isConquestMode && (this._partyManager.IsExistInOtherPartySupporter(this._curPartyIdx, charaId) || this._partyManager.IsExistInOtherParty(charaId, this._curPartyIdx)))
					{
						// newCost is the party cost after swapping the target out for this card.
						// For example, a total of 40, target cost 10 and card cost 15 give 45,
						// which is CostOver if the max is 44.
						int newCost = this._totalCost - targetCost + cardListItem.GetCost();
						bool inExpeditionParty = false;
						bool inExpeditionSupporter = false;
						int[] inPartyIdx = this._partyManager.getInPartyIdx(charaId);
						int[] inPartySupporterIdx = this._partyManager.getInPartySupporterIdx(charaId);
						// The index arrays end at their first negative entry. Supporter slots are
						// scanned only when no expedition party was found, so an expedition party
						// outranks an expedition supporter.
						for (int i = 0; i < inPartyIdx.Length; i++)
						{
							if (inPartyIdx[i] < 0)
							{
								break;
							}
							if (DataManager.conquest.isExpeditionParty(inPartyIdx[i]))
							{
								inExpeditionParty = true;
								break;
							}
						}
						if (!inExpeditionParty)
						{
							for (int j = 0; j < inPartySupporterIdx.Length; j++)
							{
								if (inPartySupporterIdx[j] < 0)
								{
									break;
								}
								if (DataManager.conquest.isExpeditionParty(inPartySupporterIdx[j]))
								{
									inExpeditionSupporter = true;
									break;
								}
							}
						}
						// In conquest mode, the state is picked in this order: same character as
						// the target, cost over, same character already a supporter, searching, in
						// an expedition party, in an expedition supporter, then free.
						if (this._partyManager.IsSameCharacter(targetCharaId, charaId))
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
						}
						else if (newCost > this._maxCost)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
						}
						else if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, charaId, false))
						{
							string message = "絆アビリティに\n同じアルカナが\n設定されて\nいます";
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, message);
						}
						else if (DataManager.search.isSearchCharacter(cardInfo.idx))
						{
							string message = string.Empty;
							cardListItem.SetSelectState(CardSelectState.SelectState.InSearcher, message);
						}
						else if (inExpeditionParty)
						{
							string message = string.Empty;
							cardListItem.SetSelectState(CardSelectState.SelectState.InOtherParty, message);
						}
						else if (inExpeditionSupporter)
						{
							string message = string.Empty;
							cardListItem.SetSelectState(CardSelectState.SelectState.InOtherPartySupporter, message);
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
						}
						stateDecided = true;
					}
					else if (DataManager.search.isSearchCharacter(cardInfo.idx))
					{
						int newCost = this._totalCost - targetCost + cardListItem.GetCost();
						if (newCost > this._maxCost)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
						}
						else
						{
							string message = string.Empty;
							cardListItem.SetSelectState(CardSelectState.SelectState.NowSearching, message);
						}
						stateDecided = true;
					}
					else if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, charaId, true))
					{
						string message = "絆アビリティに\n同じアルカナが\n設定されて\nいます";
						cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, message);
						stateDecided = true;
					}
				}
			}
			else if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, charaId, true))
			{
				string message = "絆アビリティに\n同じアルカナが\n設定されて\nいます";
				cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, message);
				stateDecided = true;
			}
			else if (this._isConquestMode && (this._partyManager.IsExistInOtherPartySupporter(this._curPartyIdx, charaId) || this._partyManager.IsExistInOtherParty(charaId, this._curPartyIdx)))
			{
				int newCost = this._totalCost - targetCost + cardListItem.GetCost();
				int[] inPartyIdx2 = this._partyManager.getInPartyIdx(charaId);
				int[] inPartySupporterIdx2 = this._partyManager.getInPartySupporterIdx(charaId);
				bool inExpeditionParty = false;
				bool inExpeditionSupporter = false;
				for (int k = 0; k < inPartyIdx2.Length; k++)
				{
					if (inPartyIdx2[k] < 0)
					{
						break;
					}
					if (DataManager.conquest.isExpeditionParty(inPartyIdx2[k]))
					{
						inExpeditionParty = true;
						break;
					}
				}
				if (!inExpeditionParty)
				{
					for (int l = 0; l < inPartySupporterIdx2.Length; l++)
					{
						if (inPartySupporterIdx2[l] < 0)
						{
							break;
						}
						if (DataManager.conquest.isExpeditionParty(inPartySupporterIdx2[l]))
						{
							inExpeditionSupporter = true;
							break;
						}
					}
				}
				if (newCost > this._maxCost)
				{
					cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
				}
				else if (this._partyManager.IsExistInParty(this._curPartyIdx, charaId, false))
				{
					if (changeTarget != null && changeTarget.GetCharaType() == PartyManager.CharacterType.Party)
					{
						if (cardListItem.GetCharaType() == PartyManager.CharacterType.Sub)
						{
							if (this._totalCost > this._maxCost)
							{
								cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
							}
							else
							{
								cardListItem.SetSelectState(CardSelectState.SelectState.None);
								showArrow = true;
								switchArrowType = CardListItem.SwitchArrowType.Switch;
							}
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
						}
					}
					else if (cardListItem.GetCharaType() == PartyManager.CharacterType.Party)
					{
						if (!SeqParty._isConquestParty && cardListItem.GetPartyIdx() == 0 && this._partyManager.MainPartyIdx == this._curPartyIdx)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, "リーダーは\nはずせません", false);
						}
						else if (this._totalCost > this._maxCost)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
							showArrow = true;
							switchArrowType = CardListItem.SwitchArrowType.Switch;
						}
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
					}
				}
				else if (inExpeditionParty)
				{
					string message = string.Empty;
					cardListItem.SetSelectState(CardSelectState.SelectState.InOtherParty, message);
				}
				else if (inExpeditionSupporter)
				{
					string message = string.Empty;
					cardListItem.SetSelectState(CardSelectState.SelectState.InOtherPartySupporter, message);
				}
				else
				{
					cardListItem.SetSelectState(CardSelectState.SelectState.None);
				}
				stateDecided = true;
			}
			else
			{
				// Outside conquest with no target, party members follow the same switch rules as
				// the conquest branch above.
				if (this._partyManager.IsExistInParty(this._curPartyIdx, charaId, false))
				{
					if (changeTarget != null && changeTarget.GetCharaType() == PartyManager.CharacterType.Party)
					{
						if (cardListItem.GetCharaType() == PartyManager.CharacterType.Sub)
						{
							if (this._totalCost > this._maxCost)
							{
								cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
							}
							else
							{
								cardListItem.SetSelectState(CardSelectState.SelectState.None);
								showArrow = true;
								switchArrowType = CardListItem.SwitchArrowType.Switch;
							}
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
						}
					}
					else if (cardListItem.GetCharaType() == PartyManager.CharacterType.Party)
					{
						if (!SeqParty._isConquestParty && cardListItem.GetPartyIdx() == 0 && this._partyManager.MainPartyIdx == this._curPartyIdx)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter, "リーダーは\nはずせません", false);
						}
						else if (this._totalCost > this._maxCost)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
							showArrow = true;
							switchArrowType = CardListItem.SwitchArrowType.Switch;
						}
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.SameCharacter);
					}
					stateDecided = true;
				}
				else if (DataManager.search.isSearchCharacter(cardInfo.idx))
				{
					int newCost = this._totalCost - targetCost + cardListItem.GetCost();
					if (newCost > this._maxCost)
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
					}
					else
					{
						string message = string.Empty;
						cardListItem.SetSelectState(CardSelectState.SelectState.NowSearching, message);
						stateDecided = true;
					}
				}
			}
			// Fallback for cases not decided above. Cards already in a party get an arrow,
			// including in conquest mode when the cost is over. Other cards are checked for the
			// Encount flag, a non-Chara type, and the cost after the swap.
			if (!stateDecided)
			{
				if (cardListItem.GetCharaType() != PartyManager.CharacterType.None)
				{
					if (this._isConquestMode)
					{
						int[] inPartyIdx3 = this._partyManager.getInPartyIdx(charaId);
						int[] inPartySupporterIdx3 = this._partyManager.getInPartySupporterIdx(charaId);
						bool inExpeditionParty = false;
						bool inExpeditionSupporter = false;
						for (int m = 0; m < inPartyIdx3.Length; m++)
						{
							if (inPartyIdx3[m] < 0)
							{
								break;
							}
							if (DataManager.conquest.isExpeditionParty(inPartyIdx3[m]))
							{
								inExpeditionParty = true;
								break;
							}
						}
						if (!inExpeditionParty)
						{
							for (int n = 0; n < inPartySupporterIdx3.Length; n++)
							{
								if (inPartySupporterIdx3[n] < 0)
								{
									break;
								}
								if (DataManager.conquest.isExpeditionParty(inPartySupporterIdx3[n]))
								{
									inExpeditionSupporter = true;
									break;
								}
							}
						}
						if (this._totalCost > this._maxCost)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
						}
						else if (inExpeditionParty)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.InOtherParty);
						}
						else if (inExpeditionSupporter)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.InOtherPartySupporter);
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
						}
						showArrow = true;
					}
					else if (this._totalCost > this._maxCost)
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.None);
						showArrow = true;
					}
				}
				else if (cardInfo.flag == CardFlag.Encount)
				{
					cardListItem.SetSelectState(CardSelectState.SelectState.NeedEncount);
				}
				else if (cardInfo.type != CardType.Chara)
				{
					cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard);
				}
				else
				{
					int newCost = this._totalCost - targetCost + cardListItem.GetCost();
					if (newCost > this._maxCost)
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.CostOver);
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.None);
						showArrow = true;
					}
				}
			}
			// While the party is within cost, the arrow type becomes Leader when the target is
			// slot 0 of the main party outside conquest. It becomes Switch when both the target
			// and this card are Party or Sub members of the current party.
			if (targetInfo != null && this._totalCost <= this._maxCost)
			{
				if (!SeqParty._isConquestParty && this._curPartyIdx == this._partyManager.MainPartyIdx && this._partyManager.GetMainPartyIdx(this._curPartyIdx, targetInfo.idx) == 0)
				{
					switchArrowType = CardListItem.SwitchArrowType.Leader;
				}
				else if ((this._partyManager.GetCharaType(this._curPartyIdx, targetInfo.idx) == PartyManager.CharacterType.Party || this._partyManager.GetCharaType(this._curPartyIdx, targetInfo.idx) == PartyManager.CharacterType.Sub) && (this._partyManager.GetCharaType(this._curPartyIdx, cardInfo.idx) == PartyManager.CharacterType.Party || this._partyManager.GetCharaType(this._curPartyIdx, cardInfo.idx) == PartyManager.CharacterType.Sub))
				{
					switchArrowType = CardListItem.SwitchArrowType.Switch;
				}
			}
			cardListItem.SetSelectArrow(showArrow, switchArrowType);
			break;
		}
		// Other parties are view-only: every item is neutral, locked, without an arrow, with the
		// BGM indicator on.
		case PartyManager.ListType.Party_Other:
			this._nullCardNum.gameObject.SetActive(true);
			cardListItem.SetSelectState(CardSelectState.SelectState.None);
			cardListItem.SetSelectArrow(false, CardListItem.SwitchArrowType.None);
			cardListItem.SetLockState(true);
			cardListItem.SetBGMState(true);
			break;
		case PartyManager.ListType.Compose_Base:
		{
			this._nullCardNum.gameObject.SetActive(true);
			PartyManager.ComposeType composeType = cardListItem.GetComposeType();
			CardInfo cardInfo = cardListItem.GetCardInfo();
			PartyManager.MemberData memberData = cardListItem.GetMemberData();
			charaParameter charaParam = memberData._charaParam;
			// Cards whose character parameter has master_flag 1, and non-Chara cards, cannot be a
			// compose base. The current base offers deselection.
			if (charaParam != null && charaParam.master_flag == 1)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard);
			}
			else if (cardInfo.type != CardType.Chara)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard);
			}
			else if (composeType == PartyManager.ComposeType.Base)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "ベースから\nはずす", true);
			}
			else
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.None);
			}
			cardListItem.SetLockState(false);
			cardListItem.SetBGMState(false);
			break;
		}
		// The first check that holds sets the message, so a party member that is also locked shows
		// the party-member message.
		case PartyManager.ListType.Compose_Resource:
		{
			this._nullCardNum.gameObject.SetActive(true);
			PartyManager.ComposeType composeType = cardListItem.GetComposeType();
			CardInfo cardInfo = cardListItem.GetCardInfo();
			PartyManager.MemberData memberData = cardListItem.GetMemberData();
			charaParameter charaParam = memberData._charaParam;
			int cID;
			if (this._partyManager.ExistInAnyPartyDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "パーティ\nメンバーは\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInAnySupporterDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "絆アビリティ\n設定中のため\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInConquestPartyDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "討伐隊は\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInConquestSupporterDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "討伐隊の\n絆アビリティに\n設定中です";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInSearch(cardListItem.GetCardInfo().idx))
			{
				string message = "探索中のため\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (cardListItem.GetCardInfo().isExpUp)
			{
				string message = "祝福の像を\n使用中のため\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if ((charaParam != null && charaParam.master_flag == 2) || cardInfo.locked)
			{
				string message = string.Empty;
				if (cardInfo.locked)
				{
					message = "このアルカナは\nロックされて\nいます";
				}
				else
				{
					message = "このアルカナは\n選択できません";
				}
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (composeType == PartyManager.ComposeType.Resource)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "素材から\nはずす", true);
			}
			else
			{
				cID = cardListItem.GetCardInfo().ID;
				// These specific character IDs are selectable only when the current compose base
				// has the same ID.
				if (cID == charaParameter.HERO_CID || cID == charaParameter.HERO_CID_2 || cID == charaParameter.FINA_CID)
				{
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					if (baseCard != null && baseCard.ID == cID)
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.None);
					}
					else
					{
						string message = "このアルカナは\n限界突破のみ\n選択できます";
						cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
					}
				}
				else if (cardInfo.type == CardType.CharaLimitBreak)
				{
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					charaLimitBreakParam cLBParam = memberData._cLBParam;
					// A limit-break card must match the base card and be inside its time window,
					// where a start or end of 0 leaves that side open. For example, start 0 and
					// end 0 is always usable. Both bounds are compared with the server time.
					if (!PartyManager.IsMatchLimitBreakCard(baseCard, cLBParam))
					{
						string message = "このキャラクタ\nーには使用でき\nません";
						cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
					}
					else if ((cLBParam.start_time != 0 && DataManager.getServerTime() < cLBParam.start_time) || (cLBParam.end_time != 0 && cLBParam.end_time < DataManager.getServerTime()))
					{
						string message = "使用期間外\nのため\n選択できません";
						cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
					}
					else
					{
						cardListItem.SetSelectState(CardSelectState.SelectState.None);
					}
				}
				else if (cardInfo.type == CardType.WeaponEvolve)
				{
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					// If nothing is selected as the base, baseCard is null here and the card is
					// shown as unusable.
					charaParameter baseChara = (baseCard != null) ? DataManager.chara.get(baseCard.ID) : null;
					if (baseChara != null && baseChara.master_flag == 4)
					{
						string message = "装備中の武器は\n進化できません";
						cardListItem.SetSelectState(CardSelectState.SelectState.DifferentWeapon, message);
					}
					else
					{
						// Base and material are checked by IsUsableWeaponCard. A false result
						// marks the card as a different weapon.
						bool usable = this.IsUsableWeaponCard(baseCard, cardInfo);
						if (!usable)
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.DifferentWeapon);
						}
						else
						{
							cardListItem.SetSelectState(CardSelectState.SelectState.None);
						}
					}
				}
				else
				{
					cardListItem.SetSelectState(CardSelectState.SelectState.None);
				}
			}
			cardListItem.SetLockState(false);
			cardListItem.SetBGMState(false);
			break;
		}
		// Alchemy blocks only master_flag 2 and locked cards. Picked materials offer deselection.
		case PartyManager.ListType.Alchemy:
		{
			this._nullCardNum.gameObject.SetActive(true);
			PartyManager.ComposeType composeType = cardListItem.GetComposeType();
			CardInfo cardInfo = cardListItem.GetCardInfo();
			PartyManager.MemberData memberData = cardListItem.GetMemberData();
			charaParameter charaParam = memberData._charaParam;
			if ((charaParam != null && charaParam.master_flag == 2) || cardInfo.locked)
			{
				string message = string.Empty;
				if (cardInfo.locked)
				{
					message = "このアルカナは\nロックされて\nいます";
				}
				else
				{
					message = "このアルカナは\n選択できません";
				}
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (composeType == PartyManager.ComposeType.Resource)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "素材から\nはずす", true);
			}
			else
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.None);
			}
			cardListItem.SetLockState(false);
			cardListItem.SetBGMState(false);
			break;
		}
		// For material search, invalid cards and the current base are handled first, then cards
		// already searching. Cards in this or another party, and supporters, are marked but keep a
		// distinct state from invalid.
		case PartyManager.ListType.Material_Seacher:
		{
			this._nullCardNum.gameObject.SetActive(true);
			this._nullCostInfo.SetActive(false);
			PartyManager.ComposeType composeType = cardListItem.GetComposeType();
			CardInfo cardInfo = cardListItem.GetCardInfo();
			PartyManager.MemberData memberData = cardListItem.GetMemberData();
			charaParameter charaParam = memberData._charaParam;
			if (charaParam != null && charaParam.master_flag == 1)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard);
			}
			else if (cardInfo.type != CardType.Chara)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard);
			}
			else if (composeType == PartyManager.ComposeType.Base)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "探索から\nはずす", true);
			}
			else if (DataManager.search.isSearchCharacter(cardInfo.idx))
			{
				string message = "探索中のため\n選択できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.IsExistInParty(this._curPartyIdx, cardInfo.ID, false) || this._partyManager.IsExistInOtherParty(cardInfo.ID, this._curPartyIdx))
			{
				string message = string.Empty;
				cardListItem.SetSelectState(CardSelectState.SelectState.InSearcher, message);
			}
			else if (this._partyManager.IsExistSameCharaInSupporter(this._curPartyIdx, cardInfo.ID, false) || this._partyManager.IsExistInOtherPartySupporter(this._curPartyIdx, cardInfo.ID))
			{
				string message = string.Empty;
				cardListItem.SetSelectState(CardSelectState.SelectState.InSearcherSupporter, message);
			}
			else
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.None);
			}
			cardListItem.SetLockState(false);
			cardListItem.SetBGMState(false);
			break;
		}
		// Selling and CheckSelling use the same blocking order as Compose_Resource, with selling
		// messages, plus a price-0 check. Picked cards offer deselection.
		case PartyManager.ListType.Selling:
		case PartyManager.ListType.CheckSelling:
		{
			this._nullCardNum.gameObject.SetActive(true);
			PartyManager.ComposeType composeType = cardListItem.GetComposeType();
			CardInfo cardInfo = cardListItem.GetCardInfo();
			if (this._partyManager.ExistInAnyPartyDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "パーティ\nメンバーは\n売却できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInAnySupporterDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "絆アビリティ\n設定中のため\n売却できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInConquestPartyDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "遠征部隊は\n売却できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInConquestSupporterDeck(cardListItem.GetCardInfo().idx))
			{
				string message = "遠征部隊の\n絆アビリティに\n設定中です";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (this._partyManager.ExistInSearch(cardListItem.GetCardInfo().idx))
			{
				string message = "探索中のため\n売却できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (cardListItem.GetCardInfo().isExpUp)
			{
				string message = "祝福の像を\n使用中のため\n売却できません";
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (cardInfo.sellPrice == 0 || cardInfo.locked)
			{
				string message = string.Empty;
				if (cardInfo.locked)
				{
					message = "このアルカナは\nロックされて\nいます";
				}
				else
				{
					message = "このアルカナは\n売却できません";
				}
				cardListItem.SetSelectState(CardSelectState.SelectState.InvalidCard, message);
			}
			else if (composeType == PartyManager.ComposeType.Sell)
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.Selecting, "選択から\nはずす", true);
			}
			else
			{
				cardListItem.SetSelectState(CardSelectState.SelectState.None);
			}
			cardListItem.SetBGMState(false);
			break;
		}
		}
	}
	/// <summary>
	/// Returns whether a weapon-evolve card can be used on a base card. Both cards are required.
	/// The base's weapon must not already be the evolve result, and the base must be on the usable
	/// list if that list restricts. The result's job must fit the base character, and the weapon
	/// types must match with base rank at least rank_limit.
	/// </summary>
	public bool IsUsableWeaponCard(CardInfo baseCard, CardInfo resourceCard)
	{
		if (baseCard == null || resourceCard == null)
		{
			return false;
		}
		weaponEvolve evolve = DataManager.weapon.getEvolve(resourceCard.ID);
		if (baseCard.weaponid == evolve.evol_dst)
		{
			return false;
		}
		// Only entries above 0 restrict. For example, [0, 0] allows any base, while [101, 0]
		// allows only base ID 101.
		if (evolve.usable != null && evolve.usable.Length > 0)
		{
			bool matched = false;
			bool restricted = false;
			for (int i = 0; i < evolve.usable.Length; i++)
			{
				if (evolve.usable[i] > 0)
				{
					if (evolve.usable[i] == baseCard.ID)
					{
						matched = true;
						break;
					}
					restricted = true;
				}
			}
			if (restricted && !matched)
			{
				return false;
			}
		}
		weaponParameter baseWeapon = DataManager.weapon.get(baseCard.weaponid);
		weaponParameter evolvedWeapon = DataManager.weapon.get(evolve.evol_dst);
		// Result weapons whose equip_type is at least WARRIOR, other than ALMIGHTY, need the base
		// character's job to match.
		if (evolvedWeapon.equip_type >= JOB_TYPE.WARRIOR && evolvedWeapon.equip_type != JOB_TYPE.ALMIGHTY)
		{
			charaParameter chara = DataManager.chara.get(baseCard.ID);
			if (chara != null && chara.jobtype != evolvedWeapon.equip_type)
			{
				return false;
			}
		}
		// For example, with equal weapon types, base rank 3 and rank_limit 3 pass, but rank 2
		// fails.
		return baseWeapon.type == evolvedWeapon.type && baseWeapon.rank >= evolve.rank_limit;
	}
	/// <summary>
	/// Asks the sequence object to show card details. Party lists send the MemberData, other lists
	/// send the CardInfo, and the resource manager unloads first. Does nothing while updates are
	/// off.
	/// </summary>
	public void OnButtonSelect(CardListItem listItem)
	{
		if (!this._updatePanel)
		{
			return;
		}
		if (this._listType != PartyManager.ListType.Party_Select && this._listType != PartyManager.ListType.Party_Other)
		{
			if (this._listType == PartyManager.ListType.Material_Seacher)
			{
				CardInfo cardInfo = listItem.GetCardInfo();
				if (cardInfo != null)
				{
					this._resourceManager.UnloadResouces(0, true);
					this._seqObj.SendMessage("ShowCardInfo", cardInfo);
				}
			}
			else
			{
				CardInfo cardInfo = listItem.GetCardInfo();
				if (cardInfo != null)
				{
					this._resourceManager.UnloadResouces(0, true);
					this._seqObj.SendMessage("ShowCardInfo", cardInfo);
				}
			}
			return;
		}
		PartyManager.MemberData memberData = listItem.GetMemberData();
		if (memberData != null)
		{
			this._resourceManager.UnloadResouces(0, true);
			this._seqObj.SendMessage("ShowCardInfo", memberData);
		}
	}
	/// <summary>
	/// Forwards lock toggling to the sequence object when the list is active.
	/// </summary>
	public void OnLockSelect(CardListItem listItem)
	{
		if (!this._updatePanel)
		{
			return;
		}
		this._seqObj.SendMessage("OnLockSelect", listItem);
	}
	/// <summary>
	/// Handles a tap according to list type and the item's current select state. States not handled
	/// here do nothing.
	/// </summary>
	public void OnCardTap(CardListItem listItem)
	{
		if (!this._updatePanel)
		{
			return;
		}
		switch (this._listType)
		{
		case PartyManager.ListType.Party_Select:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			bool changed = false;
			// Party selection tries ChangeTypeParty for free cards and for cards in another party,
			// supporter slot, expedition or search. A Selecting card is removed unless it is the
			// main party's leader. Any success tells the sequence object to switch lists and plays
			// a sound.
			if (selectState == CardSelectState.SelectState.None)
			{
				changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			}
			else if (selectState == CardSelectState.SelectState.Selecting)
			{
				if (SeqParty._isConquestParty || this._curPartyIdx != this._partyManager.MainPartyIdx || listItem.GetPartyIdx() != 0)
				{
					changed = this._partyManager.RemoveFromParty(this._curPartyIdx);
				}
			}
			else if (selectState == CardSelectState.SelectState.InOtherParty)
			{
				changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			}
			else if (selectState == CardSelectState.SelectState.InOtherPartySupporter)
			{
				changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			}
			else if (selectState == CardSelectState.SelectState.InExpeditionrParty)
			{
				changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			}
			else if (selectState == CardSelectState.SelectState.NowSearching)
			{
				changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			}
			if (changed)
			{
				this._seqObj.SendMessage("SwitchList", false);
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
			}
			break;
		}
		// Tapping toggles the base: the current base is cleared, and any other valid card becomes
		// the new base, which is reported to the sequence object.
		case PartyManager.ListType.Compose_Base:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			if (selectState != CardSelectState.SelectState.InvalidCard)
			{
				if (selectState == CardSelectState.SelectState.Selecting)
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					CardInfo cardInfo = listItem.GetCardInfo();
					this._partyManager.ChangeTypeCompose(cardInfo, PartyManager.ComposeType.None);
					this._seqObj.SendMessage("DeSelectBaseItem");
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					CardInfo cardInfo = listItem.GetCardInfo();
					this._partyManager.ChangeTypeCompose(cardInfo, PartyManager.ComposeType.Base);
					this._seqObj.SendMessage("SetBaseCharacter", cardInfo);
				}
			}
			break;
		}
		// Material picks update the item, the counter and PartyManager together. A new pick needs
		// state None and fewer than SeqCompose._maxComposeResourceNum picks.
		case PartyManager.ListType.Compose_Resource:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			if (selectState != CardSelectState.SelectState.InvalidCard)
			{
				if (selectState == CardSelectState.SelectState.Selecting)
				{
					listItem.SetSelectState(CardSelectState.SelectState.None);
					this._curSelectNum--;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
				else if (this._curSelectNum < SeqCompose._maxComposeResourceNum && selectState == CardSelectState.SelectState.None)
				{
					listItem.SetSelectState(CardSelectState.SelectState.Selecting, "素材から\nはずす", true);
					this._curSelectNum++;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Resource);
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}
			}
			break;
		}
		// Like material picks, but capped by SeqCompose._maxSellNum. Every change is also reported
		// to the sequence object so it can update its sale selection.
		case PartyManager.ListType.Selling:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			if (selectState != CardSelectState.SelectState.InvalidCard)
			{
				if (selectState == CardSelectState.SelectState.Selecting)
				{
					listItem.SetSelectState(CardSelectState.SelectState.None);
					this._curSelectNum--;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
					this._seqObj.SendMessage("DeSelectSellingCard", listItem);
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
				else if (this._curSelectNum < SeqCompose._maxSellNum && selectState == CardSelectState.SelectState.None)
				{
					listItem.SetSelectState(CardSelectState.SelectState.Selecting, "選択から\nはずす", true);
					this._curSelectNum++;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Sell);
					this._seqObj.SendMessage("SelectSellingCard", listItem);
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}
			}
			break;
		}
		// Every card in the check view is already for sale, so any tap deselects it. The view is
		// then rebuilt without it and focused one card earlier, so the scroll stays near the
		// removed card.
		case PartyManager.ListType.CheckSelling:
		{
			listItem.SetSelectState(CardSelectState.SelectState.None);
			this._curSelectNum--;
			this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
			this._seqObj.SendMessage("DeSelectSellingCard", listItem);
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			if (this.GetCurrentListType() == PartyManager.ListType.CheckSelling)
			{
				// The card index is read before the rebuild replaces the item's contents.
				int index = listItem.GetIndex();
				this.CreateCardList(PartyManager.ListType.CheckSelling, this._partyManager.MainPartyIdx);
				this.SetCardTex();
				this.SetFocus(index - 1);
			}
			break;
		}
		case PartyManager.ListType.Material_Seacher:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			if (selectState != CardSelectState.SelectState.InvalidCard)
			{
				if (selectState == CardSelectState.SelectState.Selecting)
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					CardInfo cardInfo = listItem.GetCardInfo();
					this._partyManager.ChangeTypeCompose(cardInfo, PartyManager.ComposeType.None);
					this._seqObj.SendMessage("DeSelectBaseItem");
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					CardInfo cardInfo = listItem.GetCardInfo();
					this._partyManager.ChangeTypeCompose(cardInfo, PartyManager.ComposeType.Base);
					this._seqObj.SendMessage("SetBaseCharacter", cardInfo);
				}
			}
			break;
		}
		case PartyManager.ListType.Alchemy:
		{
			CardSelectState.SelectState selectState = listItem.GetSelectState();
			if (selectState != CardSelectState.SelectState.InvalidCard)
			{
				if (selectState == CardSelectState.SelectState.Selecting)
				{
					listItem.SetSelectState(CardSelectState.SelectState.None);
					this._curSelectNum--;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
					// Alchemy picks work like material picks, capped by
					// AlchemyBase._maxAlchemyMaterialNum.
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
				else if (this._curSelectNum < AlchemyBase._maxAlchemyMaterialNum && selectState == CardSelectState.SelectState.None)
				{
					listItem.SetSelectState(CardSelectState.SelectState.Selecting, "素材から\nはずす", true);
					this._curSelectNum++;
					this._partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Resource);
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}
			}
			break;
		}
		}
	}
	/// <summary>
	/// Resyncs the pick counter from PartyManager, using the same rules as CreateCardList. Other
	/// types get 0.
	/// </summary>
	public void UpdateSelectedCardNum()
	{
		this._curSelectNum = 0;
		if (this._listType == PartyManager.ListType.Compose_Resource || this._listType == PartyManager.ListType.Alchemy)
		{
			this._curSelectNum = this._partyManager.GetComposeResourceNum();
		}
		else if (this._listType == PartyManager.ListType.Selling || this._listType == PartyManager.ListType.CheckSelling)
		{
			this._curSelectNum = this._partyManager.GetSellingCardNum();
		}
	}
	public int GetSelectedCardNum()
	{
		return this._curSelectNum;
	}
	/// <summary>
	/// Enables each pooled item, recomputes its select state and sets its supporter button.
	/// BringIn, Hide and each rebuild call it.
	/// </summary>
	public void SetCardTex()
	{
		for (int i = 0; i < this._listItems.Count; i++)
		{
			CardListItem cardListItem = this._listItems[i];
			cardListItem.EnableItem();
			this.ResetCardState(i);
			if (this._listType == PartyManager.ListType.Party_Select)
			{
				cardListItem.SetSupporterBtn(true, false);
			}
			else
			{
				cardListItem.SetSupporterBtn(false);
			}
		}
	}
	public bool IsSortListIn()
	{
		// Alchemy checks its own filter panel. Every other type, material search included, checks
		// _panelFilter.
		if (this._listType == PartyManager.ListType.Alchemy)
		{
			return !(this._panelAlchemyFiiter == null) && this._panelAlchemyFiiter.IsPanelIn();
		}
		return !(this._panelFilter == null) && this._panelFilter.IsPanelIn();
	}
	/// <summary>
	/// Hides and destroys every pooled item, then empties the pool.
	/// </summary>
	private void DestoryAllCardList()
	{
		for (int i = 0; i < this._listItems.Count; i++)
		{
			CardListItem cardListItem = this._listItems[i];
			cardListItem.cachedGameObject.SetActive(false);
			NGUITools.Destroy(cardListItem.cachedGameObject);
		}
		this._listItems.Clear();
	}
	/// <summary>
	/// Opens the sort/filter panel for the current list type. The sort button's collider is off
	/// after Dismiss, so presses then are ignored. The voice actor, designer and home lists are
	/// rebuilt from _allCards first.
	/// </summary>
	private void BringSortList()
	{
		if (!this._btnSort.GetComponent<Collider>().enabled)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._partyManager.CreateVoiceActorList(ref this._allCards);
		this._partyManager.CreateGraphicDesignerList(ref this._allCards);
		this._partyManager.CreateCharaHomeList(ref this._allCards);
		if (this._listType == PartyManager.ListType.Material_Seacher)
		{
			this.BringSearchSortList();
		}
		else if (this._listType == PartyManager.ListType.Alchemy)
		{
			this.BringAlchemySortList();
		}
		else
		{
			// The general filter panel is created once and kept. It calls back ExecFilterSort on
			// this object by name.
			if (this._panelFilter == null)
			{
				GameObject panelObj = NGUITools.AddChild(this._nullSortSelect, Resources.Load("2D/Prefab/Party/PanelFilterSelect") as GameObject);
				this._panelFilter = panelObj.GetComponent<PanelFilterSelect>();
				this._panelFilter.CreatePanel(base.gameObject, "ExecFilterSort", this._partyManager);
			}
			int listIdx = (int)this._listType;
			// Each time it opens, the panel starts from the stored category, filters, home filters
			// and sort for this list type.
			this._panelFilter.Initialize(PartyManager._cardFilterCategory[listIdx], PartyManager._cardFilterIdx[listIdx], PartyManager._cardFilterHomeIdx[listIdx], PartyManager._cardSortType[listIdx]);
			this._panelFilter.SetVisibleItemsByType(this._listType);
			this._panelFilter.BringIn();
		}
	}
	private void BringSearchSortList()
	{
		if (this._panelSearchFilter == null)
		{
			// Created once and reused. It calls back ExecFilterSearchSort by name and is then
			// limited to this list's card types.
			GameObject panelObj = NGUITools.AddChild(this._nullSortSelect, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchFilterSelect") as GameObject);
			this._panelSearchFilter = panelObj.GetComponent<PanelSearchFilterSelect>();
			this._panelSearchFilter.CreatePanel(base.gameObject, "ExecFilterSearchSort", this._partyManager);
		}
		int listIdx = (int)this._listType;
		this._panelSearchFilter.Initialize(PartyManager._cardFilterCategory[listIdx], PartyManager._cardFilterIdx[listIdx], PartyManager._cardFilterHomeIdx[listIdx], PartyManager._cardSortType[listIdx]);
		this._panelSearchFilter.InitCardTypeFilter(this._listType);
		this._panelSearchFilter.BringIn();
	}
	private void BringAlchemySortList()
	{
		// Created once and reused until DeletedFilterWindow clears the reference. Its result comes
		// back through the BringIn callback instead of by name.
		if (this._panelAlchemyFiiter == null)
		{
			GameObject panelObj = NGUITools.AddChild(this._nullSortSelect, Resources.Load("2D/Prefab/Alchemy/Panel_AlchemyFilterSelect") as GameObject);
			this._panelAlchemyFiiter = panelObj.GetComponent<PanelAlchemyFilterSelect>();
		}
		int listIdx = (int)this._listType;
		this._panelAlchemyFiiter.Initialize(base.gameObject, PartyManager._cardFilterIdx[listIdx], PartyManager._cardSortType[listIdx]);
		this._panelAlchemyFiiter.BringIn(delegate(bool ret)
		{
			this.ExecFilterAlchemySort(ret);
		});
	}
	/// <summary>
	/// Compares the general panel's choices with the stored settings. If anything differs, or the
	/// weapon-sort flag is set, it saves sort and filter and rebuilds the list. The panel is closed
	/// in all cases.
	/// </summary>
	private void ExecFilterSort()
	{
		bool changed = false;
		PartyManager.SortType selectedSort = this._panelFilter.GetSelectedSort();
		PartyManager.SortType curSort = PartyManager._cardSortType[(int)this._listType];
		if (selectedSort != curSort)
		{
			changed = true;
		}
		PartyManager.FilterCategoryType curCategory = PartyManager._cardFilterCategory[(int)this._listType];
		PartyManager.FilterCategoryType selectedFilterType = this._panelFilter.GetSelectedFilterType();
		List<int> curFilter = PartyManager._cardFilterIdx[(int)this._listType];
		List<int> selectedFilter = this._panelFilter.GetSelectedFilter();
		List<int> curFilterHome = PartyManager._cardFilterHomeIdx[(int)this._listType];
		List<int> selectedFilterHome = this._panelFilter.GetSelectedFilterHome();
		List<string> selectedFilterTxt = null;
		// A different category or list length counts as a change at once. For a non-normal
		// category, the text filter is fetched so it is saved instead of the index lists.
		if (selectedFilterType != curCategory || selectedFilter.Count != curFilter.Count || selectedFilterHome.Count != curFilterHome.Count)
		{
			changed = true;
			if (selectedFilterType != PartyManager.FilterCategoryType.Filter_Normal)
			{
				selectedFilterTxt = this._panelFilter.GetSelectedFilterTxt();
			}
		}
		else if (selectedFilterType == PartyManager.FilterCategoryType.Filter_Normal)
		{
			for (int i = 0; i < selectedFilter.Count; i++)
			{
				if (selectedFilter[i] != curFilter[i])
				{
					changed = true;
					break;
				}
			}
			for (int j = 0; j < selectedFilterHome.Count; j++)
			{
				if (selectedFilterHome[j] != curFilterHome[j])
				{
					changed = true;
					break;
				}
			}
		}
		else
		{
			// Text filters are compared up to the shorter length, and a length difference alone
			// already counts as a change.
			List<string> curFilterTxt = PartyManager._cardFilterTxt[(int)this._listType];
			selectedFilterTxt = this._panelFilter.GetSelectedFilterTxt();
			if (curFilterTxt.Count != selectedFilterTxt.Count)
			{
				changed = true;
			}
			for (int k = 0; k < selectedFilterTxt.Count && k < curFilterTxt.Count; k++)
			{
				if (!curFilterTxt[k].Equals(selectedFilterTxt[k]))
				{
					changed = true;
					break;
				}
			}
		}
		// A changed weapon sort forces a rebuild even when every other setting matches, and the
		// flag is cleared here.
		if (PartyManager.IsSortWeaponChanged())
		{
			PartyManager.ResetSortWeaponChanged();
			changed = true;
		}
		if (changed)
		{
			this._partyManager.SaveCardSortType(this._listType, SeqParty._isConquestParty, selectedSort);
			// Text filters and index filters go through different save overloads.
			if (selectedFilterTxt != null)
			{
				this._partyManager.SaveCardFilterList(this._listType, SeqParty._isConquestParty, selectedFilterType, selectedFilterTxt);
			}
			else
			{
				this._partyManager.SaveCardFilterList(this._listType, SeqParty._isConquestParty, selectedFilterType, selectedFilter, selectedFilterHome);
			}
			this.CreateCardList(this._listType, this._curPartyIdx);
			this.SetCardTex();
		}
		this.DismissSortPanel();
	}
	/// <summary>
	/// Same comparison, save and rebuild as ExecFilterSort, for the search panel, without the
	/// weapon-sort flag check.
	/// </summary>
	private void ExecFilterSearchSort()
	{
		bool changed = false;
		PartyManager.SortType selectedSort = this._panelSearchFilter.GetSelectedSort();
		PartyManager.SortType curSort = PartyManager._cardSortType[(int)this._listType];
		if (selectedSort != curSort)
		{
			changed = true;
		}
		PartyManager.FilterCategoryType curCategory = PartyManager._cardFilterCategory[(int)this._listType];
		PartyManager.FilterCategoryType selectedFilterType = this._panelSearchFilter.GetSelectedFilterType();
		List<int> curFilter = PartyManager._cardFilterIdx[(int)this._listType];
		List<int> selectedFilter = this._panelSearchFilter.GetSelectedFilter();
		List<int> curFilterHome = PartyManager._cardFilterHomeIdx[(int)this._listType];
		List<int> selectedFilterHome = this._panelSearchFilter.GetSelectedFilterHome();
		List<string> selectedFilterTxt = null;
		if (selectedFilterType != curCategory || selectedFilter.Count != curFilter.Count || selectedFilterHome.Count != curFilterHome.Count)
		{
			changed = true;
			if (selectedFilterType != PartyManager.FilterCategoryType.Filter_Normal)
			{
				selectedFilterTxt = this._panelSearchFilter.GetSelectedFilterTxt();
			}
		}
		else if (selectedFilterType == PartyManager.FilterCategoryType.Filter_Normal)
		{
			for (int i = 0; i < selectedFilter.Count; i++)
			{
				if (selectedFilter[i] != curFilter[i])
				{
					changed = true;
					break;
				}
			}
			for (int j = 0; j < selectedFilterHome.Count; j++)
			{
				if (selectedFilterHome[j] != curFilterHome[j])
				{
					changed = true;
					break;
				}
			}
		}
		else
		{
			List<string> curFilterTxt = PartyManager._cardFilterTxt[(int)this._listType];
			selectedFilterTxt = this._panelSearchFilter.GetSelectedFilterTxt();
			if (curFilterTxt.Count != selectedFilterTxt.Count)
			{
				changed = true;
			}
			for (int k = 0; k < selectedFilterTxt.Count && k < curFilterTxt.Count; k++)
			{
				if (!curFilterTxt[k].Equals(selectedFilterTxt[k]))
				{
					changed = true;
					break;
				}
			}
		}
		if (changed)
		{
			this._partyManager.SaveCardSortType(this._listType, SeqParty._isConquestParty, selectedSort);
			if (selectedFilterTxt != null)
			{
				this._partyManager.SaveCardFilterList(this._listType, SeqParty._isConquestParty, selectedFilterType, selectedFilterTxt);
			}
			else
			{
				this._partyManager.SaveCardFilterList(this._listType, SeqParty._isConquestParty, selectedFilterType, selectedFilter, selectedFilterHome);
			}
			this.CreateCardList(this._listType, this._curPartyIdx);
			this.SetCardTex();
		}
		this.DismissSortPanel();
	}
	/// <summary>
	/// Called from the alchemy panel's callback. When exec is false, the panel only closes.
	/// Otherwise the sort and index filter are compared, and a change is saved with the normal
	/// category and no home filter, then the list is rebuilt.
	/// </summary>
	private void ExecFilterAlchemySort(bool exec)
	{
		if (exec)
		{
			bool changed = false;
			PartyManager.SortType selectedSort = this._panelAlchemyFiiter.GetSelectedSort();
			PartyManager.SortType curSort = PartyManager._cardSortType[(int)this._listType];
			if (selectedSort != curSort)
			{
				changed = true;
			}
			List<int> curFilter = PartyManager._cardFilterIdx[(int)this._listType];
			List<int> selectedFilter = this._panelAlchemyFiiter.GetSelectedFilter(true);
			if (selectedFilter.Count != curFilter.Count)
			{
				changed = true;
			}
			else
			{
				for (int i = 0; i < selectedFilter.Count; i++)
				{
					if (selectedFilter[i] != curFilter[i])
					{
						changed = true;
						break;
					}
				}
			}
			if (changed)
			{
				this._partyManager.SaveCardSortType(this._listType, SeqParty._isConquestParty, this._panelAlchemyFiiter.GetSelectedSort());
				this._partyManager.SaveCardFilterList(this._listType, PartyManager.FilterCategoryType.Filter_Normal, selectedFilter, null);
				this.CreateCardList(this._listType, this._curPartyIdx);
				this.SetCardTex();
			}
		}
		this.DismissSortPanel();
	}
	/// <summary>
	/// Closes any filter panel that exists and restores the scroll buttons' colliders.
	/// </summary>
	public void DismissSortPanel()
	{
		if (this._panelFilter != null)
		{
			this._panelFilter.Dismiss();
		}
		if (this._panelSearchFilter != null)
		{
			this._panelSearchFilter.Dismiss();
		}
		if (this._panelAlchemyFiiter != null)
		{
			this._panelAlchemyFiiter.Dismiss(true);
		}
		this._autoScrollBtn[0].GetComponent<Collider>().enabled = true;
		this._autoScrollBtn[1].GetComponent<Collider>().enabled = true;
	}
	/// <summary>
	/// Clearing the reference makes the next BringAlchemySortList instantiate a new panel.
	/// </summary>
	private void DeletedFilterWindow()
	{
		this._panelAlchemyFiiter = null;
	}
	/// <summary>
	/// Moves the pool item at the trailing end of the window to the leading end and refills it with
	/// the card that has just come into view. Update has already shifted _leftMostIdx and
	/// _rightMostIdx.
	/// </summary>
	private void ReplaceTexture(int direction)
	{
		this._resourceManager.UnloadResouces(30, false);
		int itemIdx = 0;
		int cardIdx = 0;
		int halfNum = (PanelCardList._itemNum - 1) / 2;
		CardListItem cardListItem = null;
		if (direction > 0)
		{
			// Forward trace with anchor 6: slot (13 + 0) % 13 = 0 is the leftmost item. It moves
			// to slot 12's x plus cellWidth, shows card _rightMostIdx (13 on the first step), and
			// the anchor becomes 7.
			itemIdx = (PanelCardList._itemNum + (this._anchorIdx - halfNum)) % PanelCardList._itemNum;
			cardIdx = this._rightMostIdx;
			cardListItem = this._listItems[itemIdx];
			int edgeIdx = (this._anchorIdx + halfNum) % PanelCardList._itemNum;
			float posX = this._listItems[edgeIdx].GetLocalPositionX();
			posX += this._listRootChara.cellWidth;
			cardListItem.SetLocalPositionX(posX);
			this._anchorIdx = (this._anchorIdx + 1) % PanelCardList._itemNum;
		}
		else
		{
			// Backward: slot (anchor + 6) % 13 is the rightmost item. It moves to the leftmost
			// slot's x minus cellWidth, shows card _leftMostIdx, and the anchor steps back by one,
			// wrapping from 0 to 12.
			itemIdx = (this._anchorIdx + halfNum) % PanelCardList._itemNum;
			cardIdx = this._leftMostIdx;
			cardListItem = this._listItems[itemIdx];
			int edgeIdx = (PanelCardList._itemNum + (this._anchorIdx - halfNum)) % PanelCardList._itemNum;
			float posX = this._listItems[edgeIdx].GetLocalPositionX();
			posX -= this._listRootChara.cellWidth;
			cardListItem.SetLocalPositionX(posX);
			this._anchorIdx = (PanelCardList._itemNum + (this._anchorIdx - 1)) % PanelCardList._itemNum;
		}
		// The recycled item gets the same name, tags, lock, BGM, sale, supporter and exp-up
		// settings that CreateCardList gives a fresh item.
		bool isPartySelect = this._listType == PartyManager.ListType.Party_Select;
		cardListItem.cachedGameObject.name = string.Format("CardListItem_{0:D3}", cardIdx);
		cardListItem.SetCardInfo(this._cardList[cardIdx], isPartySelect);
		cardListItem.SetIndex(cardIdx);
		if (this._listType == PartyManager.ListType.Party_Other || this._listType == PartyManager.ListType.Party_Select)
		{
			bool isMainParty = !SeqParty._isConquestParty && this._partyManager.MainPartyIdx == this._curPartyIdx;
			if (this._cardList[cardIdx]._type == PartyManager.CharacterType.Party)
			{
				cardListItem.SetPartyTag(PartyManager.CharacterType.Party, this._partyManager.GetMainPartyIdx(this._curPartyIdx, this._cardList[cardIdx]._cardInfo.idx), isMainParty);
			}
			else if (this._cardList[cardIdx]._type == PartyManager.CharacterType.Sub)
			{
				cardListItem.SetPartyTag(PartyManager.CharacterType.Sub, this._partyManager.GetSubPartyIdx(this._curPartyIdx, this._cardList[cardIdx]._cardInfo.idx), isMainParty);
			}
			else
			{
				cardListItem.SetPartyTag(this._cardList[cardIdx]._type, -1, isMainParty);
			}
		}
		else if (this._listType == PartyManager.ListType.Material_Seacher)
		{
			cardListItem.SetSearchUpUpTag(true, DataManager.search.getCurAreaID());
		}
		cardListItem.SetLockState(this._listType == PartyManager.ListType.Party_Other);
		if (this._listType == PartyManager.ListType.Party_Select || this._listType == PartyManager.ListType.Party_Other)
		{
			cardListItem.SetBGMState(true);
		}
		else
		{
			cardListItem.SetBGMState(false);
		}
		// Here the sale flag goes through SetSellPrice, using the item's own price, lock and party
		// state.
		if (this._listType == PartyManager.ListType.Selling || this._listType == PartyManager.ListType.CheckSelling)
		{
			bool canSell = true;
			if (cardListItem.GetSellPrice() == 0 || cardListItem.GetCardInfo().locked || this._partyManager.ExistInAnyPartyDeck(cardListItem.GetCardInfo().idx))
			{
				canSell = false;
			}
			cardListItem.SetSellPrice(canSell);
		}
		if (this._listType == PartyManager.ListType.Party_Select)
		{
			cardListItem.SetSupporterBtn(true, false);
		}
		else
		{
			cardListItem.SetSupporterBtn(false);
		}
		if (this._listType == PartyManager.ListType.Compose_Base)
		{
			cardListItem.SetExpUpTag(true);
		}
		else
		{
			cardListItem.SetExpUpTag(false);
		}
		cardListItem.SetCardTex(true);
		// Select state is recomputed for the recycled slot only, then every item's animation is
		// restarted.
		this.ResetCardState(itemIdx);
		for (int i = 0; i < this._listItems.Count; i++)
		{
			CardListItem item = this._listItems[i];
			item.SetAnimation();
		}
	}
	/// <summary>
	/// Places and sizes the scroll bar from the panel x. Past either end the bar shrinks with the
	/// overscroll distance, and it never goes below 16 wide.
	/// </summary>
	private void UpdateScrollBar()
	{
		float x = this._panelTrans.localPosition.x;
		Vector3 localPosition = this._transScrollBar.localPosition;
		Vector3 localScale = this._transScrollBar.localScale;
		// Pulled past the start: the bar stays at 0 and shrinks. For example, x = 76 with a 144.4
		// bar gives (1 - 76 / 760) × 144.4 = 129.96.
		if (x >= -10f)
		{
			localPosition.x = 0f;
			float barScale = 1f - x / this._scrollBarSize;
			barScale *= this._scrollStep * this._defScrollScale;
			if (barScale < 16f)
			{
				barScale = 16f;
			}
			localScale.x = barScale;
			this._transScrollBar.localScale = localScale;
		}
		else if (x <= this._scrollPosMax)
		{
			float barScale = 1f - Mathf.Abs(x - this._scrollPosMax) / this._scrollBarSize;
			barScale *= this._scrollStep * this._defScrollScale;
			if (barScale < 16f)
			{
				barScale = 16f;
			}
			localScale.x = barScale;
			this._transScrollBar.localScale = localScale;
			localPosition.x = this._scrollBarSize - localScale.x;
		}
		else
		{
			// Within range, the bar moves _scrollStep per card scrolled. For example, x = -5
			// cellWidths with a step of 38 puts it at 190.
			localPosition.x = -x / this._listRootChara.cellWidth * this._scrollStep;
			float barScale = this._scrollStep * this._defScrollScale;
			if (barScale < 16f)
			{
				barScale = 16f;
			}
			localScale.x = barScale;
			this._transScrollBar.localScale = localScale;
		}
		this._transScrollBar.localPosition = localPosition;
	}
	/// <summary>
	/// Notifies any registered receiver, then disables the list's collider. A forward tween marks
	/// the panel as in. A reverse tween deactivates it, marks it out and, when cost info is hidden,
	/// puts the card count back at y 285.
	/// </summary>
	private void TweenReceiverCardList()
	{
		if (this._tweenEventReceiver != null)
		{
			this._tweenEventReceiver.SendMessage(this._reciverFuncName, SendMessageOptions.DontRequireReceiver);
		}
		this._tweenChara.GetComponent<Collider>().enabled = false;
		if (this._tweenChara.direction == AnimationOrTween.Direction.Forward)
		{
			this._isPanelIn = true;
			return;
		}
		this._tweenChara.cachedGameObject.SetActive(false);
		this._isPanelIn = false;
		if (!this._nullCostInfo.activeSelf)
		{
			Vector3 localPosition = this._nullCardNum.localPosition;
			localPosition.y = 285f;
			this._nullCardNum.localPosition = localPosition;
		}
	}
	private void TweenReceiverSortBtn()
	{
		// After the sort button tweens backward, it is deactivated.
		if (this._tweenSortButton.direction != AnimationOrTween.Direction.Forward)
		{
			this._btnSort.SetActive(false);
		}
	}
	/// <summary>
	/// Toggles the sort button and sets its default tint to a light grey (212 of 255 per channel).
	/// </summary>
	public void SetSortButtonEnable(bool enable)
	{
		UIButton button = this._btnSort.GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = enable;
			button.defaultColor = new Color(0.83137256f, 0.83137256f, 0.83137256f);
		}
	}
	private void CardListOnPressScroll(GameObject go, bool isPressed)
	{
		// A button whose name contains "R" scrolls with direction -1, and any other scrolls with
		// +1. Releasing stops scrolling.
		if (isPressed)
		{
			if (go.name.Contains("R"))
			{
				this._autoScrollDirection = -1;
			}
			else
			{
				this._autoScrollDirection = 1;
			}
		}
		else
		{
			this._autoScrollDirection = 0;
		}
	}
	/// <summary>
	/// Moves the tapped member into the current party, then removes that character from the first
	/// other party that holds it. Nothing happens for the main party's leader outside conquest.
	/// </summary>
	public void SwitchOtherPartyMember(CardListItem listItem)
	{
		bool changed = false;
		if (SeqParty._isConquestParty || this._curPartyIdx != this._partyManager.MainPartyIdx || listItem.GetPartyIdx() != 0)
		{
			changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			// The change target becomes the previous target when it still holds a card, and
			// otherwise the tapped item. The character removed elsewhere is taken from whichever
			// item was chosen.
			CardListItem preChangeTarget = this._partyManager.GetPreChangeTarget();
			CardInfo cardInfo = preChangeTarget.GetCardInfo();
			int charaID = 0;
			if (cardInfo != null)
			{
				charaID = preChangeTarget.GetCharaID();
				this._partyManager.SetChangeTarget(preChangeTarget);
			}
			else
			{
				charaID = listItem.GetCharaID();
				this._partyManager.SetChangeTarget(listItem);
			}
			int[] inPartyIdx = this._partyManager.getInPartyIdx(charaID);
			for (int i = 0; i < inPartyIdx.Length; i++)
			{
				if (inPartyIdx[i] < 0)
				{
					break;
				}
				if (inPartyIdx[i] != this._curPartyIdx)
				{
					changed |= this._partyManager.RemoveFromPartyAll(inPartyIdx[i], charaID);
					break;
				}
			}
		}
		if (changed)
		{
			this._seqObj.SendMessage("SwitchList", false);
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
	}
	/// <summary>
	/// Like SwitchOtherPartyMember, but removes the character from another party's supporter slots.
	/// It returns early for items without member data.
	/// </summary>
	public void SwitchOtherPartySupporter(CardListItem listItem)
	{
		PartyManager.MemberData memberData = listItem.GetMemberData();
		if (memberData == null)
		{
			return;
		}
		bool changed = false;
		if (SeqParty._isConquestParty || this._curPartyIdx != this._partyManager.MainPartyIdx || listItem.GetPartyIdx() != 0)
		{
			changed = this._partyManager.ChangeTypeParty(this._curPartyIdx, listItem);
			CardListItem preChangeTarget = this._partyManager.GetPreChangeTarget();
			CardInfo cardInfo = preChangeTarget.GetCardInfo();
			int charaID = 0;
			if (cardInfo != null)
			{
				charaID = preChangeTarget.GetCharaID();
				this._partyManager.SetChangeTarget(preChangeTarget);
			}
			else
			{
				charaID = listItem.GetCharaID();
				this._partyManager.SetChangeTarget(listItem);
			}
			int[] inPartySupporterIdx = this._partyManager.getInPartySupporterIdx(charaID);
			for (int i = 0; i < inPartySupporterIdx.Length; i++)
			{
				if (inPartySupporterIdx[i] < 0)
				{
					break;
				}
				if (inPartySupporterIdx[i] != this._curPartyIdx)
				{
					changed |= this._partyManager.RemoveFromPartySupporterAll(inPartySupporterIdx[i], charaID);
					break;
				}
			}
		}
		if (changed)
		{
			this._seqObj.SendMessage("SwitchList", false);
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
	}
	/// <summary>
	/// Refreshes the cost label and warning each frame while the label is visible, recomputing
	/// _maxCost from player data. For party lists it also keeps the cost-up countdown and
	/// card-count height current.
	/// </summary>
	private void costUpDispUpdate()
	{
		if (!this._txtCost.cachedGameObject.activeInHierarchy)
		{
			return;
		}
		string maxCostText = string.Empty;
		if (DataManager.user.player.onCostUpAffect)
		{
			// During cost-up, the max is the larger of costMax + 1 and the limited cost value. For
			// example, costMax 50 with a limit of 60 gives 60, and costMax 60 with a limit of 55
			// gives 61.
			if (DataManager.user.player.costMax >= DataManager.user.player.limited_param.cost.val)
			{
				this._maxCost = DataManager.user.player.costMax + 1;
			}
			else
			{
				this._maxCost = DataManager.user.player.limited_param.cost.val;
			}
			maxCostText += "[FF5050]";
			maxCostText += this._maxCost.ToString();
			maxCostText += "[-]";
		}
		else
		{
			this._maxCost = DataManager.user.player.costMax;
			maxCostText += this._maxCost.ToString();
		}
		if (this._totalCost <= this._maxCost)
		{
			this._txtCost.text = this._totalCost + "/" + maxCostText;
			this._nullWarning.SetActive(false);
		}
		else
		{
			this._txtCost.text = "[FF5050]" + this._totalCost + "[-]/" + maxCostText;
			// Going over cost always turns the total red, but the warning object appears only
			// after setDispWarning(true).
			if (this._isDispWarning)
			{
				this._nullWarning.SetActive(true);
			}
			else
			{
				this._nullWarning.SetActive(false);
			}
		}
		// Only party lists move the card count here. For other types the position is written back
		// unchanged.
		Vector3 localPosition = this._nullCardNum.localPosition;
		if (this._listType == PartyManager.ListType.Party_Other || this._listType == PartyManager.ListType.Party_Select)
		{
			if (DataManager.user.player.onCostUpAffect)
			{
				localPosition.y = 5f;
				int costUpAffectTime = DataManager.user.player.CostUpAffectTime;
				int days = costUpAffectTime / 86400;
				int hours = costUpAffectTime / 3600 % 24;
				int minutes = costUpAffectTime % 3600 / 60;
				int seconds = costUpAffectTime % 60;
				string remainText = string.Empty;
				remainText = "あと" + string.Format("{0,2}:{1,2}:{2:D2}", hours, minutes, seconds);
				this._txtCostUpTime.enabled = true;
				if (days > 0)
				{
					remainText = "あと" + days + "日";
				}
				else if (hours <= 0)
				{
					remainText = "あと" + string.Format("{0,2}:{1,2}", minutes, seconds);
				}
				this._txtCostUpTime.text = remainText;
			}
			else
			{
				this._txtCostUpTime.enabled = false;
				localPosition.y = 20f;
			}
		}
		this._nullCardNum.localPosition = localPosition;
	}
	/// <summary>
	/// Sets whether costUpDispUpdate may show the over-cost warning.
	/// </summary>
	public void setDispWarning(bool flag)
	{
		this._isDispWarning = flag;
	}
	/// <summary>
	/// Values index _listTagType, so their order has to match the order of the tag objects in that
	/// array.
	/// </summary>
	private enum ListTagType
	{
		Design,
		SystemFont,
		SystemFontGreen,
		Max
	}
}
