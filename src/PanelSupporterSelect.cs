/*
 * Drives a supporter-card picker for one party member: it lists candidate cards in a horizontally
 * scrolling strip, marks each one as selectable or blocked, and assigns or clears the chosen card
 * on the base member. Initialize must run before CreateCardList, which builds the list from saved
 * sort and filter settings. Show then enables the per-frame Update. Update handles the Android
 * back key, the cost display, the auto-scroll buttons, recycling of the 13 pooled list items as
 * the strip scrolls, and the scroll bar. Selection changes go through SelectItem and
 * SetSelectedSupporter, which refresh the cost text and every item's state via ResetCardState.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelSupporterSelect : MonoBehaviour
{
	#region	--- ﾒﾝﾊﾞｰ変数

//--- Inspecter登録変数
	public GameObject _nullSelector;
	public GameObject _nullSelItem;
	public GameObject _nullSortSelect;
	public GameObject _btnSort;
	public UILabel _txtFilterType;
	public UILabel _txtSortType;
	public UILabel _txtCost;
	public GameObject _nullCommonDialog;

	public UIDraggablePanel _listPanel;
	public UIGrid _listRoot;
	public GameObject _nullScrollBar;
	public Transform _transScrollBar;
	public Transform _scrollBorderLeft;
	public Transform _scrollBorderRight;
	public GameObject[] _autoScrollBtn;

	public GameObject _noCardInfo;
	public UILabel _txtCostUpTime;		// コスト増加デバッグ

	public TweenScale _tweenBaseAbi;
	public Transform  _abiInfoWindow;
	public Transform  _transAbiName;
	public UILabel    _baseAbiTitle;
	public UILabel    _baseAbiInfo;
	public UISprite   _abiNameBaseSprite;
	public UISprite   _abiInfoBaseSprite;

//--- Private Work変数	
	private Transform _panelTrans = null;
	private Transform _transAbiTxt = null;
	private CardResourceManager _resourceManager = null;
	private GameObject _parentObj = null;
	private PartyManager _partyManager = null;
	private PartyManager.MemberData _selectedBase = null;
	private CardListItem _selectedItem = null;
	private List<PartyManager.MemberData> _cardList = null;
	private List<SupporterSelectItem> _listItems = null;

	/// <summary>
	/// Width of the scroll-bar track. CreateCardList divides it by the card count to get the
	/// per-card step.
	/// </summary>
	private readonly float _scrollBarSize = 520.0f;
	/// <summary>
	/// Multiplier applied to the per-card step to size the scroll-bar thumb. It also reduces the
	/// scroll range by this many cells.
	/// </summary>
	private readonly float _defScrollScale = 3.1f;

//--- 画面ﾜｰｸ用変数
	private DrumRoll _filterSelectRoll = null;				// フィルタリストSkewRoll
	private DrumRoll _sortSelectRoll   = null;				// ソートリストSkewRoll
	private GameObject _fadeBG = null;
	private PartyManager.SupportFilterType _curFilter = PartyManager.SupportFilterType.ALL;
	private PartyManager.SupportSortType   _curSort   = PartyManager.SupportSortType.COST_DESC;
	private PanelSupporterFilterSelect _panelFilter = null;
	private PanelCommonDialog _panelCommon = null;

	private int _curPartyIdx = 0;
	private int _totalCost = 0;
	private int _maxCost = 0;

	private int _totalCardNum = 0;
	/// <summary>
	/// Upper limit on the number of list item objects. When there are more cards than this, the
	/// items are reused as a ring that slides across the list.
	/// </summary>
	private readonly int _itemNum = 13;
	/// <summary>
	/// _leftMostIdx and _rightMostIdx are the card-list indices currently shown by the pooled
	/// items. _anchorIdx is the pool slot whose position decides when to recycle, and -1 means no
	/// list has been built yet.
	/// </summary>
	private int _leftMostIdx = 0;
	private int _rightMostIdx = 0;
	private int _anchorIdx = -1;
	/// <summary>
	/// X thresholds that Update compares with the anchor item's position. Initialize sets them to
	/// ±300 times the UI root's x scale.
	/// </summary>
	private float _borderLeft = 0;
	private float _borderRight = 0;

	private AnimationClip[] _animScrollBtn = null;
	private bool _updateScrollBar = false;
	private float _scrollStep = 0f;
	/// <summary>
	/// Most negative panel x position, reached when the list is scrolled fully to the right. It
	/// stays 0 when there are three cards or fewer.
	/// </summary>
	private float _scrollPosMax = 0f;
	/// <summary>
	/// Set by SupListOnPressScroll while a scroll button is held: -1 or 1 while pressed, 0 when
	/// released.
	/// </summary>
	private int _autoScrollDirection = 0;
	/// <summary>
	/// Gates Update and OnButtonSelect. Show sets it and Hide clears it.
	/// </summary>
	private bool _updatePanel = false;

	/// <summary>
	/// Minimum y scale of the ability window, used for texts of up to _abiTxtLineMin lines. Each
	/// extra line adds one text line height.
	/// </summary>
	private readonly float _abiWindowMin = 150f;
	private readonly int   _abiTxtLineMin = 4;

	private JOB_TYPE _baseJobType = JOB_TYPE.WARRIOR;
	private int _baseHomeId = 0;
	
	/// <summary>
	/// PlayerPrefs keys. The sort key holds an int, and the two filter keys hold comma-prefixed
	/// index strings written by SaveFilterList.
	/// </summary>
	private readonly string PREF_SORT   = "SupporterSort";
	private readonly string PREF_FILTER = "SupporterFilter";
	private readonly string PREF_FILTER_KIZUNA = "SupporterFilterKizuna";
	
	// ---------------------------------------------------------
	// Enumerations
	// ---------------------------------------------------------
	private enum PrefType
	{
		Normal = 0,
		Kizuna,
	}
	
	#endregion

	
	//------------------------------------------------------------------
	// Unity-API
	//------------------------------------------------------------------
	void Awake()
	{
		// Caches transforms, allocates the lists and resets the work state. It also subscribes
		// both auto-scroll buttons' press events to SupListOnPressScroll.
		_panelTrans = _listPanel.cachedTransform;
		_transAbiTxt = _baseAbiInfo.cachedTransform;
		_cardList = new List<PartyManager.MemberData>();
		_listItems = new List<SupporterSelectItem>();
		_selectedBase = null;
		_selectedItem = null;
		_filterSelectRoll = null;
		_sortSelectRoll   = null;
		_fadeBG    = null;
		_panelCommon = null;

		_animScrollBtn = new AnimationClip[2];
		// Assumes _autoScrollBtn has at least two entries, each with an Animation component. The
		// clips are stored so Update can sample them by hand.
		for (int ii=0; ii < 2; ++ii)		// スクロールボタンイベント初期化
		{
			_animScrollBtn[ii] = _autoScrollBtn[ii].GetComponent<Animation>().clip;
			
			UIEventListener listener = UIEventListener.Get(_autoScrollBtn[ii]);
			listener.onPress += SupListOnPressScroll;
		}
		_autoScrollDirection = 0;
		_leftMostIdx  = 0;
		_rightMostIdx = 0;
		_anchorIdx = -1;
		_curPartyIdx = 0;
		_totalCost = 0;
		_maxCost = 0;
		_updateScrollBar = false;
		_nullScrollBar.SetActive(false);
		_updatePanel = false;
		_baseJobType = JOB_TYPE.WARRIOR;
		_baseHomeId = 0;
		_tweenBaseAbi.cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the collaborators and scales the recycle borders by the UI root scale. CreateCardList
	/// and Update dereference _partyManager and _resourceManager, so this must run first.
	/// </summary>
	public void Initialize(Transform uiRoot, GameObject parent, PartyManager partyManager, CardResourceManager resourceManager )
	{
		_parentObj = parent;
		_partyManager = partyManager;
		_resourceManager = resourceManager;
		_borderLeft  = -300 * uiRoot.localScale.x;
		_borderRight = 300 * uiRoot.localScale.x;
		_curPartyIdx = 0;
		_totalCost = 0;
		_maxCost = 0;
		_totalCardNum = 0;
		_updatePanel = false;
	}
	

	//------------------------------------------------------------------
	// メソッド
	//------------------------------------------------------------------
	public void CreateCardList(int partyIdx)
	{
		// Rebuilds the list for a party. It refreshes the cost and base member, fetches the
		// filtered and sorted supporters, and fills or trims the item pool. It then resets the
		// scroll position and sets up the scroll bar. The pool holds min(13, card count) items;
		// surplus items beyond the card count are destroyed.
		_curPartyIdx = partyIdx;
		SetCostInfo();
		SetSelectedItem();
		
		_leftMostIdx  = 0;
		_rightMostIdx = _itemNum - 1;
		_anchorIdx    = 0;
	
		_cardList = _partyManager.GetSupporterList(LoadSort(), LoadFilterList(PrefType.Normal), LoadFilterList(PrefType.Kizuna), _curPartyIdx);
		_txtFilterType.text = PartyManager._supFilterTxt[(int)_curFilter];
		_txtSortType.text = PartyManager._supSortTxt[(int)_curSort];
		// A null or empty result destroys every pooled item, so the next non-empty build creates
		// them all again.
		if( _cardList==null || _cardList.Count==0 )		// カードなし
		{
			_totalCardNum = 0;
			DestoryAllCardList();
		}
		else
		{
			_totalCardNum = _cardList.Count;
		}
		_resourceManager.UnloadResouces(0, true);
		
		if( _totalCardNum == 0 )						// カード枚数0枚
		{
			_noCardInfo.SetActive(true);
			_nullScrollBar.SetActive(false);
			_updateScrollBar = false;
			ResetListPositon();
		}
		else											// カード枚数1枚以上
		{
			_noCardInfo.SetActive(false);
			GameObject obj = null;
			SupporterSelectItem item = null;
			int count = _listItems.Count;
			float bl = _scrollBorderLeft.position.x;
			float br = _scrollBorderRight.position.x;
			// With 5 cards only items 0–4 are filled. With 30 cards only 13 are filled, and the
			// rest are loaded later by ReplaceTexture while scrolling.
			int maxItemNum = _itemNum;
			if( _itemNum > _totalCardNum )
			{
				maxItemNum = _totalCardNum;
			}
			
			GameObject itemRoot    = _listRoot.gameObject;
			GameObject itemPrefab  = null;
			GameObject menuCommon  = this.gameObject;
			for( int ii=0; ii < maxItemNum; ++ii )
			{
				// Pool slots past the current count are instantiated from the prefab, which is
				// loaded at most once per call. Existing slots are only re-bound to new card data.
				if( ii >= count )
				{
					if( itemPrefab == null )
					{
						itemPrefab = Resources.Load("2D/Prefab/Party/SupporterListItem") as GameObject;
					}
					
					obj = NGUITools.AddChild(itemRoot, itemPrefab);
					item = obj.GetComponent<SupporterSelectItem>();
					item.Initialize(_resourceManager, menuCommon, _cardList[ii], _baseJobType, _baseHomeId);
					_listItems.Add(item);
				}
				else
				{
					item = _listItems[ii];
					item.SetCardInfo( _cardList[ii], _baseJobType, _baseHomeId );
				}
				item.cachedGameObject.name = string.Format("SupporterListItem_{0:D3}", ii);
				item.SetScrollBorder( bl, br );
				if( _selectedBase != null && _selectedBase._supporterCardIdx == _cardList[ii]._cardInfo.idx )
				{
					item.SetSelectButtonState(true);
				}
				else 
				{
					item.SetSelectButtonState(false);
				}
			}
			
			// Walks backwards so removing an entry does not shift the indices still to be visited.
			// Only runs when the pool is larger than the new card count.
			for( int ii=count-1; ii >= _totalCardNum; --ii )
			{
				_listItems[ii].cachedGameObject.SetActive(false);
				NGUITools.Destroy(_listItems[ii].cachedGameObject);
				_listItems.Remove(_listItems[ii]);
			}		
			_listRoot.Reposition();
			ResetListPositon();
			
			// For more than 13 cards the anchor becomes the middle slot, (13 - 1) / 2 = 6, so
			// recycling starts once that slot passes a border.
			if( _totalCardNum > _itemNum )
			{
				_anchorIdx = (_itemNum - 1) / 2;
			}
			
			// Example with 20 cards: step = 520 / 20 = 26, the thumb is 26 × 3.1 = 80.6 wide, and
			// the scroll limit is -(20 - 3.1) cell widths. With 3 or fewer cards the panel's
			// dragging is turned off instead.
			if( _totalCardNum > 3 )
			{
				_updateScrollBar = true;
				_scrollStep = _scrollBarSize / _totalCardNum; 
				Vector3 scale = _transScrollBar.localScale;
				scale.x = _scrollStep * _defScrollScale;
				_transScrollBar.localScale = scale;
				_scrollPosMax = -( _listRoot.cellWidth * _totalCardNum - _listRoot.cellWidth * _defScrollScale );
			}
			else
			{
				_updateScrollBar = false;
				_listPanel.enabled = false;
			}
			_nullScrollBar.SetActive(_updateScrollBar);
		}
	}

	/// <summary>
	/// Makes the picker visible, reloads item textures and states, and starts Update processing.
	/// </summary>
	public void Show()
	{
		_nullSelector.SetActive(true);
		SetCardTex();
		_updatePanel = true;
	}

	public void Hide()
	{
		// Closes every open overlay: drum rolls, fade background, sort collider and ability popup.
		// It then stops Update processing.
		_nullSelector.SetActive(false);		
		if( _filterSelectRoll != null )
		{
			_filterSelectRoll.Dismiss(false);
		}
		
		if( _sortSelectRoll != null )
		{
			_sortSelectRoll.Dismiss(false);
		}
		
		if( _fadeBG != null )
		{
			_fadeBG.SetActive(false);
		}
		
		_nullSortSelect.GetComponent<Collider>().enabled = false;
		DismissAbiInfo();
		_updatePanel = false;
	}

	public void SetCardTex()
	{
		// Re-enables each pooled item and recomputes its selectable state against the current base
		// member and cost.
		for( int ii=0; ii <_listItems.Count; ++ii )
		{
			_listItems[ii].EnableItem();
			ResetCardState(ii);
		}
		if( _selectedItem != null )
		{
			_selectedItem.SetCardTex();
		}
	}

	void Update()
	{
		// Nothing runs until Show has been called.
		if( !_updatePanel ) return;

		// The back key closes only the topmost open layer, in this order: the sort/filter overlay,
		// the common dialog, the filter panel, and finally the screen itself. It is ignored while
		// blocked or while a transition is running.
		if( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() )
		{
			if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
			{
				// Androidのハードキー[Backキー]用
				if( _nullSortSelect.GetComponent<Collider>().enabled )
				{
					DismissSortPanel();
				}
				else if( _panelCommon != null )
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_panelCommon.Dismiss();
					_panelCommon = null;
				}
				else if(_panelFilter != null && _panelFilter.IsPanelIn() )
				{
					DismissSortPanel();
				}
				else
				{
					Back();
				}
			}
		}

		// ｺｽﾄアップ時間更新処理
		costUpDispUpdate();
		
		float scrollPos = _panelTrans.localPosition.x;
		if( _autoScrollDirection != 0 )
		{
			// Auto-scroll keeps moving only while there is at least 10 units of room left in the
			// held direction. The button animations are frozen at time 0 while one is held.
			if( (_autoScrollDirection < 0 && scrollPos > _scrollPosMax + 10) || (_autoScrollDirection > 0 && scrollPos < -10) )
			{
				float delta = 0.3f * _autoScrollDirection;
				_listPanel.Scroll(delta);
			}

			// スクロールボタンのアニメーションを止める
			_animScrollBtn[0].SampleAnimation(_autoScrollBtn[0], 0f);
			_animScrollBtn[1].SampleAnimation(_autoScrollBtn[1], 0f);
		}
		else
		{
			// With no button held, each scroll button is hidden when the list is within 10 units
			// of that button's end, and shown again when it moves away. Visible buttons play their
			// clip by sampling at the real time modulo the clip length.
			if( _autoScrollBtn[1].activeSelf == true && scrollPos < _scrollPosMax + 10 )
			{
				_autoScrollBtn[1].SetActive(false);
			}
			else if( _autoScrollBtn[0].activeSelf == true && scrollPos > -10 )
			{
				_autoScrollBtn[0].SetActive(false);
			}
			else if( _autoScrollBtn[0].activeSelf == false || _autoScrollBtn[1].activeSelf == false )
			{
				_autoScrollBtn[0].SetActive( scrollPos <= -10 );
				_autoScrollBtn[1].SetActive( scrollPos >= _scrollPosMax + 10 );
			}		
			
			for( int ii=0; ii<2; ++ii )
			{
				if( _autoScrollBtn[ii].activeSelf == true )
				{
					float sampleTime = Time.realtimeSinceStartup % _animScrollBtn[ii].length;
					_animScrollBtn[ii].SampleAnimation(_autoScrollBtn[ii], sampleTime);
				}
			}
		}
		
		// Recycling only happens when there are more cards than pool items. Moving left past
		// _borderLeft loads the next card on the right; moving right past _borderRight loads the
		// previous card on the left. Each step is bounded by the list ends.
		if( _totalCardNum > _itemNum )
		{
			float xPos = _listItems[_anchorIdx].GetCurrentPosX();
			if( _rightMostIdx < (_totalCardNum - 1) && xPos < _borderLeft )
			{
				_leftMostIdx++;
				_rightMostIdx++;
				ReplaceTexture(1);
			}
			else if( _leftMostIdx > 0 && xPos > _borderRight )
			{
				_leftMostIdx--;
				_rightMostIdx--;
				ReplaceTexture(-1);
			}
		}
		
		if( _updateScrollBar )
		{
			UpdateScrollBar();
		}
	}
	
	// --------------------------------------------------------------------------

	private void SetCostInfo()
	{
		// Computes the current party cost and the effective cap, and writes "total/max" to the
		// cost label. The total is color-tagged when it exceeds the cap.
		_totalCost = _partyManager.GetTotalPartyCost(_curPartyIdx);
		_maxCost = DataManager.user.player.costMax;
		string str = string.Empty;
		// While the cost-up effect is active the cap is the limited-parameter value. If costMax
		// already reaches that value, the cap is costMax + 1 instead. Example: costMax 50 with
		// limit 60 gives 60; costMax 60 with limit 60 gives 61.
		if(DataManager.user.player.onCostUpAffect)
		{
			if (DataManager.user.player.costMax >= DataManager.user.player.limited_param.cost.val) 
			{
				_maxCost = DataManager.user.player.costMax + 1; 
			}
			else 
			{
				_maxCost = DataManager.user.player.limited_param.cost.val;
			}
			str += "[FF5050]";
		}
		else
		{
			_maxCost = DataManager.user.player.costMax;
		}
		str += _maxCost.ToString();
		
		
		if (_totalCost <= _maxCost) 
		{
			_txtCost.text = _totalCost + "/" + str;
		} 
		else 
		{
			_txtCost.text = "[FF5050]" + _totalCost + "[-]" + "/" + str;
		}
	}

	/// <summary>
	/// Loads the member being given a supporter and remembers its job type and home id for the list
	/// items. It creates the base card display once and re-initializes it on every call.
	/// </summary>
	private void SetSelectedItem()
	{
		_selectedBase = null;
		_selectedBase = PartyManager.GetSupporterTarget();
		
		// _selectedBase is dereferenced without a check, so GetSupporterTarget must return a
		// member here.
		charaParameter chara = DataManager.chara.get(_selectedBase._cardInfo.ID);
		if( chara != null )
		{
			_baseJobType = chara.jobtype;
			_baseHomeId  = chara.home;
		}
		
		if( _selectedItem == null )
		{
			GameObject obj = NGUITools.AddChild(_nullSelItem, Resources.Load("2D/Prefab/Party/CardListItem") as GameObject );
			obj.name = "SupporterBase";
			_selectedItem = obj.GetComponent<CardListItem>();
		}
		_selectedItem.Initialize(_resourceManager, this.gameObject, _selectedBase, true );
		_selectedItem.SetupSupporterBase();
		
		DismissAbiInfo();
	}

	/// <summary>
	/// Picks one state for pool item idx. The checks run in this order: level too low, already this
	/// member's supporter, same character in the party, same character as a supporter elsewhere,
	/// and otherwise a free card checked for cost and search. Only the Selecting branch turns the
	/// select button on.
	/// </summary>
	private void ResetCardState( int idx )
	{
		CardInfo info = _listItems[idx].GetCardInfo();
		int chaId = info.ID;
		int supCost = 0;
		
		// supCost is the cost of the supporter currently attached to the base member. It is
		// subtracted so the cost check reflects swapping rather than adding.
		if( _selectedBase != null && _selectedBase._supporterCardIdx > 0 )
		{
			charaParameter chara = DataManager.chara.get(_selectedBase._supporterCharaId);
			if( chara!= null )
			{
				supCost = chara.sup_cost;
			}
		}
		
		bool isSelecting = false;
		if( info.lv < PartyManager._supporterReqLv )						// レベル不足
		{
			string strLvInfo = string.Empty;
			strLvInfo = "レベル" + PartyManager._supporterReqLv + "\n以上で\n設定できます";
			_listItems[idx].SetSelectState(CardSelectState.SelectState.InvalidCard, strLvInfo);
		}
		else if( _selectedBase != null && _selectedBase._supporterCardIdx == info.idx )
		{
			string strSel = "　";
			_listItems[idx].SetSelectState(CardSelectState.SelectState.Selecting, strSel);
			isSelecting   = true;
		}
		else if( _partyManager.IsExistInParty(_curPartyIdx, chaId, true ) )	// パーティに同じキャラが登録されている
		{
			string strPartyReg = "パーティに\n";
			strPartyReg += "同じアルカナが\n";
			strPartyReg += "登録されて\nいます";
			_listItems[idx].SetSelectState(CardSelectState.SelectState.SameCharacter, strPartyReg);
		}
		else if( _partyManager.IsExistSameCharaInSupporter(_curPartyIdx, chaId, false) )	// 絆にベースキャラ以外で同じキャラクターがいる
		{		
			// The card's character matches the base member's current supporter character. In a
			// conquest party the state depends on whether the party is already over cost and
			// whether any card of that character belongs to an expedition party.
			if( _selectedBase._supporterCharaId == chaId )								// 絆のベースキャラと同じキャラ
			{
				if (SeqParty._isConquestParty)	// 討伐
				{
					int chgCost = _totalCost - supCost + _listItems[idx].GetCost();

					int[] cardIdxs = _partyManager.getInPartyIdx(chaId);
					int[] supCardIdxs = _partyManager.getInPartySupporterIdx(chaId);
					bool exped = false;
					for (int i = 0; i < cardIdxs.Length; ++i)
					{
						if(cardIdxs[i] < 0) break;	// 配列の途中から入ってないです（-1になるので）
						if(DataManager.conquest.isExpeditionParty(cardIdxs[i]))
						{
							exped = true;
							break;
						}
					}
					if (!exped)
					{
						for (int i = 0; i < supCardIdxs.Length; ++i)
						{
							if(supCardIdxs[i] < 0) break;	// 配列の途中から入ってないです（-1になるので）
							if(DataManager.conquest.isExpeditionParty(supCardIdxs[i]))
							{
								exped = true;
								break;
							}
						}
					}
					// Only the current total is checked here, not chgCost, so a swap for the same
					// character is blocked only when the party is already over the cap.
					if (_totalCost > _maxCost)	// 現状で変更数値も超えているなら
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
					}
					else if (exped)
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.InOtherParty);
					}
					else
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
					}
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
				}
			}
			else if( _partyManager.IsExistInSupporter(_curPartyIdx, info.idx) )			// 絆に登録されている
			{
				if (_totalCost > _maxCost)	// 現状で変更数値も超えているなら
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.IsSupporter);
				}
			}
			else if( _partyManager.IsSameCharacter(_selectedBase._supporterCharaId, chaId ) )	// 絆のベースキャラと同じキャラ
			{
				// Example: total 40, current supporter cost 5, candidate cost 8 gives 43. With a
				// cap of 42 that card is marked CostOver.
				int chgCost = _totalCost - supCost + _listItems[idx].GetCost();
				if( chgCost > _maxCost )
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
				}
				else if( DataManager.search.isSearchCharacter(info.idx) )	// オンデマンド検索中
				{
					string strSearch = string.Empty;
					_listItems[idx].SetSelectState(CardSelectState.SelectState.NowSearching, strSearch);
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
				}
			}
			else																		// 基本的に絆アビ効果と重なる場合はこっち
			{
				string strTxt = "絆アビリティに\n";
				strTxt += "設定されて\nいます";
				_listItems[idx].SetSelectState(CardSelectState.SelectState.SameCharacter, strTxt);
			}
		}
		else												// 絆登録してるキャラが別キャラ
		{
			// In a conquest party, a card whose character is used in another party or its
			// supporters is checked for expedition membership. Its cost and a same-party duplicate
			// are also checked before it is allowed.
			if (SeqParty._isConquestParty &&	// 討伐
			    (_partyManager.IsExistInOtherParty(chaId, _curPartyIdx) ||
			     _partyManager.IsExistInOtherPartySupporter(_curPartyIdx, chaId)))
			{
				int chgCost = _totalCost - supCost + _listItems[idx].GetCost();

				int[] cardIdxs = _partyManager.getInPartyIdx(chaId);
				int[] supCardIdxs = _partyManager.getInPartySupporterIdx(chaId);
				bool exped = false;
				for (int i = 0; i < cardIdxs.Length; ++i)
				{
					if(cardIdxs[i] < 0) break;	// 配列の途中から入ってないです（-1になるので）
					if(DataManager.conquest.isExpeditionParty(cardIdxs[i]))
					{
						exped = true;
						break;
					}
				}
				if (!exped)
				{
					for (int i = 0; i < supCardIdxs.Length; ++i)
					{
						if(supCardIdxs[i] < 0) break;	// 配列の途中から入ってないです（-1になるので）
						if(DataManager.conquest.isExpeditionParty(supCardIdxs[i]))
						{
							exped = true;
							break;
						}
					}
				}
				if (_selectedBase._supporterCharaId == chaId)
				{
					if (_totalCost > _maxCost)	// 現状で変更数値も超えているなら
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
					}
					else if (exped)
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.InOtherParty);
					}
					else
					{
						_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
					}
				}
				else if( _partyManager.IsExistInParty(_curPartyIdx, chaId, true ) )	// パーティに同じキャラが登録されている
				{
					string strPartyReg = "パーティに\n";
					strPartyReg += "同じアルカナが\n";
					strPartyReg += "登録されて\nいます";
					_listItems[idx].SetSelectState(CardSelectState.SelectState.SameCharacter, strPartyReg);
				}
				else if( chgCost > _maxCost )
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
				}
				else if (exped)
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.InOtherParty);
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
				}
			}
			else
			{
				int chgCost = _totalCost - supCost + _listItems[idx].GetCost();
				if( chgCost > _maxCost )
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.CostOver);
				}
				else if( DataManager.search.isSearchCharacter(info.idx) )	// オンデマンド検索中
				{
					string strSearch = string.Empty;
					_listItems[idx].SetSelectState(CardSelectState.SelectState.NowSearching, strSearch);
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectState.SelectState.None);
				}
			}
		}
		// The select button is on only for the card that is already this member's supporter.
		_listItems[idx].SetSelectButtonState(isSelecting);
	}

	/// <summary>
	/// Moves the panel by the negative of its local offset, which returns it to the origin. The
	/// panel is enabled first so this works even after a short list disabled it.
	/// </summary>
	private void ResetListPositon()
	{
		_listPanel.enabled = true;
		_listPanel.DisableSpring();
		Vector3 pos = _listPanel.cachedTransform.localPosition;
		pos *= -1;
		_listPanel.MoveRelative(pos);
	}

	/// <summary>
	/// Hides and destroys every pooled item and empties the pool, so CreateCardList will
	/// instantiate fresh items.
	/// </summary>
	private void DestoryAllCardList()
	{
		for( int ii=0; ii < _listItems.Count; ++ii )
		{
			_listItems[ii].cachedGameObject.SetActive(false);
			NGUITools.Destroy(_listItems[ii].cachedGameObject);
		}
		_listItems.Clear();
	}
	
	/// <summary>
	/// Recycles one pooled item to the opposite end of the strip and binds it to the next card to
	/// show. Example with 13 slots and anchor 6, moving right: slot (13 + 0) % 13 = 0 moves one
	/// cell right of slot (6 + 6) % 13 = 12, takes card _rightMostIdx, and the anchor becomes 7.
	/// </summary>
	private void ReplaceTexture( int direction )
	{
		// Asks the resource manager to unload resources before loading the recycled item's
		// texture; the arguments are the same on every call here.
		_resourceManager.UnloadResouces(30, false);
		
		int replaceIdx = 0;
		int nameIdx = 0;
		int halfPos = (_itemNum - 1) / 2;
		SupporterSelectItem replaceItem = null;
		if( direction > 0 )		// 右から左
		{
			replaceIdx = ( _itemNum + (_anchorIdx - halfPos) ) % _itemNum;
			nameIdx    = _rightMostIdx;
			replaceItem = _listItems[replaceIdx];
			int rightIdx = ( _anchorIdx + halfPos) % _itemNum;
			float rightPos = _listItems[rightIdx].GetLocalPositionX();
			rightPos += _listRoot.cellWidth;
			replaceItem.SetLocalPositionX(rightPos);
			_anchorIdx = (_anchorIdx + 1) % _itemNum;
		}
		else					// 左から右
		{
			replaceIdx = ( _anchorIdx + halfPos) % _itemNum;
			nameIdx    = _leftMostIdx;
			replaceItem = _listItems[replaceIdx];
			int leftIdx = ( _itemNum + (_anchorIdx - halfPos) )  % _itemNum;
			float leftPos = _listItems[leftIdx].GetLocalPositionX();
			leftPos -= _listRoot.cellWidth;
			replaceItem.SetLocalPositionX(leftPos);
			// Adding _itemNum before the modulo keeps the result non-negative when the anchor is
			// 0. For example, (13 + (0 - 1)) % 13 = 12.
			_anchorIdx = ( _itemNum + (_anchorIdx - 1) ) % _itemNum;
		}
		replaceItem.cachedGameObject.name = string.Format("CardListItem_{0:D3}", nameIdx );
		replaceItem.SetCardInfo( _cardList[nameIdx], _baseJobType, _baseHomeId );
		replaceItem.SetCardTex(true);
		
		// The recycled card gets its selectable state recomputed, since it may differ from the
		// card the slot showed before.
		ResetCardState(replaceIdx);
	}

	/// <summary>
	/// Maps the panel x position onto the scroll-bar thumb. Past either end the thumb shrinks by
	/// the overshoot relative to the track width and is pinned to that end. In between it has full
	/// size and moves one step per cell scrolled. Its width never drops below 16.
	/// </summary>
	private void UpdateScrollBar()
	{
		float scrollPos = _panelTrans.localPosition.x;
		Vector3 pos = _transScrollBar.localPosition;
		Vector3 scale = _transScrollBar.localScale;
		
		if( scrollPos >= -10 )			// スクロール位置は左端以上
		{
			pos.x = 0;
			float tmp = 1.0f - (scrollPos / _scrollBarSize );
			tmp *= _scrollStep * _defScrollScale;
			if( tmp < 16 ) tmp = 16;
			scale.x = tmp;
			_transScrollBar.localScale = scale;
		}
		else if( scrollPos <= _scrollPosMax ) 	// スクロール位置は右端以下
		{
			float tmp = 1.0f - (Mathf.Abs(scrollPos - _scrollPosMax) / _scrollBarSize );
			tmp *= _scrollStep * _defScrollScale;
			if( tmp < 16 ) tmp = 16;
			scale.x = tmp;
			_transScrollBar.localScale = scale;
			pos.x = _scrollBarSize - scale.x;
		}
		else
		{
			// Example: with cell width 100, step 26 and scroll position -250, the thumb sits at
			// 2.5 × 26 = 65.
			pos.x = -scrollPos / _listRoot.cellWidth * _scrollStep;
			float tmp = _scrollStep * _defScrollScale;
			if( tmp < 16 ) tmp = 16;
			scale.x = tmp;
			_transScrollBar.localScale = scale;
		}
		_transScrollBar.localPosition = pos;
	}

	/// <summary>
	/// Assigns the touched card as this member's supporter. Touching the current supporter again
	/// clears it. Touching a card that is another member's supporter first asks for confirmation,
	/// and on yes moves the card to this member.
	/// </summary>
	private void SelectItem(SupporterSelectItem item)
	{
		if( _selectedBase == null ) return;
		
		CardInfo pushCard = item.GetCardInfo();
		if( pushCard == null ) return;
		
		long selected = pushCard.idx;
		long current  = -1;
		if( _selectedBase != null )
		{
			current  = _selectedBase._supporterCardIdx;
		}
		
		if( item.GetSelectState() == CardSelectState.SelectState.IsSupporter )  // 別の絆カードに登録されているカードをタッチ
		{
			PartyManager.MemberData currentBase = _partyManager.GetSupporterBase(_curPartyIdx, selected );
			if( currentBase == null ) return;
		
			CreateCommonDialog();

			string strDlg = NGUIFontColorTag.blue + currentBase._cardName + "[-]と\n";
			strDlg += "絆を結んでいるキャラクターです。\n";
			strDlg += NGUIFontColorTag.blue + currentBase._cardName + "[-]との設定が外れてしまいますが\n";
			strDlg += "よろしいですか？";
			// コールバック
			System.Action<bool> commonCallback = delegate(bool ret)
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) { return; }
					
					_panelCommon.Dismiss();
					_panelCommon = null;
					if( ret )
					{
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						// The other member loses the card before this member receives it, so the
						// card is never attached to both.
						currentBase.SetSupporter(-1);
						_selectedBase.SetSupporter(selected);
						SetSelectedSupporter();
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					}
				};
			
			_panelCommon.SetCommonDialog(commonCallback, PanelCommonDialog.TitleType.None, string.Empty, strDlg, true, true);
			_panelCommon.SetOKButtonTxt("はい");
			_panelCommon.SetCancelButtonTxt("いいえ");
		}
		else
		{
			if( selected == current )	// 連続で同じカードのタッチは登録解除
			{
				_selectedBase.SetSupporter(-1);
			}
			else
			{
				_selectedBase.SetSupporter(selected);
			}
			SetSelectedSupporter();
		}
	}
	
	/// <summary>
	/// Refreshes everything that depends on the supporter choice: the base card display, the cost
	/// text, each pooled item's button and state, and the ability popup.
	/// </summary>
	private void SetSelectedSupporter()
	{
		_selectedItem.SetCardInfo(_selectedBase, true );
		_selectedItem.SetupSupporterBase();      // スプライト設定用設定
		_selectedItem.SetCardTex();              
		SetCostInfo();
		
		CardInfo info = null;
		for( int ii=0; ii < _listItems.Count; ++ii )
		{
			info = _listItems[ii].GetCardInfo();
			if( _selectedBase != null && _selectedBase._supporterCardIdx == info.idx )
			{
				_listItems[ii].SetSelectButtonState(true);
			}
			else
			{
				_listItems[ii].SetSelectButtonState(false);
			}
			ResetCardState(ii);
		}
		DismissAbiInfo();
	}

	/// <summary>
	/// Forwards the tapped item's member data to the parent as a ShowCardInfo message. Ignored
	/// while the panel is not active.
	/// </summary>
	private void OnButtonSelect(CardListItem listItem)
	{
		if( !_updatePanel ) return;
		PartyManager.MemberData member = listItem.GetMemberData();
		if( member != null )
		{
			_parentObj.SendMessage("ShowCardInfo", member );
		}
	}

	/// <summary>
	/// Closes the ability info on every pooled item except the one passed in.
	/// </summary>
	private void SelectAbility(SupporterSelectItem item)
	{
		for( int ii=0; ii < _listItems.Count; ++ii )
		{
			if( _listItems[ii] == item ) continue;
			_listItems[ii].CloseAbilityInfo();
		}
	}
	
	/// <summary>
	/// Opens the filter/sort panel, creating it once. It is seeded with the saved sort and both
	/// saved filter lists. The panel calls back ExecFilterSort by name.
	/// </summary>
	private void BringSortList()
	{
		if( !_btnSort.GetComponent<Collider>().enabled ) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if( _panelFilter == null )
		{
			GameObject parent = this.gameObject;
			GameObject obj = NGUITools.AddChild(_nullSortSelect, Resources.Load("2D/Prefab/Party/KizunaFilterSelect") as GameObject );
			_panelFilter = obj.GetComponent<PanelSupporterFilterSelect>();
			_panelFilter.CreatePanel(parent, "ExecFilterSort", _partyManager);
		}
		
		int baseCatNo = 8;	// PartyManager._filterNames
		_panelFilter.Initialize(PartyManager._cardFilterCategory[baseCatNo], LoadFilterList(PrefType.Normal), LoadFilterList(PrefType.Kizuna), LoadSort());
		_panelFilter.BringIn();
	}

	private void SelectFilter(DrumRollItem selectedItem)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// Combines the chosen filter with the sort currently snapped in the sort roll (0 if none).
		// It saves both and rebuilds the list only when the pair differs from _curFilter and
		// _curSort.
		int index = selectedItem.GetIndex();
		PartyManager.SupportFilterType filter = (PartyManager.SupportFilterType)index;
		
		DrumRollItem sortItem = _sortSelectRoll.GetSnappedItem();
		int sortIdx = 0;
		if( sortItem != null )
		{
			sortIdx = sortItem.GetIndex();
		}
		PartyManager.SupportSortType sort_type = (PartyManager.SupportSortType)sortIdx;
		
		if( _curFilter != filter || _curSort != sort_type )
		{
			PlayerPrefs.SetInt(PREF_FILTER, index);
			PlayerPrefs.SetInt(PREF_SORT,   sortIdx);
			CreateCardList(_curPartyIdx);
			SetCardTex();
			_txtFilterType.text = PartyManager._supFilterTxt[index];
			_txtSortType.text = PartyManager._supSortTxt[sortIdx];
		}
		DismissSortPanel();
	}

	private void SelectSort(DrumRollItem selectedItem)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// Mirror of SelectFilter: combines the chosen sort with the snapped filter roll item and
		// rebuilds only when the pair differs.
		int index = selectedItem.GetIndex();
		PartyManager.SupportSortType sort_type = (PartyManager.SupportSortType)index;
		
		DrumRollItem filterItem = _filterSelectRoll.GetSnappedItem();
		int filterIdx = 0;
		if( filterItem != null )
		{
			filterIdx = filterItem.GetIndex();
		}
		PartyManager.SupportFilterType filter = (PartyManager.SupportFilterType)filterIdx;
		
		if( _curFilter != filter || _curSort != sort_type )
		{
			PlayerPrefs.SetInt(PREF_FILTER, filterIdx);
			PlayerPrefs.SetInt(PREF_SORT,   index);
			CreateCardList(_curPartyIdx);
			SetCardTex();
			_txtFilterType.text = PartyManager._supFilterTxt[filterIdx];
			_txtSortType.text = PartyManager._supSortTxt[index];
		}
		DismissSortPanel();
	}
	
	/// <summary>
	/// Called by the filter panel. It compares the panel's sort and both filter lists with the
	/// saved ones element by element, and on any difference saves them and rebuilds the list.
	/// Identical settings just close the panel.
	/// </summary>
	public void ExecFilterSort()
	{
		PartyManager.SupportSortType sort = _panelFilter.GetSelectedSort();
		PartyManager.SupportSortType oldSort = LoadSort();
		bool isCreate = (sort != oldSort);
		
		List<int> oldList = LoadFilterList(PrefType.Normal);
		List<int> newList = _panelFilter.GetSelectedFilter();
		List<int> oldListK = LoadFilterList(PrefType.Kizuna);
		List<int> newListK = _panelFilter.GetSelectedFilterKizuna();
		if( newList.Count != oldList.Count || newListK.Count != oldListK.Count )
		{
			isCreate = true;
		}
		else
		{
			if( newList != null )
			{
				for( int ii=0; ii < newList.Count; ++ii )
				{
					if( newList[ii] != oldList[ii] )
					{	
						isCreate = true;
						break;
					}
				}
			}

			if( newListK != null )
			{
				for( int ii=0; ii < newListK.Count; ++ii )
				{
					if( newListK[ii] != oldListK[ii] )
					{	
						isCreate = true;
						break;
					}
				}
			}
		}
		
		if( isCreate )
		{
			SaveSort(sort);
			SaveFilterList(PrefType.Normal, newList);
			SaveFilterList(PrefType.Kizuna, newListK);
			CreateCardList(_curPartyIdx);
			SetCardTex();
		}
		DismissSortPanel();
	}

	/// <summary>
	/// Closes the filter panel and the other overlays, and re-enables the auto-scroll buttons'
	/// colliders. _panelFilter must already exist when this runs.
	/// </summary>
	private void DismissSortPanel()
	{
		_panelFilter.Dismiss();
		
		if( _filterSelectRoll != null )
		{
			_filterSelectRoll.Dismiss(false);
		}
		
		if( _sortSelectRoll != null )
		{
			_sortSelectRoll.Dismiss(false);
		}
		
		if( _fadeBG != null )
		{
			_fadeBG.SetActive(false);
		}
		
		_nullSortSelect.GetComponent<Collider>().enabled = false;
		_autoScrollBtn[0].GetComponent<Collider>().enabled = true;
		_autoScrollBtn[1].GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Shows the base member's supporter ability popup. When the base and supporter jobs differ, a
	/// warning line is prepended and the window uses the inactive colors. Nothing appears if the
	/// supporter has no ability id or the ability entry is missing.
	/// </summary>
	private void OnSupporterSelect(CardListItem item)
	{
		int baseId = _selectedBase._cardInfo.ID;
		int supId  = _selectedBase._supporterCharaId;
		charaParameter supChara = DataManager.chara.get(supId);
		if( supChara != null && supChara.sup1 > 0 )
		{
			supAbilityParameter ability = DataManager.superterAbility.get(supChara.sup1);
			if( ability != null )
			{
				// Turns literal backslash-n sequences in the ability text into real line breaks.
				string strAbilityInfo = ability.text.Replace("\\n", "\n");
				string abilitySentence = string.Empty;
				bool sameJob = false;
				
				charaParameter baseChara = DataManager.chara.get(baseId);
				if( baseChara != null && baseChara.jobtype == supChara.jobtype )
				{
					abilitySentence = strAbilityInfo;
					sameJob = true;
				}
				else
				{
					abilitySentence = (NGUIFontColorTag.red + "職業が異なるため\n    効果未発動[-]\n");
					abilitySentence += strAbilityInfo;
				}
				
				AdjustBaseAbiWindowSize(ability.name, abilitySentence, sameJob);
				_tweenBaseAbi.cachedGameObject.SetActive(true);
				_tweenBaseAbi.ResetForward();
				_tweenBaseAbi.Play(true);
			}
		}

	}

	/// <summary>
	/// Plays the popup tween backwards only if it is visible and currently set forward; otherwise
	/// the call does nothing.
	/// </summary>
	private void DismissAbiInfo()
	{
		if( _tweenBaseAbi.cachedGameObject.activeSelf && _tweenBaseAbi.direction == AnimationOrTween.Direction.Forward )
		{
			_tweenBaseAbi.Play(false);
		}
	}

	private void OnTapBaseAbiInfo()
	{
		if( _tweenBaseAbi.direction != AnimationOrTween.Direction.Forward ) return;
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_tweenBaseAbi.Play(false);
	}
	
	/// <summary>
	/// Deactivates the popup once its tween is no longer set forward, so only a finished close
	/// hides it.
	/// </summary>
	private void TweenAbiEnd()
	{
		if( _tweenBaseAbi.direction != AnimationOrTween.Direction.Forward )
		{
			_tweenBaseAbi.cachedGameObject.SetActive(false);
		}
	}

	private void SupListOnPressScroll(GameObject go, bool isPressed)
	{
		if( isPressed )
		{
			// A button whose name contains "R" scrolls toward _scrollPosMax (direction -1); any
			// other button scrolls toward 0.
			if( go.name.Contains("R") )
			{
				_autoScrollDirection = -1;
			}
			else
			{
				_autoScrollDirection = 1;
			}
		}
		else
		{
			_autoScrollDirection = 0;
		}
	}

	/// <summary>
	/// Fits the ability popup to its texts. It shrinks the title horizontally if too wide, applies
	/// active or inactive colors, may widen the text line, and then grows the window and moves the
	/// name and text up by the extra line count.
	/// </summary>
	private void AdjustBaseAbiWindowSize(string title, string infoTxt, bool sameJob)
	{
		// タイトル幅調整
		_baseAbiTitle.text = title;
		Vector3 titleScale = _baseAbiTitle.cachedTransform.localScale;
		Vector2 titlePixcel = _baseAbiTitle.font.CalculatePrintedSize(title, true, UIFont.SymbolStyle.None);
		float dispXPix = titleScale.y * titlePixcel.x;
		
		// 幅に収まるなら見易くする為に縦横同じスケールにする
		if( dispXPix > 153f )
		{
			titleScale.x = titleScale.y * (153f / dispXPix);
		}
		else
		{
			titleScale.x = titleScale.y;
		}
		_baseAbiTitle.cachedTransform.localScale = titleScale;
		
		// 色設定
		if( sameJob )
		{
			_abiNameBaseSprite.spriteName = SupporterSelectItem._activeAbi;
			_baseAbiInfo.color            = Color.black;
			_abiInfoBaseSprite.color      = Color.white;
		}
		else
		{
			_abiNameBaseSprite.spriteName = SupporterSelectItem._nonActiveAbi;
			_baseAbiInfo.color            = SupporterSelectItem._colorDisabledAbiTxt;
			_abiInfoBaseSprite.color      = SupporterSelectItem._colorDisabledAbiBase;
		}
		_baseAbiInfo.lineWidth = 150;
		_baseAbiInfo.text = infoTxt;
		
		string text = _baseAbiInfo.processedText;
		text = text.ReProcessText();
		// If ReProcessText changes NGUI's wrapped text, the line width grows by 0.7 of the label's
		// x scale and the reprocessed text is used.
		if( _baseAbiInfo.processedText != text )
		{
			_baseAbiInfo.lineWidth += (int)(_baseAbiInfo.cachedTransform.localScale.x * 0.7f);
			_baseAbiInfo.text = text;
		}

		char[] cr = new char[]{ '\r', '\n'};
		string[] sentence = text.Split(cr, System.StringSplitOptions.RemoveEmptyEntries);
		int splitCnt = sentence.Length;
		
		// 能力説明ウィンドウ
		Vector3 abiWindowScale = _abiInfoWindow.localScale;
		float   increase = 0f;
		// Example: 6 lines with a line height of 20 gives increase 40, window height 190, window y
		// 95, text y 152 and name y 178. Texts of 4 lines or fewer use the base layout.
		if( splitCnt > _abiTxtLineMin )
		{
			float perHeight = _baseAbiInfo.cachedTransform.localScale.y;
			increase = (float)(splitCnt - _abiTxtLineMin) * perHeight;
			abiWindowScale.y = _abiWindowMin + increase;
		}
		else
		{
			abiWindowScale.y = _abiWindowMin;
		}
		_abiInfoWindow.localScale = abiWindowScale;
		
		// ウィンドウ＆名称&能力文ポジション調整
		Vector3 abiWindowPos = _abiInfoWindow.localPosition;
		abiWindowPos.y = (75f + increase/2);
		_abiInfoWindow.localPosition = abiWindowPos;
		
		Vector3 textPos = _transAbiTxt.localPosition;
		textPos.y = (112f + increase);
		_transAbiTxt.localPosition = textPos;
		
		Vector3 abiNamePos = _transAbiName.localPosition;
		abiNamePos.y = (138f + increase);
		_transAbiName.localPosition = abiNamePos;
	}	

	/// <summary>
	/// Creates the shared confirmation dialog on first use and reuses it until a callback or the
	/// back key clears _panelCommon.
	/// </summary>
	private void CreateCommonDialog()
	{
		if( _panelCommon == null )
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			obj.name = "Panel_Common";
			_panelCommon = obj.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// Plays the cancel sound and fades out. After the fade it hides the picker and tells the
	/// parent via OnClickSupporterExit, which needs no receiver.
	/// </summary>
	private void Back()
	{
		SequenceManager.ShowOSProgressIcon(false);
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		SequenceManager.StartTransition( TransitionType.Fade, ()=>
			{
				Hide();
				_parentObj.SendMessage("OnClickSupporterExit",  SendMessageOptions.DontRequireReceiver  );
			});
	}

	/// <summary>
	/// Runs every frame from Update. It recomputes the cap and the cost text the same way
	/// SetCostInfo does, but closes the cap's color tag. It also shows the remaining cost-up time,
	/// or hides that label when no cost-up is active.
	/// </summary>
	private void costUpDispUpdate()
	{
		
		string str = string.Empty;
		if( DataManager.user.player.onCostUpAffect )
		{
			if ( DataManager.user.player.costMax >= DataManager.user.player.limited_param.cost.val ) 
			{
				_maxCost = DataManager.user.player.costMax + 1; 
			}
			else 
			{
				_maxCost = DataManager.user.player.limited_param.cost.val;
			}
			str += "[FF5050]";
			str += _maxCost.ToString();
			str += "[-]";
		}
		else
		{
			_maxCost = DataManager.user.player.costMax;
			str += _maxCost.ToString();
		}
		
		
		if (_totalCost <= _maxCost) 
		{
			_txtCost.text = _totalCost + "/" + str;
		} 
		else 
		{
			_txtCost.text = "[FF5050]" + _totalCost + "[-]" + "/" + str;
		}	
		
		// コストアップ残り時間表示
		if( DataManager.user.player.onCostUpAffect )
		{
			int delta = DataManager.user.player.CostUpAffectTime;
			// Example: 3725 seconds gives hour 1, min 2, sec 5, shown as " 1: 2:05". Any value of
			// at least one day shows whole days instead. Under an hour, only minutes and seconds
			// are shown.
			int day  = delta / (3600*24);
			int hour = delta / 3600;
			int min  = (delta % 3600) / 60;
			int sec  = (delta % 3600) %60;
			string strTime = string.Empty;
			strTime = "あと" + string.Format("{0,2}:{1,2}:{2:D2}", hour, min, sec);
			
			_txtCostUpTime.enabled = true;
			if( day > 0 )
			{
				strTime = "あと" + day + "日";
			}
			else if( hour <= 0 )
			{
				strTime = "あと" + string.Format("{0,2}:{1,2}", min, sec);
			}
			
			_txtCostUpTime.text = strTime;
		}
		else
		{
			_txtCostUpTime.enabled = false;
		}
	}
	
	// ------- ソート情報保存 ---------
	/// <summary>並び順を保存する</summary>
	void SaveSort( PartyManager.SupportSortType sort )
	{
		PlayerPrefs.SetInt( PREF_SORT, (int)sort );
	}
	
	/// <summary>並び順を呼び出す</summary>
	PartyManager.SupportSortType LoadSort()
	{
		// Returns sort 0 when no sort has been saved.
		int sortNum = 0;
		if (PlayerPrefs.HasKey( PREF_SORT ))
		{
			sortNum = PlayerPrefs.GetInt(PREF_SORT, 0);
		}
	
		return (PartyManager.SupportSortType)sortNum;
	}
	
	/// <summary>カードフィルター設定を保存する</summary>
	void SaveFilterList( PrefType prefType, List<int> idxList  )
	{
		string str = string.Empty;
		if( idxList != null && idxList.Count > 0 )
		{
			for( int ii=0; ii < idxList.Count; ++ii )
			{
				// Every entry gets a leading comma, so [3, 5] is stored as ",3,5" and an empty or
				// null list as an empty string.
				str = str + "," + idxList[ii].ToString();
			}
		}
		
		string prefKey = PREF_FILTER;
		if( prefType == PrefType.Normal )		{ prefKey = PREF_FILTER; }
		else if( prefType == PrefType.Kizuna )	{ prefKey = PREF_FILTER_KIZUNA; }

		PlayerPrefs.SetString( prefKey, str );
	}
	
	/// <summary>カードフィルター設定を呼び出す</summary>
	List<int> LoadFilterList( PrefType prefType )
	{
		List<int> idxList = new List<int>();
		
		string prefKey = PREF_FILTER;
		if( prefType == PrefType.Normal )		{ prefKey = PREF_FILTER; }
		else if( prefType == PrefType.Kizuna )	{ prefKey = PREF_FILTER_KIZUNA; }
		
		if (PlayerPrefs.HasKey( prefKey ))
		{
			string str = PlayerPrefs.GetString(prefKey);
			if( !string.IsNullOrEmpty(str) )
			{
				string[] filters = str.Split( new char[] {','} );
				if( filters != null && filters.Length > 0 )
				{
					int filterValue = 0;
					// Starts at index 1 to skip the empty piece before the leading comma, so
					// ",3,5" loads back as [3, 5]. A piece that fails to parse is added as 0.
					for( int ii=1; ii < filters.Length; ++ii  )
					{
						int.TryParse( filters[ii], out filterValue );
						idxList.Add(filterValue);
					}
				}
			}
		}
		return idxList;
	}
}
