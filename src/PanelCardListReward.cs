/*
 * Drives a horizontally scrolling card list panel, used here mainly to pick cards for sale and to
 * review the picked set before a server sell request. CreateCardList turns a caller-supplied
 * CardInfo list into sorted, filtered member data and fills a pool of at most 13 CardListItem
 * objects. When there are more cards than that, Update watches the middle item's position and
 * ReplaceTexture moves an item from one end of the ring to the other and loads the next card into
 * it. Taps reach OnCardTap, which marks cards for sale in PartyManager and keeps running gold and
 * ring totals that drive the sell buttons. Sell builds a confirmation dialog and ExecSell sends
 * the request, then drops the sold cards and messages the sequence object. InitCardList must run
 * before CreateCardList, because it creates the PartyManager and the scroll borders that the rest
 * of the code reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector-assigned references come first. The private fields below hold the list state that
/// Update, CreateCardList and ReplaceTexture share.
/// </summary>
public class PanelCardListReward : MonoBehaviour
{
	public GameObject						_uiRoot;	
	public CardResourceManager				_resourceManager;	
	public GameObject						_listPanel;	
	/// <summary>
	/// Grid whose cellWidth sets the spacing for recycled items. It also converts the panel offset
	/// into a scroll-bar position.
	/// </summary>
	public UIGrid							_listRootChara;	
	public UITweener						_tweenChara;	
	public UITweener						_tweenSortButton;	
	public GameObject						_btnSort;	
	public GameObject						_nullSortSelect;	
	public GameObject						_nullWarning;	
	public GameObject						_nullCommonDialog;	
	public Transform						_nullCardNumInfo;
	public Transform						_nullSelectInfo;	
	public UILabel							_txtCardNum;	
	public UILabel							_txtSelectCardNum;	
	public UILabel							_noCardInfo;	
	public GameObject						_nullScrollBar;	
	public Transform						_transScrollBar;	
	/// <summary>
	/// Only entries 0 and 1 are read, by Awake, Update and the sort-panel methods. Pressing either
	/// sets _autoScrollDirection through CardListOnPressScroll.
	/// </summary>
	public GameObject[]						_autoScrollBtn;
	public UIButton							_btnExecSell;		
	public UIButton							_btnCheckSell;
	public UILabel							_txtSellGoldVal;	
	public UILabel							_txtCurGoldVal_Sell;
	public UILabel							_txtSellRingVal;
	public UILabel							_txtCurRingVal;
	public UISprite							_listTag;	
	public GameObject[]	_listTagType;

	/// <summary>
	/// World x positions passed to every item through SetScrollBorder when CreateCardList fills the
	/// pool.
	/// </summary>
	public Transform _scrollBorderLeft;	
	public Transform _scrollBorderRight;


	private PanelCommonDialog				_panelCommon;	
	/// <summary>
	/// The caller's card list from CreateCardList. It is kept so the two sell screens can be
	/// rebuilt from it, and ExecSell removes sold cards from it.
	/// </summary>
	private List<CardInfo> _cardInfoList;

	private UIPanel							_clippedPanel;	
	private UIDraggablePanel				_charaPanel;	
	private Transform						_panelTrans;	
	/// <summary>
	/// Every card loaded in InitCardList. BringSortList passes it by ref to the PartyManager list
	/// builders when the filter panel opens.
	/// </summary>
	private List<PartyManager.MemberData>	_allCards;	
	/// <summary>
	/// Sorted and filtered member data actually shown. Pool items take their cards from it by
	/// index.
	/// </summary>
	private List<PartyManager.MemberData>	_cardList;	
	private PartyManager.ListType			_listType;	
	private GameObject						_seqObj;
	private PartyManager					_partyManager;	
	private GameObject						_tweenEventReceiver;
	private string							_reciverFuncName;

	/// <summary>
	/// Pool of at most _itemNum items. When there are more cards, the pool acts as a ring, so slot
	/// order no longer matches card order.
	/// </summary>
	private List<CardListItem>				_listItems;	


	private PanelFilterSelect				_panelFilter;	
	private PanelAlchemyFilterSelect		_panelAlchemyFiiter;

	/// <summary>
	/// Count of _cardList. Recycling runs only when it exceeds _itemNum.
	/// </summary>
	private int _totalCardNum;		
	/// <summary>
	/// Number of cards marked for sale or composing, refreshed from PartyManager by
	/// UpdateSelectedCardNum.
	/// </summary>
	private int _curSelectNum;		
	private int _totalCost;			
	private int _maxCost;			

	/// <summary>
	/// Indices into _cardList of the cards at the left and right ends of the pooled window. Update
	/// moves both by one per recycle.
	/// </summary>
	private int _leftMostIdx;		
	private int _rightMostIdx;		
	/// <summary>
	/// Pool slot in the middle of the ring, or -1 until a list is built. CreateCardList sets it to
	/// 6 when there are more than 13 cards, otherwise to 0.
	/// </summary>
	private int _anchorIdx;			

	/// <summary>
	/// Thresholds for the middle item's x position. Crossing either one makes Update recycle one
	/// item.
	/// </summary>
	private float _borderLeft;		
	private float _borderRight;		

	/// <summary>
	/// Length of the scroll track in UI units. Bar width and position are fractions of it.
	/// </summary>
	private readonly float _scrollBarSize = 760.0f;
	/// <summary>
	/// Number of cells treated as visible at once. It sets the bar width and the panel position at
	/// the end of the list.
	/// </summary>
	private readonly float _defScrollScale = 3.8f;
	/// <summary>
	/// Pool size. Being odd, it leaves (13-1)/2 = 6 items on each side of the middle slot.
	/// </summary>
	static readonly int    _itemNum				= 13;	

	private bool			_updatePanel;		
	private bool			_isPanelIn;			
	private bool			_isDispWarning;		

	
	private int _reqGoldVal;

	
	private int _curGoldVal;
	
	/// <summary>
	/// Gold total of cards marked for sale. SelectSellingCard raises it and DeSelectSellingCard
	/// lowers it.
	/// </summary>
	private int _curSellingVal;
	
	/// <summary>
	/// Ring total of cards marked for sale, kept alongside _curSellingVal and shown in the sell
	/// dialog when above 0.
	/// </summary>
	private int _curRingEquivalence;

	private Vector4			_defaultClippingRange;
	private AnimationClip[]	_animScrollBtn;
	private bool			_updateScrollBar;
	private float			_scrollStep;
	/// <summary>
	/// Panel x at which the end of the list reaches the view. It is negative because the panel
	/// moves left to show later cards.
	/// </summary>
	private float			_scrollPosMax;
	/// <summary>
	/// Set to -1, 0 or 1 while an auto-scroll button is held. 0 means no button is pressed.
	/// </summary>
	private int				_autoScrollDirection;

	
	/// <summary>
	/// Values index the _listTagType array, so their order must match that inspector array.
	/// </summary>
	private enum ListTagType
	{
		Design	= 0,
		SystemFont,		
		SystemFontGreen,
		Max
	}

	
	/// <summary>
	/// Caches components and the default clip range before any list call, so SetClippingType can
	/// return to that range later.
	/// </summary>
	private void Awake()
	{
		
		_allCards	= null;
		_cardList	= null;

		
		_leftMostIdx	= 0;
		_rightMostIdx	= 0;
		_anchorIdx		= -1;

		
		_totalCost	= 0;
		_maxCost	= 0;
		
		_clippedPanel			= _listPanel.GetComponent<UIPanel>();
		_defaultClippingRange	= _clippedPanel.clipRange;

		_charaPanel = _listPanel.GetComponent<UIDraggablePanel>();
		_panelTrans = _listPanel.transform;

		
		_animScrollBtn	= new AnimationClip[2];
		// In a tutorial the buttons are hidden and get no press listener, so _autoScrollDirection
		// stays 0.
		for(int i=0; i<2; ++i)
		{
			_animScrollBtn[i] = _autoScrollBtn[i].GetComponent<Animation>().clip;
			//チュートリアルの場合はオートスクロールを表示しない
			if(SequenceManager.IsTutorial())
			{
				_autoScrollBtn[i].SetActive(false);
			}
			else
			{
				_autoScrollBtn[i].SetActive(true);
				UIEventListener listener = UIEventListener.Get(_autoScrollBtn[i]);
				listener.onPress += CardListOnPressScroll;
			}
		}
		_autoScrollDirection = 0;

		
		_listItems	= new List<CardListItem>();

		
		_updatePanel		= false;
		_isPanelIn			= false;
		_isDispWarning		= false;

		
		_panelFilter = null;
		_panelAlchemyFiiter = null;
		
		_tweenEventReceiver	= null;
		_reciverFuncName	= string.Empty;
		
		_updateScrollBar = false;
		_nullScrollBar.SetActive(false);

		
		// Max marks that no list type is set yet. The first CreateCardList with a real type then
		// applies layout and clipping.
		_listType = PartyManager.ListType.Max;

		
		_nullCardNumInfo.gameObject.SetActive( false );
		_nullSelectInfo.gameObject.SetActive( true );
	}

	
	/// <summary>
	/// Must run before CreateCardList. It creates the PartyManager that the list and sell code
	/// read, sets the recycle borders and loads all cards.
	/// </summary>
	public void InitCardList(GameObject sequenceObj, PartyManager.ListType type)
	{
		
		_listType			= type;
		
		SetListDispItems(type);

		
		_seqObj = sequenceObj;

		
		_partyManager = new PartyManager(false);

		
		_totalCardNum	= 0;
		_curSelectNum	= 0;

		
		if(_uiRoot == null)
		{
			_uiRoot = GameObject.Find( "UI_Root" );
		}
		// The ±300 thresholds are scaled by the UI root's x scale; for example, a scale of 0.0025
		// gives -0.75 and 0.75.
		_borderLeft		= -300.0f * _uiRoot.transform.localScale.x;
		_borderRight	=  300.0f * _uiRoot.transform.localScale.x;

		_updatePanel = false;

		
		_allCards	= _partyManager.GetAllCards(PartyManager.SortType.Max, PartyManager.FilterCategoryType.Filter_Normal, null, null);

		UpdateCurrentGoldVal();//自分の現在の売却額・持ってるお金の額を取得してきて更新する

		// The sell buttons start disabled while PartyManager holds no selling cards.
		if(_partyManager.GetSellingCards() == null || _partyManager.GetSellingCards().Length == 0)
		{
			//売却カードが０ならば売却ボタンは選択できないように
			_btnExecSell.isEnabled = false;
			_btnCheckSell.isEnabled = false;
		}

		// Stores a normal filter with empty selection lists for this list type before any list is
		// built.
		_partyManager.SaveCardFilterList(_listType, SeqParty._isConquestParty, PartyManager.FilterCategoryType.Filter_Normal, new List<int>(), new List<int>());
	}

	/// <summary>
	/// リストの種類に合わせてクリッピングレンジと表示リストの位置を設定します。
	/// </summary>
	/// <param name="type">リストの種類</param>
	public void SetClippingType(PartyManager.ListType type)
	{
		// The panel is disabled while its clip range and position change, then enabled again.
		_clippedPanel.enabled = false;
		Vector4 range = _defaultClippingRange;
		if( type == PartyManager.ListType.PresentBoxSelling || type == PartyManager.ListType.CheckSelling )
		{
			// Both sell list types use their own y offset and height for the clip range. Every
			// other type gets the range cached in Awake.
			range.y = 49.0f;	range.w = 542.0f;
		}
		_clippedPanel.clipRange = range;
		_listPanel.transform.localPosition = Vector3.zero;
		_clippedPanel.enabled = true;
	}

	
	/// <summary>
	/// Stores the total and maximum cost in fields.
	/// </summary>
	public void SetConstInfo(int totalCost, int costMax)
	{
		_totalCost = totalCost;
		_maxCost = costMax;
		string maxTxt = string.Empty;
		if(DataManager.user.player.onCostUpAffect)
		{
			maxTxt += NGUIFontColorTag.red;
			maxTxt += _maxCost.ToString();
			maxTxt += "[-]";
		}
		else
		{
			maxTxt += _maxCost.ToString();
		}
	}

	
	/// <summary>
	/// Shows owned cards over the player's card capacity, for example 85/120.
	/// </summary>
	public void SetCardNumInfo()
	{
		int haveNum = DataManager.user.player.card.Length;
		int cardmax = DataManager.user.player.cardMax;

		_txtSelectCardNum.text = haveNum + "/" + cardmax + "\n選択中";
	}

	
	/// <summary>
	/// Refreshes _curSelectNum from PartyManager first, then shows it over the size of the caller's
	/// list. For example, 3 marked out of 40 gives 3/40.
	/// </summary>
	public void SetSelectedCardNumInfo()
	{
		UpdateSelectedCardNum();
		int haveNum = GetSelectedCardNum();
		int totalNum = _cardInfoList.Count;
		_txtSelectCardNum.text = haveNum + "/" + totalNum+ "\n選択中";
	}

	//*****************************************************************
	//更新
	//*****************************************************************
	
	private void Update()
	{
		// Nothing runs until BringIn, Hide(false) or SetUpdateState(true) sets _updatePanel.
		if(!_updatePanel)
			return;
		
		if(!SequenceManager.IsTutorial())
		{
			float locX = _panelTrans.localPosition.x;
			if(_autoScrollDirection != 0)
			{
				// A held button keeps scrolling until the panel is within 10 units of the matching
				// end. Direction -1 heads toward _scrollPosMax and 1 heads toward 0.
				if((_autoScrollDirection < 0 && locX > _scrollPosMax+10.0f) ||
					(_autoScrollDirection > 0 && locX < -10.0f)	)			
				{
					float scrollAmount = 0.3f * _autoScrollDirection;
					_charaPanel.Scroll(scrollAmount);
				}
				
				// While a button is held, both button animations stay on their first frame.
				_animScrollBtn[0].SampleAnimation(_autoScrollBtn[0], 0);
				_animScrollBtn[1].SampleAnimation(_autoScrollBtn[1], 0);
			}
			else
			{
				// With no press, button 1 hides near the end and button 0 hides near the start.
				// Both come back once the panel is between the ends.
				if(locX < _scrollPosMax+10.0f)
				{					
					_autoScrollBtn[1].SetActive(false);
				}
				else if(locX > -10.0f)
				{					
					_autoScrollBtn[0].SetActive(false);
				}
				else if(!_autoScrollBtn[0].activeSelf || !_autoScrollBtn[1].activeSelf)
				{	
					for(int i=0; i<2; ++i)
					{
						_autoScrollBtn[i].SetActive(true);
					}
				}
				
				for(int i=0; i<2; ++i)
				{
					if(_autoScrollBtn[i].activeSelf)
					{
						// Sampling at real time modulo the clip length loops the animation by
						// hand, frame by frame.
						float norm = Time.realtimeSinceStartup % _animScrollBtn[i].length;
						_animScrollBtn[i].SampleAnimation(_autoScrollBtn[i], norm);
					}
				}
			}
		}

		
		// Recycling applies only when the pool is a ring. With 13 or fewer cards, each card has
		// its own item.
		if(_totalCardNum > _itemNum)
		{
			float anchorX = _listItems[_anchorIdx].GetCurrentPosX();
			// If the middle item passes the left border and cards remain past the right end, the
			// window shifts one card right. The mirror case shifts it left while cards remain
			// before index 0.
			if(_rightMostIdx < _totalCardNum-1 && anchorX < _borderLeft)
			{
				_leftMostIdx++;
				_rightMostIdx++;

				
				ReplaceTexture(1);
			}
			else if( _leftMostIdx > 0 && anchorX > _borderRight )
			{
				_leftMostIdx--;
				_rightMostIdx--;

				
				ReplaceTexture(-1);
			}
		}

		
		if(_updateScrollBar)
		{
			UpdateScrollBar();
		}
	}

	//*****************************************************************
	//状態制御
	//*****************************************************************
	
	public void BringIn()
	{
		_tweenChara.cachedGameObject.SetActive( true );
		_tweenChara.GetComponent<Collider>().enabled = true;
		_tweenChara.Play(true);
		SetCardTex();                                 
		
		_btnSort.SetActive( true );
		_btnSort.GetComponent<Collider>().enabled = true;
		_tweenSortButton.enabled = true;
		_tweenSortButton.Play(true);

		_updatePanel = true;
		SetSellButtonState();
	}

	
	/// <summary>
	/// Destroys every pooled item object and forgets the shown list, so the next CreateCardList
	/// creates items from the prefab.
	/// </summary>
	public void ClearCardList()
	{
		for(int i=0; i<_listItems.Count; ++i)
		{
			UnityEngine.Object.DestroyObject( _listItems[i].cachedGameObject );
		}
		_cardList = null;
		_listItems.Clear();
	}

	
	/// <summary>
	/// Clears compose marks in PartyManager and plays both tweens out. It also closes any filter
	/// panel, stops Update and zeroes the sale totals and their labels.
	/// </summary>
	public void Dismiss()
	{
		_partyManager.ResetComposeState();
		
		_tweenChara.GetComponent<Collider>().enabled = true;
		_tweenChara.Play(false);

		_btnSort.GetComponent<Collider>().enabled = false;
		_tweenSortButton.Play(false);

		if(_panelFilter != null)
		{
			_panelFilter.Dismiss();	
		}
		if(_panelAlchemyFiiter != null)
		{
			_panelAlchemyFiiter.Dismiss(true);	
		}
		_nullCardNumInfo.gameObject.SetActive( false );
		_nullSelectInfo.gameObject.SetActive( false );
		_updatePanel = false;

		UpdateSelectedCardNum();
		_curSelectNum = 0;
		_curSellingVal = 0;
		_curRingEquivalence = 0;
		_txtSellGoldVal.text = "+0G";
		_txtSellRingVal.text = "+0個";
	}


	
	/// <summary>
	/// Hiding deactivates the list, closes the filter panels and stops Update. Showing brings back
	/// the sort button, restarts Update and reapplies item states. _isPanelIn changes at once,
	/// without waiting for a tween.
	/// </summary>
	public void Hide(bool hide)
	{
		_tweenChara.cachedGameObject.SetActive(!hide);

		if(hide)
		{
			if(_panelFilter != null)
			{
				_panelFilter.Dismiss();
			}
			if(_panelAlchemyFiiter != null)
			{
				_panelAlchemyFiiter.Dismiss(true);	
			}
			_updatePanel = false;
		}
		else
		{
			_btnSort.GetComponent<Collider>().enabled = true;
			_tweenSortButton.Play(true);

			_updatePanel = true;

			SetCardTex();
		}

		_isPanelIn = !hide;
	}


	
	public bool IsTweenAnimation()
	{
		return _tweenChara.isActiveAndEnabled;
	}

	
	public void SetUpdateState(bool update)
	{
		_updatePanel = update;
	}

	
	public bool IsPanelIn()
	{
		return _isPanelIn;
	}

	
	/// <summary>
	/// TweenReceiverCardList sends funcName to obj each time it runs, if obj is set.
	/// </summary>
	public void SetTweenEventReceiver(GameObject obj, string funcName)
	{
		_tweenEventReceiver	= obj;
		_reciverFuncName	= funcName;
	}

	
	public PartyManager.ListType GetCurrentListType()
	{
		return _listType;
	}

	
	/// <summary>
	/// Rebuilds the shown list. It picks the data for the list type, reuses or creates up to 13
	/// items and trims the rest, then resets position and scroll bar and refreshes counts and sell
	/// buttons. Callers follow it with SetCardTex to apply select states.
	/// </summary>
	public void CreateCardList(PartyManager.ListType type, List<CardInfo> cardList)
	{
		
		_tweenChara.cachedGameObject.SetActive( true );

		_resourceManager.UnloadResouces(0, false);

		
		// Layout and clipping change only when the type differs from the current one.
		if(type != _listType)
		{
			SetListDispItems(type);
			SetClippingType(type);
		}
		
		_listType			= type;

		
		_cardInfoList = cardList;

		
		// A provisional count. A non-empty rebuild recomputes it from PartyManager in
		// SetSelectedCardNumInfo at the end.
		_curSelectNum		= cardList.Count;
		
		// The window starts at cards 0 to 12. _anchorIdx becomes 6 below when there are more than
		// 13 cards.
		_leftMostIdx	= 0;
		_rightMostIdx	= _itemNum - 1;
		_anchorIdx		= 0;

		PartyManager.SortType sortType		= PartyManager.SortType.Default;
		PartyManager.FilterCategoryType filterCategory = PartyManager.FilterCategoryType.Filter_Normal;
		List<int> homeFilterItems			= null;
		List<int> filterItems				= null;
		// Tutorial mode and an unset type keep the default sort and a normal filter with no
		// selections.
		if(!SequenceManager.IsTutorial() && _listType != PartyManager.ListType.Max)
		{
			PartyManager.InitSortType();
			filterItems			= _partyManager.LoadCardFilterList(_listType, SeqParty._isConquestParty);
			homeFilterItems		= _partyManager.LoadCardFilterHomeList(_listType, SeqParty._isConquestParty);
			filterCategory		= PartyManager._cardFilterCategory[(int)_listType];
			// CheckSelling reads the sort stored for PresentBoxSelling, so both sell screens show
			// cards in the same order.
			sortType			= _partyManager.LoadCardSortType(_listType==PartyManager.ListType.CheckSelling? PartyManager.ListType.PresentBoxSelling: _listType, SeqParty._isConquestParty);
		}

		
		// Maps each caller card to member data by idx, then PartyManager sorts and filters the
		// result.
		if(_listType == PartyManager.ListType.PresentBoxSelling)
		{//売却セレクト
			_btnSort.SetActive(true);//売却画面では表示
			
			_cardList = null;
			_cardList = new List<PartyManager.MemberData>();
			_cardList.Clear();
			for(int i=0; i<cardList.Count; i++)
			{
				_cardList.Add(_partyManager.GetMainMemberDataFromIndex(cardList[i].idx));
			}
			_cardList = _partyManager.GetPresentItemList(_cardList, sortType, filterCategory, filterItems, homeFilterItems);

		}
		else if(_listType == PartyManager.ListType.CheckSelling)
		{//売却カード確認
			_btnSort.SetActive(false);//合成確認画面では非表示
			
			if(_cardList == null)
			{
				_cardList = new List<PartyManager.MemberData>();
			}
			// Rebuilt from the cards PartyManager holds as selling. Cards that IsSellingCard no
			// longer accepts are then removed.
			if(_cardList != null)
			{
				_cardList.Clear();
				//リストに売却予定のカードを追加する
				for (int i=0; i<_partyManager.GetSellingCardNum(); i++)
				{ 
					_cardList.Add(_partyManager.GetSellingCards()[i]);
				}
				//売却予定とできないカードを取り除く
				for(int i=0; i<_cardList.Count; i++)
				{
					// After RemoveAt the index steps back, so the card that moved into slot i is
					// checked as well.
					if(!_partyManager.IsSellingCard(_cardList[i]._cardInfo.idx))
					{
						_cardList.RemoveAt(i);
						i--;
					}
				}

			}
		}

		// An empty result destroys all pooled items. Below, the no-card label shows, the scroll
		// bar hides and the list returns to its origin.
		if(_cardList == null || _cardList.Count == 0)
		{
			_totalCardNum	= 0;
			DestoryAllCardList();
		}
		else
		{
			_totalCardNum	= _cardList.Count;
		}

		_resourceManager.UnloadResouces(0, true);

		if(_totalCardNum == 0)
		{
			_noCardInfo.cachedGameObject.SetActive(true);

			
			_nullScrollBar.SetActive(false);
			_updateScrollBar = false;

			ResetListPositon();
			return;
		}
		_noCardInfo.cachedGameObject.SetActive(false);


		GameObject obj = null;
		CardListItem li = null;
		int existNum = _listItems.Count;
		float borderLeft = _scrollBorderLeft.position.x;//画面端までの値
		float borderRight = _scrollBorderRight.position.x;//画面端までの値
		// For example, 5 cards create 5 items, while 40 cards create 13 and the rest are shown
		// through recycling.
		int createNum = _itemNum;
		if(_itemNum > _totalCardNum)	//最大表示アイテム数より総アイテム数が小さいなら
		{
			createNum = _totalCardNum;
		}
		bool viewParty = (_listType == PartyManager.ListType.Party_Select);
		GameObject listRootObj = _listRootChara.gameObject;

		GameObject prefab = null;
		//カードマテリアルから情報を生成
		for(int i=0; i<createNum; ++i)
		{
			// Existing items are reused in order. The prefab is loaded only when the pool must
			// grow, and at most once per call.
			if(i >= existNum)
			{
				if(prefab == null)
				{
					prefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				}
				obj = NGUITools.AddChild(listRootObj, prefab);
				obj.name = string.Format("CardListItem_{0:D3}", i);
				li = obj.GetComponent<CardListItem>();
				li.Initialize(_resourceManager, this.gameObject, _cardList[i], viewParty);
				li.SetIndex(i);

				_listItems.Add(li);
			}
			else
			{
				li = _listItems[i];
				li.cachedGameObject.name = string.Format("CardListItem_{0:D3}", i);
				li.SetCardInfo(_cardList[i], viewParty);
				li.SetIndex(i);
			}
			li.SetLockState(type == PartyManager.ListType.Party_Other);

			// On sell screens an item is flagged unsellable when its price is 0, it is locked, or
			// it is in any party deck. ResetCardState adds further reasons later.
			if(type == PartyManager.ListType.PresentBoxSelling ||
				type == PartyManager.ListType.CheckSelling)
			{
				bool saleOK = true;
				if(_cardList[i]._cardInfo.sellPrice == 0 || _cardList[i]._cardInfo.locked || _partyManager.ExistInAnyPartyDeck(_cardList[i]._cardInfo.idx))
				{
					saleOK = false;//売却できないやつ
				}
				li.SetItemForSale(true, saleOK);
			}
			else
			{
				li.SetItemForSale(false, false);
			}
			li.SetSupporterBtn(false);
			li.SetExpUpTag(false);

			li.SetScrollBorder(borderLeft, borderRight);
		}

		//右に表示しているアイテムのうち不要となった分を削除します
		for(int i=existNum-1; i>=_totalCardNum; --i)
		{
			// Removes items past the new card count, starting from the end. For example, 13 items
			// and 5 cards remove slots 12 down to 5; with more cards than items nothing is
			// removed.
			CardListItem li_delete = _listItems[i];
			li_delete.cachedGameObject.SetActive(false);
			NGUITools.Destroy( li_delete.cachedGameObject );

			_listItems.Remove( li_delete );
		}
		//リストの現在の位置をリセット
		_charaPanel.DisableSpring();
		_listRootChara.Reposition();

		// The anchor is the middle slot, (13-1)/2 = 6, so six items lie on each side when
		// recycling starts.
		if(_totalCardNum > _itemNum)	//最大表示アイテム数より総アイテム数が大きいなら
		{
			_anchorIdx = (_itemNum-1)/2;
		}

		ResetListPositon();

		// The scroll bar is shown only for more than 3 cards.
		if(_totalCardNum > 3)
		{
			
			_updateScrollBar = true;
			
			// For example, 20 cards give a step of 760/20 = 38 and a bar width of 38*3.8 = 144.4.
			_scrollStep = _scrollBarSize / _totalCardNum;
			Vector3 nowScaleScrollBar = _transScrollBar.localScale;
			nowScaleScrollBar.x = _scrollStep * _defScrollScale;
			_transScrollBar.localScale = nowScaleScrollBar;
			
			// The end position is the list length minus 3.8 cells, negated. With 20 cards and a
			// cell width of 100 it is -(2000-380) = -1620.
			_scrollPosMax = -(_listRootChara.cellWidth * _totalCardNum - _listRootChara.cellWidth*_defScrollScale);
			Vector3 nowPos = _nullScrollBar.transform.localPosition;
			if(_listType == PartyManager.ListType.PresentBoxSelling || _listType == PartyManager.ListType.CheckSelling)
			{
				nowPos.y = -226.0f;
			}
			else
			{
				nowPos.y = -320.0f;
			}
			_nullScrollBar.transform.localPosition = nowPos;
		}
		else
		{
			_updateScrollBar = false;
		}
		_nullScrollBar.SetActive(_updateScrollBar);

		
		// SetAnimation runs on every pooled item after the rebuild.
		for(int i=0; i<_listItems.Count; ++i)
		{
			CardListItem li_setanim = _listItems[i];
			li_setanim.SetAnimation();
		}

		// SetSellButtonState at the end decides again from the marked count.
		if(_partyManager.GetSellingCards() == null || _partyManager.GetSellingCards().Length == 0)
		{
			//売却カードが０ならば売却ボタンは選択できないように
			_btnExecSell.isEnabled = false;
			_btnCheckSell.isEnabled = false;
		}

		SetCardNumInfo();
		SetSelectedCardNumInfo();
		SetSellButtonState();
	}

	/// <summary>
	/// リストの表示位置を初期化します。
	/// </summary>
	private void ResetListPositon()
	{
		// Moving by the negated local position returns the panel to its origin. Springs are
		// disabled first so none pulls it away.
		_charaPanel.DisableSpring();
		Vector3 vec = _charaPanel.cachedTransform.localPosition;
		vec = vec * -1.0f;
		_charaPanel.MoveRelative(vec);
	}

	/// <summary>
	/// 指定されたアイテムが表示領域に入るようにリストの表示位置を変更します。
	/// </summary>
	/// <param name="index"></param>
	public void SetFocus(int index)
	{
		// Indices 0 to 2 leave the list in place. Otherwise the panel moves left by index-2 cells
		// plus 40 units; for example, index 5 with a 100-unit cell moves it by -340. The move is
		// relative, so the position should be reset first, as CreateCardList does.
		if(index < 3)
			return;

		float moveDist = -(_listRootChara.cellWidth * (index-2));
		moveDist -= 40.0f;
		_charaPanel.MoveRelative(new Vector3(moveDist, 0.0f, 0.0f));
	}

	
	public GameObject GetCardItem(int index)
	{
		// Out-of-range indices return null. The index is a pool slot, not a position in card
		// order.
		if(index < 0 || index >= _listItems.Count)
		{
			return null;
		}

		return	_listItems[index].cachedGameObject;
	}

	
	public void DisableScrollList(bool disable)
	{
		_charaPanel.enabled = !disable;
	}

	
	/// <summary>
	/// Activates only the tag object whose array index equals the enum value and deactivates the
	/// others.
	/// </summary>
	private void SetListTagType(ListTagType type)
	{
		for(int i=0; i<_listTagType.Length; ++i)
		{
			_listTagType[i].SetActive( i == (int)type );
		}
	}

	
	/// <summary>
	/// Sets the tag sprite, tag object and info node height for each list type. CheckSelling keeps
	/// the current sprite and uses the system-font tag.
	/// </summary>
	private void SetListDispItems(PartyManager.ListType type)
	{
		switch(type)
		{
		case PartyManager.ListType.Party_Other:
			_listTag.spriteName = "main_gui_logoV_hikae_01";
			SetListTagType(ListTagType.Design);
			
			Vector3 nullCardNumInfoPos = _nullCardNumInfo.transform.localPosition;
			_nullCardNumInfo.transform.localPosition = nullCardNumInfoPos;
			break;
		case PartyManager.ListType.Party_Select:
			_nullCardNumInfo.gameObject.SetActive( false );
			_listTag.spriteName = "main_gui_logo_V_sentaku_02";
			SetListTagType(ListTagType.Design);
			Vector3 posPartySelect = _nullCardNumInfo.transform.localPosition;
			_nullCardNumInfo.transform.localPosition = posPartySelect;
			break;
		case PartyManager.ListType.CheckSelling:
			_nullCardNumInfo.gameObject.SetActive( false );
			SetListTagType(ListTagType.SystemFont);
			Vector3 posCheckSell = _nullCardNumInfo.transform.localPosition;
			posCheckSell.y = 195;
			_nullCardNumInfo.transform.localPosition = posCheckSell;
			break;			
		case PartyManager.ListType.PresentBoxSelling:
			_nullCardNumInfo.gameObject.SetActive( false );
			_listTag.spriteName = "main_gui_logo_V_sentaku_02";
			SetListTagType(ListTagType.Design);
			Vector3 posSelling = _nullCardNumInfo.transform.localPosition;
			posSelling.y = 195;
			_nullCardNumInfo.transform.localPosition = posSelling;
			break;
		case PartyManager.ListType.Material_Seacher:
			_nullCardNumInfo.gameObject.SetActive( false );
			_listTag.spriteName = "main_gui_logo_V_sentaku_02";
			SetListTagType(ListTagType.Design);
			Vector3 posMaterialSeacher = _nullCardNumInfo.transform.localPosition;
			posMaterialSeacher.y = 285;
			_nullCardNumInfo.transform.localPosition = posMaterialSeacher;
			break;
		default:
			_nullCardNumInfo.gameObject.SetActive( false );
			_listTag.spriteName = "main_gui_logo_V_sentaku_02";
			SetListTagType(ListTagType.Design);
			Vector3 nullCommonPos = _nullCardNumInfo.transform.localPosition;
			nullCommonPos.y = 285;
			_nullCardNumInfo.transform.localPosition = nullCommonPos;
			break;
		}
		// Resizes the tag sprite to match the sprite just assigned.
		_listTag.MakePixelPerfect();
	}

	/// <summary>
	/// 選択状態を初期化
	/// </summary>
	public void ResetCardState()
	{
		// Reapplies select states to every pooled item, by slot.
		for(int i=0; i<_listItems.Count; i++)
		{
			ResetCardState(i);
		}
	}
	/// <summary>
	/// idx is a pool slot. Only the two sell list types set a state; other types leave the item as
	/// it is.
	/// </summary>
	public void ResetCardState(int idx)
	{
		CardListItem item = _listItems[idx];

		switch (_listType)
		{
		case PartyManager.ListType.CheckSelling:
		case PartyManager.ListType.PresentBoxSelling:
			_nullCardNumInfo.gameObject.SetActive(false);
			_nullSelectInfo.gameObject.SetActive(true);
			
			// Checks run in order and the first match wins: party deck, supporter deck, the two
			// conquest decks, search, exp-up, price 0 or locked. After those, a card already
			// marked for sale shows as selected and the rest as unselected.
			PartyManager.ComposeType type = item.GetComposeType();
			CardInfo card = item.GetCardInfo();

			//売却できないカードである場合は、あらかじめ選択できないようにしておく。
			if(_partyManager.ExistInAnyPartyDeck(item.GetCardInfo().idx))
			{
				//セット中は編成できない
				string selected = "パーティ\nメンバーは\n売却できません";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if (_partyManager.ExistInAnySupporterDeck(item.GetCardInfo().idx))
			{
				//セット中は編成できない
				string selected = "絆アビリティ\n設定中のため\n売却できません";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if(_partyManager.ExistInConquestPartyDeck(item.GetCardInfo().idx))
			{//遠征部隊は売れないように
				string selected = "遠征部隊は\n売却できません";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if(_partyManager.ExistInConquestSupporterDeck(item.GetCardInfo().idx))
			{//遠征部隊は売れないように
				string selected = "遠征部隊の\n絆アビリティに\n設定中です";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if(_partyManager.ExistInSearch(item.GetCardInfo().idx))
			{//探索中は売却不可に
				string selected = "探索中のため\n売却できません";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if(item.GetCardInfo().isExpUp)
			{//経験値アップ状態なら
				string selected = "祝福の像を\n使用中のため\n売却できません";
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if(card.sellPrice == 0 || card.locked)
			{
				//通常EXPアルカナの場合は
				string selected = string.Empty;
				if(card.locked)
				{
					selected = "このアルカナは\nロックされて\nいます";
				}
				else
				{
					selected = "このアルカナは\n売却できません";
				}
				item.SetSelectState(CardSelectState.SelectState.InvalidCard, selected);
			}
			else if (type == PartyManager.ComposeType.Sell)
			{
				item.SetSelectState(CardSelectState.SelectState.Selecting, "選択から\nはずす", true);

			}
			else
			{
				item.SetSelectState(CardSelectState.SelectState.None);
			}
			break;
		}

	}

	/// <summary>
	/// 武器進化可能なカードかどうか判定
	/// </summary>
	public bool IsUsableWeaponCard(CardInfo baseCard, CardInfo resourceCard)
	{
		if (baseCard == null || resourceCard == null)
		{
			return false;
		}
		weaponEvolve evolve = DataManager.weapon.getEvolve(resourceCard.ID);
		if (baseCard.weaponid == evolve.evol_dst) //同じ武器の場合はベースになれない
		{
			return false;
		}

		// If the entry lists any positive usable ID, the base card's ID must be among them. Zero
		// and negative entries are ignored, so an empty or all-zero list allows any base.
		if (evolve.usable != null && evolve.usable.Length > 0)
		{
			bool exist = false;
			bool existother = false;
			for (int i = 0; i < evolve.usable.Length; ++i)
			{
				if (evolve.usable[i] > 0)
				{
					if (evolve.usable[i] == baseCard.ID)
					{
						exist = true;
						break;
					}
					else
					{
						existother = true;
					}
				}
			}
			if (existother && !exist)
			{
				return false;
			}
		}
		// Looks up the base card's current weapon and the evolve destination weapon for the job,
		// type and rank checks below.
		weaponParameter weaponBase = DataManager.weapon.get(baseCard.weaponid);
		weaponParameter weaponRes = DataManager.weapon.get(evolve.evol_dst);
		// A destination weapon tied to a job other than ALMIGHTY needs a base character of that
		// job. If no character data is found, the check passes.
		if ((int)weaponRes.equip_type >= 0 && weaponRes.equip_type != JOB_TYPE.ALMIGHTY)
		{
			charaParameter charaData = DataManager.chara.get(baseCard.ID);
			if (charaData != null && charaData.jobtype != weaponRes.equip_type)
			{
				return false;
			}
		}
		//同じ種類＆同じ武器＆進化先の武器かランクを満たしているか判定
		if (weaponBase.type == weaponRes.type &&
			weaponBase.rank >= evolve.rank_limit)
		{
			// Succeeds only when both weapons share a type and the base weapon's rank reaches the
			// entry's rank limit.
			return true;
		}

		return false;
	}


	
	/// <summary>
	/// Ignored while Update is off. Party list types send member data and all other types send card
	/// info to the sequence object's SetCharaInfoPanel. Nothing is sent when the item has no data.
	/// </summary>
	public void OnButtonSelect(CardListItem listItem)
	{
		
		if(!_updatePanel)
			return;

		if (_listType == PartyManager.ListType.Party_Select ||
			_listType == PartyManager.ListType.Party_Other)
		{
			PartyManager.MemberData memberData = listItem.GetMemberData();
			if (memberData != null)
			{
				_resourceManager.UnloadResouces(0, true);
				_seqObj.SendMessage("SetCharaInfoPanel", memberData);
			}
		}

		else if (_listType == PartyManager.ListType.Material_Seacher)
		{
			CardInfo cardInfo = listItem.GetCardInfo();
			if (cardInfo != null)
			{
				_resourceManager.UnloadResouces(0, true);
				_seqObj.SendMessage("SetCharaInfoPanel", cardInfo);
			}
		}

		else
		{
			CardInfo cardInfo = listItem.GetCardInfo();
			if (cardInfo != null)
			{
				_resourceManager.UnloadResouces(0, true);
				_seqObj.SendMessage("SetCharaInfoPanel", cardInfo);
			}
		}
	}

	/// <summary>
	/// Forwards lock taps to the sequence object, but only while the panel is active.
	/// </summary>
	public void OnLockSelect(CardListItem listItem)
	{
		
		if(!_updatePanel)
			return;

		_seqObj.SendMessage("OnLockSelect", listItem);
	}

	
	/// <summary>
	/// Only the two sell list types react to taps. Every count change ends with PartyManager
	/// updated first, so UpdateSelectedCardNum reads the new state.
	/// </summary>
	public void OnCardTap(CardListItem listItem)
	{
		if(!_updatePanel)
			return;

		switch (_listType)
		{

		// Taps on invalid cards do nothing. An unselected card is marked only while fewer than
		// SeqCompose._maxSellNum cards are marked.
		case PartyManager.ListType.PresentBoxSelling:
			CardSelectState.SelectState state = listItem.GetSelectState();
			if (state == CardSelectState.SelectState.InvalidCard)
			{
				//タップしても何もしない
			}
			else if (state == CardSelectState.SelectState.Selecting)
			{
				//合成対象カードから外す
				listItem.SetSelectState(CardSelectState.SelectState.None);
				// Decremented here, then replaced by PartyManager's count in
				// UpdateSelectedCardNum.
				_curSelectNum--;
				_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
				DeSelectSellingCard(listItem);
				
				UpdateSelectedCardNum();
				SetSelectedCardNumInfo();
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
			else if( _curSelectNum < SeqCompose._maxSellNum && state == CardSelectState.SelectState.None)
			{
				//合成対象カードに入れる
				listItem.SetSelectState(CardSelectState.SelectState.Selecting, "選択から\nはずす", true);
				_curSelectNum++;
				_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Sell);
				SelectSellingCard(listItem);
				
				UpdateSelectedCardNum();
				SetSelectedCardNumInfo();
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			}
			break;
		
		// On the check screen every tap removes the card from the sale.
		case PartyManager.ListType.CheckSelling:
				//合成対象カードから外す
			listItem.SetSelectState(CardSelectState.SelectState.None);
			_curSelectNum--;
			_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
			DeSelectSellingCard(listItem);
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			// When the gold total reaches 0, the screen fades back to the selection list and the
			// buttons swap. Otherwise the check list is rebuilt without the card.
			if (_curSellingVal <= 0)
			{
				//売却一覧判定
				SequenceManager.StartTransition(TransitionType.Fade, () =>{
						CreateCardList(PartyManager.ListType.PresentBoxSelling, _cardInfoList);
						SetCardTex();                                 
						_btnExecSell.cachedGameObject.SetActive(false);
						_btnCheckSell.cachedGameObject.SetActive(true);
						SetSellButtonState();
					} );
			}
			else
			{
				//連続で売却アイテムを解除できる
				 if(GetCurrentListType() == PartyManager.ListType.CheckSelling )
				{
					// This is the removed card's slot before the rebuild. The focus then goes one
					// card before it.
					int idx = listItem.GetIndex();
					CreateCardList(PartyManager.ListType.CheckSelling, _cardInfoList);
					SetCardTex();                                 
					SetFocus(idx-1);
				}
			}
			break;
		}

	}

	
	/// <summary>
	/// Compose and alchemy lists count compose resources, and sell lists count selling cards. Every
	/// other type gives 0.
	/// </summary>
	public void UpdateSelectedCardNum()
	{
		_curSelectNum = 0;
		if(_listType == PartyManager.ListType.Compose_Resource || _listType == PartyManager.ListType.Alchemy)
		{
			_curSelectNum = _partyManager.GetComposeResourceNum();
		}
		else if(_listType == PartyManager.ListType.PresentBoxSelling || _listType == PartyManager.ListType.CheckSelling)
		{
			_curSelectNum = _partyManager.GetSellingCardNum();
		}
	}
	
	public int GetSelectedCardNum()
	{
		return _curSelectNum;
	}

	
	/// <summary>
	/// Enables each pooled item and reapplies its select state. The supporter button is turned on
	/// only in Party_Select.
	/// </summary>
	public void SetCardTex()
	{
		for(int i=0; i<_listItems.Count; ++i)
		{
			CardListItem item = _listItems[i];
			item.EnableItem();

			ResetCardState(i);

			//パーティ編集画面.Composeのみパーティ枠判定を一部無効化する
			if(_listType == PartyManager.ListType.Party_Select)
			{//パーティ外枠を無効に
				item.SetSupporterBtn(true, false);
			}
			else
			{
				item.SetSupporterBtn(false);
			}
		}
	}

	
	/// <summary>
	/// Alchemy reads the alchemy filter panel and other types read the normal one. A panel not yet
	/// created counts as not shown.
	/// </summary>
	public bool IsSortListIn()
	{
		if (_listType == PartyManager.ListType.Alchemy)
		{
			if(_panelAlchemyFiiter == null)
			{
				return false;
			}
			return _panelAlchemyFiiter.IsPanelIn();
		}
		else
		{
			if(_panelFilter == null)
			{
				return false;
			}
			return _panelFilter.IsPanelIn();
		}
	}

	
	private void DestoryAllCardList()
	{
		for(int i=0; i<_listItems.Count; ++i)
		{
			CardListItem li = _listItems[i];
			li.cachedGameObject.SetActive(false);
			NGUITools.Destroy( li.cachedGameObject );
		}
		_listItems.Clear();
	}

	/// <summary>
	/// Does nothing while the sort button's collider is off. It builds the voice actor, designer
	/// and home lists from _allCards before showing the panel.
	/// </summary>
	private void BringSortList()
	{
		if(!_btnSort.GetComponent<Collider>().enabled)
		{//ボタンが反応しない時は動かさない
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		
		_partyManager.CreateVoiceActorList(ref _allCards);

		
		_partyManager.CreateGraphicDesignerList(ref _allCards);
		
		_partyManager.CreateCharaHomeList(ref _allCards);

			if(_panelFilter == null)
			{
				// The filter panel is created on first use only, starting from the stored sort and
				// filter for this list type. Later calls just bring the same panel in.
				GameObject obj = NGUITools.AddChild(_nullSortSelect, Resources.Load("2D/Prefab/Party/PanelFilterSelect") as GameObject);
				_panelFilter = obj.GetComponent<PanelFilterSelect>();
				// Passes this object and the name of ExecFilterSort, the method that reads the
				// panel's confirmed choice.
				_panelFilter.CreatePanel(this.gameObject, "ExecFilterSort", _partyManager);
				
				int idx = (int)_listType;
				_panelFilter.Initialize(PartyManager._cardFilterCategory[idx], PartyManager._cardFilterIdx[idx], PartyManager._cardFilterHomeIdx[idx], PartyManager._cardSortType[idx]);
				_panelFilter.SetVisibleItemsByType( _listType );

				_panelFilter.SelectSort(PartyManager.SortType.GetOrder);

				//初期フィルター処理を行う
				_panelFilter.ResetAllFilterItems();
			}
			
			_panelFilter.BringIn();

		// The auto-scroll buttons stop taking input until DismissSortPanel turns their colliders
		// back on.
		_autoScrollBtn[0].GetComponent<Collider>().enabled = false;
		_autoScrollBtn[1].GetComponent<Collider>().enabled = false;
	}
	/// <summary>
	/// Compares the panel's sort and filter with the stored values for this list type. It saves and
	/// rebuilds only when something differs, then closes the panels.
	/// </summary>
	private void ExecFilterSort()
	{
		
		bool changed = false;
		PartyManager.SortType sortType = _panelFilter.GetSelectedSort();
		PartyManager.SortType sortTypeNowU = PartyManager._cardSortType[(int)_listType];	

		if(sortType != sortTypeNowU)
		{
			changed = true;
		}

		
		PartyManager.FilterCategoryType filterType = PartyManager._cardFilterCategory[(int)_listType];
		PartyManager.FilterCategoryType filterTypeNow = _panelFilter.GetSelectedFilterType();
		List<int> filterIdx	= PartyManager._cardFilterIdx[(int)_listType];
		List<int> selectedIdx = _panelFilter.GetSelectedFilter();
		List<int> filterIdxHome = PartyManager._cardFilterHomeIdx[(int)_listType];
		List<int> selectedIdxHome = _panelFilter.GetSelectedFilterHome();

		//listとselectedを文字列比較しませう
		List<string> selectedTxt = null;
		// A different category or list length counts as a change at once. Text-based categories
		// then keep the selected texts for saving.
		if( filterTypeNow != filterType ||
		   selectedIdx.Count != filterIdx.Count || selectedIdxHome.Count != filterIdxHome.Count)
		{
			changed = true;

			//文字列取得系なら保持させりゅ
			if(filterTypeNow != PartyManager.FilterCategoryType.Filter_Normal)
			{
				selectedTxt = _panelFilter.GetSelectedFilterTxt();
			}
		}
		else if(filterTypeNow == PartyManager.FilterCategoryType.Filter_Normal)
		{
			//インスペクタでリストを登録させたため規定値ではないけどButtonの文字列比較により
			for(int i=0; i < selectedIdx.Count; i++)
			{
				// Equal-length index lists are compared position by position, so the same items in
				// another order count as a change.
				if(selectedIdx[i] != filterIdx[i])
				{
					changed = true;
					break;
				}
			}
			// Home selections are compared the same way. Their counts already match here, so the
			// lists line up element by element.
			for(int i=0; i < selectedIdxHome.Count; i++)
			{
				if(selectedIdxHome[i] != filterIdxHome[i])
				{
					changed = true;
					break;
				}
			}
		}
		else
		{
			//文字列取得系のButtonだと多分初期値が無しなのでリストのオプション項目を参照申し上げる
			
			List<string> listTxt = PartyManager._cardFilterTxt[(int)_listType];
			
			selectedTxt = _panelFilter.GetSelectedFilterTxt();
			// The stored text list is compared by position; a different length counts as a change.
			if(listTxt.Count != selectedTxt.Count)
			{
				changed = true;
			}
			for(int i=0; i<selectedTxt.Count && i<listTxt.Count; i++)
			{
				if(!listTxt[i].Equals(selectedTxt[i]))
				{
					changed = true;
					break;
				}
			}
		}
		// On a change the list is rebuilt as PresentBoxSelling, whatever the current type is.
		if(changed)
		{
			//判定が検知したタイミングで初めて変更される
			_partyManager.SaveCardSortType(_listType , SeqParty._isConquestParty, sortType);
			// Text filters save the texts, while index filters save both index lists.
			if(selectedTxt != null)
			{
				_partyManager.SaveCardFilterList(_listType, SeqParty._isConquestParty, filterTypeNow, selectedTxt);
			}
			else
			{
				_partyManager.SaveCardFilterList(_listType, SeqParty._isConquestParty, filterTypeNow, selectedIdx, selectedIdxHome);
			}
			
			//売却物はパーティ保留中であっても大丈夫にするのです
			CreateCardList(PartyManager.ListType.PresentBoxSelling, _cardInfoList);
			SetCardTex();                                 
		}
		
			// The panels close whether or not anything changed.
			DismissSortPanel();
	}
		
	/// <summary>
	/// Closes whichever filter panels exist and gives input back to the auto-scroll buttons.
	/// </summary>
	public void DismissSortPanel()
	{
		
		if(_panelFilter != null)
		{
			_panelFilter.Dismiss();	
		}
		if(_panelAlchemyFiiter != null)
		{
			_panelAlchemyFiiter.Dismiss(true);	
		}
		
		_autoScrollBtn[0].GetComponent<Collider>().enabled = true;
		_autoScrollBtn[1].GetComponent<Collider>().enabled = true;
	}


	/// <summary>
	/// Moves one pooled item from one end of the ring to the other and loads the card that enters
	/// the window. Update has already shifted _leftMostIdx and _rightMostIdx.
	/// </summary>
	private void ReplaceTexture(int direction)
	{
		// 必要の無い画像アトラスを破棄
		_resourceManager.UnloadResouces(30, false);

		int updateItemIdx = 0;
		int updateItemTexNum = 0;
		// Number of items on each side of the anchor, 6 for a pool of 13.
		int hidenum = (_itemNum-1)/2;
		CardListItem li = null;

		if(direction > 0)
		{
			// Example moving right: with anchor 6, slot (13+0)%13 = 0 is the leftmost. It moves
			// one cell right of slot (6+6)%13 = 12, takes card _rightMostIdx (13 on the first
			// step), and the anchor becomes 7.
			updateItemIdx = (_itemNum + (_anchorIdx - hidenum)) % _itemNum;
			updateItemTexNum = _rightMostIdx;
			li = _listItems[updateItemIdx];

			int posAnchorIdx = (_anchorIdx + hidenum) % _itemNum;
			float x = _listItems[posAnchorIdx].GetLocalPositionX();
			x += _listRootChara.cellWidth;
			li.SetLocalPositionX( x );

			_anchorIdx = (_anchorIdx + 1) % _itemNum;
		}
		else
		{
			// Example moving left: with anchor 7, slot (7+6)%13 = 0 is the rightmost. It moves one
			// cell left of slot (13+1)%13 = 1, takes card _leftMostIdx, and the anchor returns to
			// 6.
			updateItemIdx = (_anchorIdx + hidenum) % _itemNum;
			updateItemTexNum = _leftMostIdx;
			li = _listItems[updateItemIdx];

			int posAnchorIdx = (_itemNum + (_anchorIdx - hidenum)) % _itemNum;
			float x = _listItems[posAnchorIdx].GetLocalPositionX();
			x -= _listRootChara.cellWidth;
			li.SetLocalPositionX(x);

			_anchorIdx = (_itemNum + (_anchorIdx - 1)) % _itemNum;
		}

		// The recycled item gets the same card setup that CreateCardList gives a fresh item.
		bool viewParty = (_listType == PartyManager.ListType.Party_Select);//パーティを表示するか
		li.cachedGameObject.name = string.Format("CardListItem_{0:D3}", updateItemTexNum);
		li.SetCardInfo(_cardList[updateItemTexNum], viewParty);		
		li.SetIndex(updateItemTexNum);
		li.SetLockState(_listType == PartyManager.ListType.Party_Other);
		li.SetBGMState(_listType == PartyManager.ListType.Party_Other ||
						_listType == PartyManager.ListType.Party_Select);
		if(_listType == PartyManager.ListType.PresentBoxSelling || _listType == PartyManager.ListType.CheckSelling)
		{
			bool saleOK = true;
			// The sale checks run on the newly assigned card, because its price is read after
			// SetCardInfo.
			if(li.GetSellPrice() == 0 || li.GetCardInfo().locked || _partyManager.ExistInAnyPartyDeck(li.GetCardInfo().idx))
			{
				saleOK = false;//売却できないやつ
			}
			li.SetSellPrice(saleOK);
		}
		
		li.SetSupporterBtn(false);
		li.SetExpUpTag(false);
		   
		li.SetCardTex(true);
		ResetCardState(updateItemIdx);
		
		// アニメーションによって回転してしまうので元に戻す
		for(int i=0; i<_listItems.Count; ++i)
		{
			CardListItem li_setanim = _listItems[i];
			li_setanim.SetAnimation();
		}
	}

	
	/// <summary>
	/// Sizes and places the bar from the panel's x position, in three cases: pulled past the start,
	/// pulled past the end, or in between.
	/// </summary>
	private void UpdateScrollBar()
	{
		float locX = _panelTrans.localPosition.x;
		Vector3 scale				= _transScrollBar.localScale;
		Vector3 pos					= _transScrollBar.localPosition;

		// Past the start the bar stays at 0 and shrinks. With a step of 38 and locX = 76, the
		// width is (1 - 76/760)*144.4 = 129.96.
		if(locX >= -10.0f)
		{
			pos.x = 0.0f;
			float posY  = 1.0f - locX/_scrollBarSize;
			posY *= _scrollStep*_defScrollScale;
			// The width never drops below 16.
			if(posY < 16.0f)
				posY = 16.0f;
			scale.x = posY;
			_transScrollBar.localScale	= scale;
		}
		else if(locX <= _scrollPosMax)
		{
			// Past the end the bar shrinks by the overshoot and is pinned right. With the same
			// numbers, 76 past the end gives width 129.96 at x = 760 - 129.96 = 630.04.
			float posY  = 1.0f - Mathf.Abs(locX-_scrollPosMax)/_scrollBarSize;
			posY *= _scrollStep*_defScrollScale;
			if(posY < 16.0f)
				posY = 16.0f;
			scale.x = posY;
			_transScrollBar.localScale	= scale;
			pos.x = _scrollBarSize - scale.x;
		}
		else
		{
			
			// In between, x is the number of cells scrolled times the step. For example, locX =
			// -500 with a 100-unit cell gives 5*38 = 190.
			pos.x = -locX/_listRootChara.cellWidth*_scrollStep;

			float posY = _scrollStep*_defScrollScale;
			if(posY < 16.0f)
				posY = 16.0f;
			scale.x = posY;
			_transScrollBar.localScale	= scale;
		}

		_transScrollBar.localPosition = pos;
	}

	
	/// <summary>
	/// Notifies the receiver set by SetTweenEventReceiver, if there is one, and turns off the list
	/// collider. A forward tween marks the panel in, and any other direction deactivates the list.
	/// </summary>
	private void TweenReceiverCardList()
	{
		if(_tweenEventReceiver != null)
		{
			_tweenEventReceiver.SendMessage(_reciverFuncName, SendMessageOptions.DontRequireReceiver);
		}
		
		_tweenChara.GetComponent<Collider>().enabled = false;

		
		if(_tweenChara.direction == AnimationOrTween.Direction.Forward)
		{
			_isPanelIn = true;
		}
		else
		{
			_tweenChara.cachedGameObject.SetActive( false );
			_isPanelIn = false;
		}
	}

	
	/// <summary>
	/// Hides the sort button once its tween has played in any direction but forward.
	/// </summary>
	private void TweenReceiverSortBtn()
	{
		if(_tweenSortButton.direction != AnimationOrTween.Direction.Forward)
		{
			_btnSort.SetActive( false );
		}
	}

	/// <summary>
	/// A button whose object name contains "R" scrolls with -1, and any other with 1. Releasing
	/// either sets 0.
	/// </summary>
	private void CardListOnPressScroll(GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			if(go.name.Contains( "R" ))
				_autoScrollDirection = -1;
			else
				_autoScrollDirection = 1;
		}
		else
		{
			_autoScrollDirection = 0;
		}
	}
	public void setDispWarning(bool flag)
	{
		_isDispWarning = flag;
	}
	/// <summary>
	/// Subtracts the item's price and rings and refreshes both labels. The buttons are disabled
	/// once the gold total is 0 or less.
	/// </summary>
	public void DeSelectSellingCard(CardListItem item)
	{
		_curSellingVal -= item.GetSellPrice();//売却する金額を減らす
		_curRingEquivalence -= item.GetRingEquivarence();//獲得リングを減らす
		_txtSellGoldVal.text = "+" + _curSellingVal.ToString("#,0") + "G";


		_txtSellRingVal.text = "+" + _curRingEquivalence.ToString("#,0") + "個";
		//売却カードが０ならば売却ボタンは選択できないように
		if (_curSellingVal <= 0)
		{
			_btnExecSell.isEnabled = false;
			_btnCheckSell.isEnabled = false;
		}
	}
	/// <summary>
	/// Adds the item's price and rings and refreshes both labels. The buttons are enabled once the
	/// gold total is above 0.
	/// </summary>
	public void SelectSellingCard(CardListItem item)
	{
		_curSellingVal += item.GetSellPrice();//売却する金額を増やす
		_curRingEquivalence += item.GetRingEquivarence();//獲得リングを増やす
		_txtSellGoldVal.text = "+" + _curSellingVal.ToString("#,0") + "G"; 
		
		_txtSellRingVal.text = "+" + _curRingEquivalence.ToString("#,0") + "個";
		//売却カードが１以上ならば売却ボタンが選択できるように
		if (_curSellingVal > 0)
		{
			_btnExecSell.isEnabled = true;
			_btnCheckSell.isEnabled = true;
		}		
	}
	/// <summary>
	/// Sizes the pool to the count of compose resources. Items are reused or created per resource
	/// index, and items past that count are removed from the end.
	/// </summary>
	private void ResetResourceList()
	{
		_resourceManager.UnloadResouces(0, false);

		PartyManager.MemberData[] resourceCards = _partyManager.GetComposeResources();

		int resourceNum = 0;
		if(resourceCards != null)
		{
			resourceNum = resourceCards.Length;
		}

		int cardNum = _cardList.Count;
		GameObject obj = null;
		CardListItem li = null;
		GameObject listRootObj = _listRootChara.gameObject;
		GameObject prefab = null;
		bool viewParty = (_listType == PartyManager.ListType.Party_Select);//パーティを表示するか
		for(int i=0; i<resourceNum; ++i)
		{
			if(i >= cardNum)
			{
				if(prefab == null)
				{
					prefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				}
				obj = NGUITools.AddChild(listRootObj, prefab);
				obj.name = string.Format("CardListItem_{0:D3}", i);
				li = obj.GetComponent<CardListItem>();
				li.Initialize(_resourceManager, this.gameObject, _cardList[i], viewParty);
				li.SetIndex(i);

				_listItems.Add(li);
			}
			else
			{
				li = _listItems[i];
				li.cachedGameObject.name = string.Format("CardListItem_{0:D3}", i);
				li.SetCardInfo(_cardList[i], viewParty);
				li.SetIndex(i);				
			}
		}

		//右に表示しているアイテムのうち不要となった分を削除します
		for(int i=cardNum-1; i>=resourceNum; --i)
		{
			_listItems[i].cachedGameObject.SetActive(false);
			NGUITools.Destroy( _listItems[i].cachedGameObject );

			_listItems.RemoveAt(i);
		}
	}	

	
	/// <summary>
	/// Disables both buttons at once, then fades to the check screen, which shows only the cards
	/// marked for sale.
	/// </summary>
	private void OnSellCheck()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_btnCheckSell.isEnabled = false;//ボタンが２度押されないように
		_btnExecSell.isEnabled = false;
		//売却判定確認ルートへ誘導
		SequenceManager.StartTransition(TransitionType.Fade, () =>{
				CreateCardList(PartyManager.ListType.CheckSelling, _cardInfoList);
				SetCardTex();                                 
				_btnCheckSell.cachedGameObject.SetActive(false);
				_btnExecSell.cachedGameObject.SetActive(true);
				SetSellButtonState();
			} );
	}
	/// <summary>
	/// Rebuilds the selection list straight away, with no fade, and swaps the buttons back.
	/// </summary>
	public void BackToSell()
	{		
		//売却判定確認ルートへ誘導
		CreateCardList(PartyManager.ListType.PresentBoxSelling, _cardInfoList);
		SetCardTex();                                 
		_btnCheckSell.cachedGameObject.SetActive(true);
		_btnExecSell.cachedGameObject.SetActive(false);
		SetSellButtonState();
	}
	/// <summary>
	/// カード売却ボタンが押せる状態かを判定
	/// </summary>
	private void SetSellButtonState()
	{
		UpdateSelectedCardNum();
		int haveNum = GetSelectedCardNum();
		// Both buttons follow the marked count from PartyManager rather than _curSellingVal.
		if(haveNum > 0)
		{//カードがチェックされている場合
			_btnCheckSell.isEnabled = true;
			_btnExecSell.isEnabled = true;
		}
		else
		{//カードが未選択の場合はボタンが押せないように
			_btnCheckSell.isEnabled = false;
			_btnExecSell.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Returns without a dialog when nothing is marked. Otherwise the dialog shows the gold and
	/// ring totals, and adds caution lines and a caution title for rare cards or cards with a
	/// locked weapon.
	/// </summary>
	public void Sell()
	{
		PartyManager.MemberData[] sellingCard = _partyManager.GetSellingCards();
		if(sellingCard == null || sellingCard.Length ==0)
		{
			return;
		}		
		
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		//売却最終確認ダイアログへ誘導
		bool highRareSelected = false;
		bool containItemResrc = false;

		// The idx of each card is captured here, so ExecSell sends the cards marked at the moment
		// the dialog opened.
		long[] soldList = new long[sellingCard.Length];
		for (int i=0; i < soldList.Length; i++)
		{
			soldList[i] = sellingCard[i]._cardInfo.idx;
			//ランクが3以上のカードを売却の最終確認時にチェックして、存在したらダイアログ文言に追記
			int rareNum = sellingCard[i].GetRarity();
			// Rarity values above 2 trigger the rare-card warning line.
			if(rareNum > 2)
			{
				highRareSelected = true;
			}

			//武器を持っている判定
			if(sellingCard[i]._cardInfo.lockedWeapon > 0)
			{
				containItemResrc = true;
			}
		}

		


		string dialogMessage = string.Empty;
		PanelCommonDialog.TitleType dialogTitle = PanelCommonDialog.TitleType.None;
		string dialogImage = string.Empty;

		dialogMessage += "売却額：" + NGUIFontColorTag.green + _curSellingVal.ToString("#,0") + "G[-]\n";
		//売却時獲得リングを表記
		if(_curRingEquivalence > 0)
		{
			dialogMessage += "獲得フォーチュンリング：" + NGUIFontColorTag.green + _curRingEquivalence.ToString("#,0") + "個[-]\n";
		}
		dialogMessage += "\n";

		if(highRareSelected || containItemResrc)
		{
			if(highRareSelected)
			{
				dialogMessage += NGUIFontColorTag.red + "レア以上のアルカナが含まれています！[-]";
				dialogMessage += "\n";
			}
			if(containItemResrc)
			{
				dialogMessage += NGUIFontColorTag.red + "武器をロックしているアルカナが含まれています！[-]";
				dialogMessage += "\n";
			}
			dialogMessage += "\n";
			dialogTitle = PanelCommonDialog.TitleType.Texture;
			dialogImage = "com_gui_Caption_Caution";
		}
		dialogMessage += "よろしいですか？";


		// OK plays a sound and calls ExecSell with the captured list. Cancel sends
		// DisableAllButtons with false to the sequence object.
		GameObject ui_root = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = ui_root.GetComponent<PanelCommonDialog>();
		dialog.SetCommonDialog(
			(bool ret)=>{
				// ここで今のインスタンスが有効かチェック。Nullの場合はreturn
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so the callback stops if this panel was destroyed while the dialog was open.
				if( this == null ) 
					return;

			dialog.Dismiss(true);
			dialog = null;
			if(ret){
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				ExecSell(soldList);
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				_seqObj.SendMessage("DisableAllButtons", false);	

			}
		}
		, dialogTitle, dialogImage, dialogMessage, true, true );
		dialog.SetOKButtonTxt( "はい" );
		dialog.SetCancelButtonTxt( "いいえ" );

	}

	/// <summary>
	/// Shows the progress icon for the server request and hides it on any result. A negative result
	/// throws, and other non-OK results open an error window.
	/// </summary>
	public void ExecSell(long[] soldList)
	{
		SequenceManager.ShowProgressIcon( true );
		DataManager.accessor.sellCard(
			(DP_RESULT result) => {

			SequenceManager.ShowProgressIcon( false );	

			// ここで今のインスタンスが有効かチェック。Nullの場合はreturn
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) 
				return;

			// On success the sale totals and labels reset and the money and ring labels refresh.
			// Compose marks for the sold cards are removed and item states reapplied.
			if(result == DP_RESULT.OK)
			{
				_curSellingVal = 0;
				//獲得リングを返して初期化
				int getRing = _curRingEquivalence;
				_curRingEquivalence = 0;

				_txtSellGoldVal.text = "+0G";
				_txtSellRingVal.text = "+0個";
				UpdateCurrentGoldVal();

				if (_partyManager.IsPartyMemberChanged())
				{
					_partyManager.ClearChangedFlgParty();
				}

				//保管済みの売却リストから消化されたアイテムを売却リストから消します
				if (soldList != null)
				{ 
					for (int i=0; i < soldList.Length; i++)
					{
						// Each sold idx is mapped back to member data, so its CardInfo can be
						// removed from the caller's list that GoToNext receives.
						PartyManager.MemberData memberData = _partyManager.GetMainMemberDataFromIndex(soldList[i]);
						_cardInfoList.Remove(memberData._cardInfo);
					}
				}
				_partyManager.RemoveComposedCards(PartyManager.ComposeType.Sell);
				SetCardTex();                                 
				_btnExecSell.cachedGameObject.SetActive(false);
				_btnCheckSell.cachedGameObject.SetActive(true);

				// When rings were earned, GoToNext is sent only after that dialog closes.
				// Otherwise it is sent at once.
				if(getRing > 0)
				{
					GameObject ui_root = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
					PanelCommonDialog dialog = ui_root.GetComponent<PanelCommonDialog>();
					dialog.SetCommonDialog(
						(bool ret)=>{
					// ここで今のインスタンスが有効かチェック。Nullの場合はreturn
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) 
						return;

							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							dialog.Dismiss(true);
							dialog = null;
							_seqObj.SendMessage("GoToNext", _cardInfoList);
						}
					, PanelCommonDialog.TitleType.SimpleTexture,
					"2D/Texture/Common/banner_GetFortuneRing", "フォーチュンリングを\n" + NGUIFontColorTag.green + getRing.ToString("#,0") + "個[-] 手に入れました！", true, false );
				}
				else
				{
					_seqObj.SendMessage("GoToNext", _cardInfoList);
				}
			}
			else if(result < 0)
			{
				throw new Exception("ReturnToTitle");
			}
			else
			{
				// Closing the error window sends DisableAllButtons with false, as the cancel path
				// does.
				SequenceManager.SetErrorWindow( (bool res)=>{

					// ここで今のインスタンスが有効かチェック。Nullの場合はreturn
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) 
						return;

					_seqObj.SendMessage("DisableAllButtons", false);	
				}, "【エラー】\n売却できません！", "OK", null);
			}
		}, soldList);
	}

	/// <summary>
	/// Reads the player's money and RING_01 count into the two current-value labels.
	/// </summary>
	private void UpdateCurrentGoldVal()
	{
		_curGoldVal = DataManager.user.player.money;
		//現在の所持金の更新
		_txtCurGoldVal_Sell.text = _curGoldVal.ToString("#,0") + "G";

		int haveRing = DataManager.user.player.GetItemNum(ItemCode.RING_01);
		_txtCurRingVal.text = haveRing.ToString("#,0") + "個";
	}
}
