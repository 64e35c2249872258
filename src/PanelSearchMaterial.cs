/*
 * Drives the material search screen: a list of three search slots, an area picker, a detail panel,
 * and the flow that claims search results. A slot tap opens the area picker, and picking an area
 * plays the list and balloon tweens in reverse. When those finish, the list items are destroyed
 * and the detail panel is built. Going back rebuilds the list, then plays the tweens forward,
 * which replays the cut-in and re-enables the buttons. Claiming a result sends a server request,
 * then shows the result panel, one or more reward windows, and a fade back to the search home.
 * Requests to the parent screen go through SendMessage on _parent, so Initialize must run before
 * any handler uses it.
 */
using System;
using UnityEngine;

public class PanelSearchMaterial : MonoBehaviour
{
	public GameObject _nullWindow;

	public UIGrid _gridList;

	public TweenPosition _tween;

	public GameObject _clippingPanel;

	public GameObject _areaInfo;

	public UIButton _buttonMap;

	public UIButton _buttonBack;

	public UIButton _buttonMapCardList;

	public UIButton _buttonBackCardList;

	public Animation _pilicaAnim;

	public TweenScale _baloon;

	public GameObject _eventIcon;

	private PanelSelectSearchArea _searchAreaSelect;

	private PanelSearchDetail _searchDetail;

	private GameObject _nullCommonDialog;

	private PanelCommonDialog _commonDialog;

	/// <summary>
	/// One entry per slot, in the order they were created in Initialize, which need not match slot
	/// order. Static initializers run before any instance is made, so _ListNum is already 3 here
	/// even though it is declared below.
	/// </summary>
	private SearchListItem[] _searchList = new SearchListItem[PanelSearchMaterial._ListNum];

	private static readonly int _ListNum = 3;

	private int _curListIdx;

	/// <summary>
	/// -1 means no area has been chosen yet. updateAreaIcon sets it, and createDetailWindow reads
	/// it to pick the area the detail panel opens on.
	/// </summary>
	private int _curAreaID = -1;

	private CardResourceManager _resource;

	private GameObject _nullResult;

	private GameObject _nullResultWindow;

	private PanelSearchResult _searchResult;

	private PanelSearchRewardWindow _searchResultWindow;

	/// <summary>
	/// Set when the cut-in starts. Update clears it once the start clip has stopped, and plays the
	/// balloon forward at that point.
	/// </summary>
	private bool _pilicaAnimIn;

	private bool _pilicaAnimOut;

	/// <summary>
	/// Set by the two back paths so that FinishTweenBaloon re-enables the slot buttons only after a
	/// return trip, and not on the first showing.
	/// </summary>
	private bool _isBackAnimation;

	/// <summary>
	/// Static, so it is shared by every instance. When set, a successful claim also tweens the list
	/// out, and a full present box triggers the confirmation first.
	/// </summary>
	public static bool _isTapListResult;

	private GameObject _parent;

	private void Start()
	{
		// Stays disabled until FinishTweenBaloon sees the balloon finish forward, so the map
		// cannot be opened mid-animation.
		this._buttonMap.isEnabled = false;
		this._curListIdx = 0;
		this._buttonBack.cachedGameObject.SetActive(false);
	}

	private void Update()
	{
		// The Android back key is handled only when nothing blocks input and no loading transition
		// is running. With neither sub-panel open it goes to the map, and with only the area
		// picker open it closes the picker. While the detail panel exists it does nothing.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
		{
			if (this._searchDetail == null && this._searchAreaSelect == null)
			{
				this.OnClickMap();
			}
			else if (this._searchDetail == null && this._searchAreaSelect != null)
			{
				this._searchAreaSelect.OnTapClose();
			}
		}
		// Each existing slot item is updated once per frame; null entries are skipped.
		for (int i = 0; i < this._searchList.Length; i++)
		{
			if (this._searchList[i] != null)
			{
				this._searchList[i].UpdateList();
			}
		}
		// Waits until the start clip has stopped playing before opening the balloon, so the two do
		// not overlap.
		if (this._pilicaAnimIn && !this._pilicaAnim.IsPlaying("Search_CutIn_01_Start"))
		{
			this._baloon.Play(true);
			this._pilicaAnimIn = false;
		}
		// Set in FinishTweenList when the list tweens in reverse. The balloon is closed on the
		// next frame.
		if (this._pilicaAnimOut)
		{
			this._baloon.Play(false);
			this._pilicaAnimOut = false;
		}
	}

	public void Initialize(GameObject parent)
	{
		this.Initialize(parent, null);
	}

	public void Initialize(GameObject parent, CardResourceManager resource)
	{
		this._parent = parent;
		this._resource = resource;
		// With no explorer data, all three slots are built empty. The index is appended to the
		// object name and parsed back from after the last underscore, so for i = 2 the name ends
		// "_2" and listIdx becomes 3.
		if (DataManager.search.explorer_list == null)
		{
			for (int i = 0; i < PanelSearchMaterial._ListNum; i++)
			{
				GameObject itemObject = NGUITools.AddChild(this._gridList.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchListItem") as GameObject);
				itemObject.name = itemObject.name + "_" + i;
				string text = itemObject.name;
				text = text.Substring(text.LastIndexOf('_') + 1);
				int listIdx = 0;
				listIdx = int.Parse(text) + 1;
				this._searchList[i] = itemObject.GetComponent<SearchListItem>();
				this._searchList[i].InitSearchListItem(base.gameObject, listIdx, false);
			}
		}
		else if (DataManager.search.explorer_list != null && DataManager.search.explorer_list.Length > 0)
		{
			// Records which slot each row uses, with -1 meaning not yet assigned. It is sized to
			// _ListNum.
			int[] rowSlots = new int[]
			{
				-1,
				-1,
				-1
			};
			for (int j = 0; j < DataManager.search.explorer_list.Length; j++)
			{
				GameObject itemObject = NGUITools.AddChild(this._gridList.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchListItem") as GameObject);
				int slot = 0;
				if (DataManager.search.explorer_list[j] != null)
				{
					// An occupied row takes its slot from explorer_id, which starts at 1, so
					// explorer_id 2 gives slot 1.
					slot = DataManager.search.explorer_list[j].explorer_id - 1;
					rowSlots[j] = slot;
				}
				else
				{
					// An empty row takes the lowest slot number not already recorded. For
					// explorer_list = [id 2, null, null]: row 0 gives rowSlots [1,-1,-1]. For row
					// 1, k=0 meets 1 and then -1, so it takes slot 0. For row 2, k=0 hits an
					// existing 0, k=1 hits an existing 1, and k=2 reaches the free third entry, so
					// it takes slot 2.
					bool found = false;
					for (int k = 0; k < PanelSearchMaterial._ListNum; k++)
					{
						for (int l = 0; l < rowSlots.Length; l++)
						{
							int rowSlot = rowSlots[l];
							// Finding k already in use stops the scan for this k, and the search
							// moves on to the next slot number.
							if (rowSlot == k)
							{
								break;
							}
							if (rowSlot != k && rowSlot < 0)
							{
								rowSlots[l] = k;
								slot = k;
								found = true;
								break;
							}
						}
						if (found)
						{
							break;
						}
					}
				}
				// The suffix is the zero-based slot, while listIdx passed on is one-based.
				itemObject.name = itemObject.name + "_" + slot;
				this._searchList[j] = itemObject.GetComponent<SearchListItem>();
				bool hasExplorer = DataManager.search.explorer_list[j] != null;
				if (hasExplorer)
				{
					int listIdx = slot + 1;
					int location = DataManager.search.explorer_list[j].location;
					// card_idx is a position in the player's card list, which is turned into a
					// card ID here.
					int cardID = DataManager.user.player.GetCardIDByIndex(DataManager.search.explorer_list[j].card_idx);
					this._searchList[j].InitSearchListItem(null, base.gameObject, listIdx, hasExplorer, cardID, location);
				}
				else
				{
					int listIdx = slot + 1;
					this._searchList[j].InitSearchListItem(base.gameObject, listIdx, false);
				}
			}
		}
		// All slot buttons start disabled; FinishTweenBaloon turns them on after the back
		// animation.
		for (int m = 0; m < this._searchList.Length; m++)
		{
			this._searchList[m].setButtonEnable(false);
		}
		if (DataManager.search.isEventOpen())
		{
			this._eventIcon.SetActive(true);
		}
		else
		{
			this._eventIcon.SetActive(false);
		}
		this._buttonMapCardList.cachedGameObject.SetActive(false);
		this._buttonBackCardList.cachedGameObject.SetActive(false);
		// Asks the grid to lay out the newly added children.
		this._gridList.repositionNow = true;
	}

	public void SetListButtonEnable(bool flag)
	{
		for (int i = 0; i < this._searchList.Length; i++)
		{
			if (this._searchList[i] != null)
			{
				this._searchList[i].setButtonEnable(flag);
			}
		}
	}

	public void BackCardList()
	{
		this.OnClickBackCardList();
	}

	/// <summary>
	/// Remembers which slot was tapped and hides every list item while the area picker is shown.
	/// The choice then comes back through updateAreaIcon or closeSelectArea.
	/// </summary>
	private void OnClickPanel(int listIdx)
	{
		this._curListIdx = listIdx;
		this.createAreaSelectWindow();
		for (int i = 0; i < this._searchList.Length; i++)
		{
			this._searchList[i].hideItem(true);
		}
	}

	/// <summary>
	/// Disables the slots and plays both tweens in reverse. Their completion handlers lead to
	/// NextScene, which opens the detail panel for listIdx.
	/// </summary>
	private void OnClickDetail(int listIdx)
	{
		for (int i = 0; i < this._searchList.Length; i++)
		{
			this._searchList[i].setButtonEnable(false);
		}
		this._curListIdx = listIdx;
		this._tween.Play(false);
		this._baloon.Play(false);
	}

	private void OnClickMap()
	{
		this._parent.SendMessage("OnClickMap");
	}

	private void OnClickBack()
	{
		// Ignored unless the back button is both enabled and shown, which only happens after
		// createDetailWindow has shown it and FinishTweenDetail or FinishTweenBaloon has enabled
		// it.
		if (this._buttonBack.isEnabled && this._buttonBack.cachedGameObject.activeSelf)
		{
			this._isBackAnimation = true;
			// Rebuilds the slot items, since the earlier ones were destroyed when the list tweened
			// out. FinishTweenDetail then reactivates these new ones.
			this.Initialize(this._parent, this._resource);
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			this.setWindowActive(true);
			if (this._searchDetail != null)
			{
				// Tweening the detail out leads to FinishTweenDetail's reverse branch, which
				// destroys it and tweens the list back in.
				this._searchDetail.startTweenAnimation(false);
			}
			this._buttonBack.isEnabled = false;
			this._buttonBack.cachedGameObject.SetActive(false);
			this._curAreaID = -1;
			this._parent.SendMessage("resetData");
			if (DataManager.search.isEventOpen())
			{
				this._eventIcon.SetActive(true);
			}
			else
			{
				this._eventIcon.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same return path as OnClickBack, but without rebuilding the list or playing a sound, and it
	/// sends a different message to the parent. Used after a result window closes.
	/// </summary>
	public void ToSearchHome()
	{
		this._isBackAnimation = true;
		this.setWindowActive(true);
		if (this._searchDetail != null)
		{
			this._searchDetail.startTweenAnimation(false);
		}
		this._buttonBack.isEnabled = false;
		this._buttonBack.cachedGameObject.SetActive(false);
		this._curAreaID = -1;
		this._parent.SendMessage("SearchMaterialListReset");
		if (DataManager.search.isEventOpen())
		{
			this._eventIcon.SetActive(true);
		}
		else
		{
			this._eventIcon.SetActive(false);
		}
	}

	public void ResetSearchList()
	{
		// Starts a fade-wait transition with an empty callback. CreateResultGetEffect checks
		// IsFinishTransition for this transition type.
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
		});
		bool flag = this._searchDetail != null;
		if (flag)
		{
			this._searchDetail.startTweenAnimation(false);
		}
		this._buttonBack.cachedGameObject.SetActive(false);
		this._curAreaID = -1;
		this._parent.SendMessage("SearchMaterialListReset");
	}

	/// <summary>
	/// Shows a confirmation dialog, and on its button goes through OnClickBack. The dialog
	/// reference is cleared so that CreateCommonDialog can open another one later.
	/// </summary>
	private void BackToSearchTop()
	{
		this.CreateCommonDialog();
		this._commonDialog.SetCommonDialog(delegate(bool res)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			bool flag = this._commonDialog != null;
			if (flag)
			{
				this._commonDialog.Dismiss(true);
				this._commonDialog = null;
			}
			this.OnClickBack();
		}, PanelCommonDialog.TitleType.None, string.Empty, "探索画面へ戻ります", true, false);
		this._commonDialog.SetOKButtonTxt("はい");
	}

	private void OnClickMapCardList()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._parent.SendMessage("OnClickMap");
	}

	private void OnClickBackCardList()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		this._parent.SendMessage("DismissCardList");
	}

	/// <summary>
	/// Called with the list tween's final direction. Forward means the list is back on screen, so
	/// the cut-in starts. Reverse means it has left, so its items are destroyed and the balloon
	/// close is queued for Update.
	/// </summary>
	private void FinishTweenList()
	{
		if (this._tween.direction == AnimationOrTween.Direction.Forward)
		{
			this._curListIdx = 0;
			this._pilicaAnim.Play("Search_CutIn_01_Start");
			this._pilicaAnimIn = true;
		}
		else
		{
			for (int i = 0; i < this._searchList.Length; i++)
			{
				// The null check on the array itself is redundant with the loop bound, but
				// harmless; each item is checked before it is destroyed.
				if (this._searchList != null && this._searchList[i] != null && this._searchList[i].cachedGameObject != null)
				{
					UnityEngine.Object.DestroyObject(this._searchList[i].cachedGameObject);
				}
			}
			this._pilicaAnimOut = true;
		}
	}

	private void FinishTweenBaloon()
	{
		// Forward enables the map and back buttons. Reverse means both tweens have gone out, so
		// the detail scene is built.
		if (this._baloon.direction == AnimationOrTween.Direction.Forward)
		{
			this._buttonMap.isEnabled = true;
			this._buttonBack.isEnabled = true;
			if (this._isBackAnimation)
			{
				for (int i = 0; i < this._searchList.Length; i++)
				{
					if (this._searchList[i] != null)
					{
						this._searchList[i].setButtonEnable(true);
					}
				}
				this._isBackAnimation = false;
			}
		}
		else
		{
			this.NextScene();
		}
	}

	/// <summary>
	/// An area was picked in the picker. It is recorded, the picker is destroyed, and the tweens go
	/// out, leading to NextScene, which opens the detail panel on this area.
	/// </summary>
	private void updateAreaIcon(int area)
	{
		this._curAreaID = area;
		this._searchAreaSelect.Close();
		UnityEngine.Object.DestroyObject(this._searchAreaSelect.gameObject);
		this._searchAreaSelect = null;
		this._tween.Play(false);
		this._baloon.Play(false);
	}

	/// <summary>
	/// The picker was dismissed without a choice, so the hidden slot items are shown again.
	/// </summary>
	private void closeSelectArea()
	{
		this._searchAreaSelect.Close();
		UnityEngine.Object.DestroyObject(this._searchAreaSelect.gameObject);
		this._searchAreaSelect = null;
		for (int i = 0; i < this._searchList.Length; i++)
		{
			this._searchList[i].hideItem(false);
		}
	}

	/// <summary>
	/// Buttons stay disabled until FinishTweenDetail sees the detail finish forward.
	/// </summary>
	private void NextScene()
	{
		this._buttonMap.isEnabled = false;
		this._buttonBack.isEnabled = false;
		this._tween.cachedGameObject.SetActive(false);
		this.createDetailWindow(this._curListIdx, this._curAreaID);
		this._pilicaAnim.Play("Search_CutIn_01_End");
	}

	public void setCardListButton(bool active)
	{
		this._buttonMapCardList.cachedGameObject.SetActive(active);
		this._buttonBackCardList.cachedGameObject.SetActive(active);
	}

	/// <summary>
	/// Reverse means the detail panel has left. It is destroyed, the slot items are reactivated
	/// with their buttons off, and the list tweens back in, which continues through FinishTweenList
	/// and FinishTweenBaloon.
	/// </summary>
	private void FinishTweenDetail(AnimationOrTween.Direction direction)
	{
		if (direction == AnimationOrTween.Direction.Forward)
		{
			this._buttonMap.isEnabled = true;
			this._buttonBack.isEnabled = true;
		}
		else
		{
			this._buttonMap.isEnabled = false;
			this._buttonBack.isEnabled = false;
			UnityEngine.Object.DestroyObject(this._searchDetail.gameObject);
			this._searchDetail = null;
			for (int i = 0; i < this._searchList.Length; i++)
			{
				if (this._searchList[i] != null)
				{
					this._searchList[i].cachedGameObject.SetActive(true);
					this._searchList[i].setButtonEnable(false);
				}
			}
			this._tween.cachedGameObject.SetActive(true);
			this._tween.Play(true);
		}
	}

	private void createAreaSelectWindow()
	{
		// The picker is built fresh only when no detail panel exists. Otherwise the existing
		// picker is reinitialised and shown again.
		bool flag = this._searchDetail == null;
		if (flag)
		{
			GameObject gameObject = NGUITools.AddChild(this._areaInfo, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchAreaSelect") as GameObject);
			this._searchAreaSelect = gameObject.GetComponent<PanelSelectSearchArea>();
			this._searchAreaSelect.Init(base.gameObject, 1, this._curAreaID);
		}
		else
		{
			this._searchAreaSelect.Init(base.gameObject, 1, this._curAreaID);
			this._searchAreaSelect.gameObject.SetActive(true);
		}
	}

	private void createDetailWindow(int listIdx, int curAreaID = -1)
	{
		// When building a new panel, an explicit area of 0 or more wins. Otherwise the slot's
		// stored location is used, and negatives become 0. For example, curAreaID -1 with a
		// location of 4 gives area 4.
		if (this._searchDetail == null)
		{
			this._searchDetail = NGUITools.AddChild(this._clippingPanel, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchDetail") as GameObject).GetComponent<PanelSearchDetail>();
			int area = -1;
			if (curAreaID >= 0)
			{
				area = curAreaID;
			}
			else
			{
				if (DataManager.search.getSearchList(listIdx) != null)
				{
					area = DataManager.search.getSearchList(listIdx).location;
				}
			}
			if (area < 0)
			{
				area = 0;
			}
			this._searchDetail.Initialize(base.gameObject, listIdx, this._resource, area);
		}
		else
		{
			// When reusing a panel, only a curAreaID above 0 is taken as given, so 0 falls back to
			// the slot's location. For example, curAreaID 0 with a location of 2 gives area 2. The
			// panel is then shown and tweened in.
			int area = 0;
			if (curAreaID > 0)
			{
				area = curAreaID;
			}
			else
			{
				if (DataManager.search.getSearchList(listIdx) != null)
				{
					area = DataManager.search.getSearchList(listIdx).location;
				}
			}
			if (area < 0)
			{
				area = 0;
			}
			this._searchDetail.Initialize(base.gameObject, listIdx, this._resource, area);
			this._searchDetail.gameObject.SetActive(true);
			this._searchDetail.startTweenAnimation(true);
		}
		this._buttonBack.cachedGameObject.SetActive(true);
	}

	private void CreateCommonDialog()
	{
		// Only one dialog may be open at a time. Each dialog callback must dismiss it and set
		// _commonDialog to null before this is called again.
		DebugUtils.Assert(this._commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
		if (this._nullCommonDialog == null)
		{
			// The anchor object is looked up by name once and then cached.
			this._nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if (this._commonDialog == null)
		{
			this._commonDialog = NGUITools.AddChild(this._nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
		}
	}

	private void BringInCardList()
	{
		this._parent.SendMessage("BringCardListIn");
	}

	public void setCardItem(PartyManager.MemberData data, CardResourceManager resource)
	{
		bool flag = this._searchDetail != null;
		if (flag)
		{
			this._searchDetail.setCardItem(data, resource, true);
		}
	}

	public void resetCardItem()
	{
		bool flag = this._searchDetail != null;
		if (flag)
		{
			this._searchDetail.resetCardItem();
		}
	}

	public void setEventEffect(bool flag)
	{
		if (this._searchDetail != null)
		{
			this._searchDetail.setEventEffect(flag);
		}
	}

	/// <summary>
	/// SetActive is called only when the state changes. The event icon shows only while the window
	/// is active and an event is open.
	/// </summary>
	public void setWindowActive(bool flag)
	{
		if (this._nullWindow.activeSelf != flag)
		{
			this._nullWindow.SetActive(flag);
		}
		if (flag)
		{
			if (DataManager.search.isEventOpen())
			{
				this._eventIcon.SetActive(true);
			}
			else
			{
				this._eventIcon.SetActive(false);
			}
		}
		else
		{
			this._eventIcon.SetActive(false);
		}
	}

	public void SetButtonEnabled(bool set)
	{
		this._buttonBack.isEnabled = set;
		this._buttonMap.isEnabled = set;
	}

	private void OnClickResult(int idx)
	{
		this._curListIdx = idx;
		// A present box at or above the recommended count asks for confirmation first, but only
		// when the claim came from the list.
		bool flag = DataManager.user.player.presentCnt >= SeqSearchMaterial._PresentBoxRecommendNum && PanelSearchMaterial._isTapListResult;
		if (flag)
		{
			this.checkPresentBoxRecommend();
		}
		else
		{
			this.GetResultData();
		}
	}

	private void GetResultData()
	{
		// The card is read before the request so the result effect can show it once the response
		// arrives.
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(DataManager.search.getSearchList(this._curListIdx).card_idx);
		DataManager.accessor.searchResult(delegate(DP_RESULT result)
		{
			// The progress icon is turned on after the request is issued and turned off first
			// thing in the callback.
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			if (this._searchDetail != null)
			{
				this._searchDetail.ResetDecide();
			}
			if (result == DP_RESULT.OK)
			{
				this.setEventEffect(false);
				this.CreateResultGetEffect(card);
				if (PanelSearchMaterial._isTapListResult)
				{
					this._tween.Play(false);
					this._baloon.Play(false);
				}
			}
			else
			{
				// During the tutorial any failure throws, which ends this flow.
				if (SequenceManager.IsTutorial())
				{
					throw new Exception("ReturnToTitle");
				}
				this._curListIdx = 0;
				string message = string.Empty;
				// Only two error codes get a message; every other code shows the error window with
				// an empty message.
				if (result != DP_RESULT.ERR_SEARCH_INVALID_SETTING)
				{
					if (result == DP_RESULT.ERR_SHORT_EXPLORER_TIME)
					{
						message = "探索が終了していません。\nもう一度選びなおしてください。";
					}
				}
				else
				{
					message = "報酬を受け取ることができませんでした。\nもう一度選びなおしてください。";
				}
				SequenceManager.SetErrorWindow(delegate(bool callback)
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					// ERR_DIFFERENT_PICKUP_STATE also resets the list after the error window is
					// closed.
					if (result == DP_RESULT.ERR_DIFFERENT_PICKUP_STATE)
					{
						this.ResetSearchList();
					}
				}, message, "OK", null);
			}
		}, this._curListIdx);
		SequenceManager.ShowProgressIcon(true);
	}

	private void CreateResultWindow(PanelSearchRewardWindow.WindowType type)
	{
		if (this._nullResultWindow == null)
		{
			this._nullResultWindow = GameObject.Find("Null_ResultWindow");
		}
		this._searchResultWindow = NGUITools.AddChild(this._nullResultWindow, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchReward") as GameObject).GetComponent<PanelSearchRewardWindow>();
		// Closing a reward window destroys it. When the help data is valid, a Friend window is
		// opened next. Otherwise the result panel is torn down and a fade returns to the search
		// home.
		this._searchResultWindow.InitWindow(type, delegate(PanelSearchRewardWindow.SelectType sel)
		{
			this._searchResultWindow.Dismiss(true);
			UnityEngine.Object.DestroyObject(this._searchResultWindow.gameObject);
			this._searchResultWindow = null;
			if (DataManager.search._helpData != null)
			{
				if (DataManager.search._helpData.isValid())
				{
					this.CreateResultWindow(PanelSearchRewardWindow.WindowType.Friend);
				}
				else
				{
					if (this._searchResult != null)
					{
						this._searchResult.Dismiss(true);
						this._searchResult.DestroyWindow();
						this._searchResult = null;
					}
					SequenceManager.StartTransition(TransitionType.FadeWait, delegate
					{
						this.ToSearchHome();
					});
				}
			}
			else
			{
				if (this._searchResult != null)
				{
					this._searchResult.Dismiss(true);
					this._searchResult.DestroyWindow();
					this._searchResult = null;
				}
				SequenceManager.StartTransition(TransitionType.FadeWait, delegate
				{
					this.ToSearchHome();
				});
			}
		});
	}

	private void CreateResultGetEffect(CardInfo card)
	{
		// Does nothing while a reward window is still open.
		if (this._searchResultWindow == null)
		{
			// With no rewards, ResultSceneFinish is called and the result panel is not built.
			if (DataManager.search.explorer_reward == null || DataManager.search.explorer_reward.Length <= 0)
			{
				this.ResultSceneFinish();
				return;
			}
			if (this._nullResult == null)
			{
				this._nullResult = GameObject.Find("Null_SearchResult");
			}
			// Builds the result panel at once unless the fade-wait transition has finished. In
			// that case it starts a new fade and builds the panel inside its callback.
			if (!SequenceManager.IsFinishTransition(TransitionType.FadeWait))
			{
				this.setWindowActive(false);
				this._searchResult = NGUITools.AddChild(this._nullResult, Resources.Load("2D/Prefab/MaterialSearch/Search_Result") as GameObject).GetComponent<PanelSearchResult>();
				// The panel is given this object and the name "ResultSceneFinish" as the method to
				// call back.
				this._searchResult.Initialize(base.gameObject, "ResultSceneFinish", card, DataManager.search.getResultType());
			}
			else
			{
				SequenceManager.StartTransition(TransitionType.FadeWait, delegate
				{
					this.setWindowActive(false);
					this._searchResult = NGUITools.AddChild(this._nullResult, Resources.Load("2D/Prefab/MaterialSearch/Search_Result") as GameObject).GetComponent<PanelSearchResult>();
					this._searchResult.Initialize(base.gameObject, "ResultSceneFinish", card, DataManager.search.getResultType());
				});
			}
		}
	}

	public void ResultSceneFinish()
	{
		string text = "アイテムを入手しました";
		string rewardText = string.Empty;
		// Each reward becomes a line of its item name, "×" and the amount, for example two rewards
		// give "A×3\nB×1" with no trailing newline.
		if (DataManager.search.explorer_reward != null && DataManager.search.explorer_reward.Length > 0)
		{
			rewardText = string.Empty;
			for (int i = 0; i < DataManager.search.explorer_reward.Length; i++)
			{
				string itemName = string.Empty;
				string iconName = string.Empty;
				ItemTreasureBox.GetIconName(DataManager.search.explorer_reward[i].item_type, DataManager.search.explorer_reward[i].item_id, DataManager.search.explorer_reward[i].item_val, out iconName, out itemName);
				rewardText = string.Concat(new object[]
				{
					rewardText,
					itemName,
					"×",
					DataManager.search.explorer_reward[i].item_val
				});
				if (i < DataManager.search.explorer_reward.Length - 1)
				{
					rewardText += "\n";
				}
			}
			// With rewards, the Normal reward window starts the chain handled in
			// CreateResultWindow.
			this.CreateResultWindow(PanelSearchRewardWindow.WindowType.Normal);
		}
		else
		{
			// With no rewards, a dialog is shown instead, and closing it fades the parent back to
			// the search list.
			this.CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				if (this._commonDialog != null)
				{
					this._commonDialog.Dismiss(true);
					this._commonDialog = null;
				}
				SequenceManager.StartTransition(TransitionType.Fade, delegate
				{
					this._parent.SendMessage("SearchMaterialListReset");
				});
			}, PanelCommonDialog.TitleType.None, string.Empty, "何も発見することができませんでした。", true, false);
			this._commonDialog.SetOKButtonTxt("OK");
		}
	}

	private void checkPresentBoxRecommend()
	{
		this.CreateCommonDialog();
		// The first line is wrapped in an NGUI red colour tag, which "[-]" closes.
		string text = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
		text += "\n";
		text += "探索の報酬を受け取ると\n";
		text += "古いアイテムが失われる可能性があります。\n";
		text += "\n";
		text += "プレゼントボックスを整理せずに\n";
		text += "探索の報酬を受け取りますか？";
		this._commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			// The dialog is cleared before branching. Confirming claims the result; cancelling
			// re-enables the slot buttons.
			this._commonDialog.Dismiss(true);
			this._commonDialog = null;
			bool flag = sel;
			if (flag)
			{
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				this.GetResultData();
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				for (int i = 0; i < this._searchList.Length; i++)
				{
					this._searchList[i].setButtonEnable(true);
				}
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, text, true, true);
		this._commonDialog.SetOKButtonTxt("はい");
		this._commonDialog.SetCancelButtonTxt("いいえ");
	}
}
