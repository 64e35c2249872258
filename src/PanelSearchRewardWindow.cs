/*
 * Shows a scrollable reward window. InitWindow fills a UITable with one item for each explorer
 * reward or, in friend mode, up to two friend-reward items taken from the help data, then calls
 * BringIn to play the tween forward. OK, triggered by the Android back key, either dismisses the
 * window or calls the callback. Dismiss plays the tween in reverse. TweenEnd clears the tween flag
 * and, after a reverse play, destroys or hides the window depending on the flag Dismiss set.
 * _decided and _isPlayingTween block repeated or mid-tween input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelSearchRewardWindow : MonoBehaviour
{	
	public UITweener _tweener;
	public GameObject _panelWindow;
	public Transform _transBase;
	public Transform _transTxtBase;
	public UIDraggablePanel _scrollPanel;
	public Transform[] _nullBtnPos;
	public Transform _btnRoot;
	public UIButton _button;
	public UILabel _btnLabel;
	public UILabel _stageTitle;
	public UITable _tableRoot;
	public Collider _touchBlock;
	
	private UIPanel _panelScrollText;
	
	public enum WindowType
	{
		Normal,		// 発見したもの報酬獲得ができる
		Friend,		// 報酬獲得ができないモード
		Max,
	}
	public enum SelectType
	{
		OK,
		Cancel,
		Close,
		Max,
	};	
	private List<SearchRewardListItem> _itemList = new List<SearchRewardListItem>();
	private List<SearchRewardFriendItem> _friendList = new List<SearchRewardFriendItem>();
	private bool _disableAnotherFriend;
	private Action<SelectType> _callback;
    private bool _decided;					// 決定したか
    private bool _destroyOnDismiss;         // ディスミスしたらオブジェクト削除するか
	private bool _isPlayingTween;			// TweenAnimation中フラグ
	private bool _isShowingFirstDesc;		// 初回説明用
	
	private readonly float _txtBaseSizeL = 405;
	private readonly float _txtBaseSizeS = 260;
	
	private readonly Color _btnColorRed = new Color(207.0f/ 255.0f, 8.0f / 255.0f, 55.0f / 255.0f);	
	private readonly Color _btnColorGreen =  new Color(143.0f / 255.0f, 1, 62.0f / 255.0f);
	
	private readonly Color _txtColorRed = new Color(30.0f/ 255.0f, 0, 0);	
	private readonly Color _txtColorGreen =  new Color(16.0f / 255.0f, 50.0f /255.0f, 74.0f /255.0f);
	
	void Awake()
	{
		_panelScrollText = _scrollPanel.cachedGameObject.GetComponent<UIPanel>();
		_panelWindow.SetActive(false);
		_scrollPanel.cachedGameObject.SetActive(false);
		_touchBlock.enabled = false;
		_decided = false;
        _destroyOnDismiss = true;
		_isPlayingTween = false;
		_isShowingFirstDesc = false;
	}
	
	void Update()
	{
		// Androidの戻るボタンが押された
        if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
        {
			bool back = false;

            // The back key is accepted only while the window is visible, no choice has been made
            // yet, no tween is running and the first-time description is not showing.
            if ((gameObject.activeSelf && _panelWindow.activeSelf && !back) && !_decided && !_isPlayingTween && !_isShowingFirstDesc)
            {
                OK();
            }
        }
	}	
	public void InitWindow(WindowType type, Action<SelectType> callback)
	{        
		_panelWindow.SetActive(true);
		_scrollPanel.cachedGameObject.SetActive(true);
		_touchBlock.enabled = true;
		_callback = callback;
		
		GameObject work = null;
		SearchRewardListItem item = null;
		SearchRewardFriendItem itemFr = null;
		
		if(type == WindowType.Normal)
		{
			// explorer_reward is read here without a null check, so Normal mode expects it to be
			// set.
			for (int i = 0; i < DataManager.search.explorer_reward.Length; ++i)
			{
				work = NGUITools.AddChild(_tableRoot.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchRewardListItem") as GameObject);
				// Each name uses 3 minus the reward color; for example, color 1 gives
				// "SearchRewardList_2".
				work.name = "SearchRewardList_"+ (3-DataManager.search.explorer_reward[i].color);
				
				item = work.GetComponent<SearchRewardListItem>();
				item.Initialize(this.gameObject, DataManager.search.explorer_reward[i]);			
				_itemList.Add(item);
			}
		}
		else
		{
			if(DataManager.search._helpData != null
				&& DataManager.search._helpData.helper_item != null
				&& DataManager.search._helpData.helper_item.val > 0)
			{
			
				work = NGUITools.AddChild(_tableRoot.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchRewardFriendItem") as GameObject);
				work.name = "SearchFriendRewardList";
				
				itemFr = work.GetComponent<SearchRewardFriendItem>();
				// The last argument picks the entry: 0 for the helper item and 1 for the helpee
				// item, and each is added only when its value is above zero.
				itemFr.Initialize(this.gameObject, DataManager.search._helpData, 0);			
				_friendList.Add(itemFr);
			}
			
			if(DataManager.search._helpData != null
				&& DataManager.search._helpData.helpee_item != null
				&& DataManager.search._helpData.helpee_item.val > 0)
			{
			
				work = NGUITools.AddChild(_tableRoot.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchRewardFriendItem") as GameObject);
				work.name = "SearchFriendRewardList";
				
				itemFr = work.GetComponent<SearchRewardFriendItem>();
				itemFr.Initialize(this.gameObject, DataManager.search._helpData, 1);			
				_friendList.Add(itemFr);
			}
			
			// 消さないと、前回の情報が残って・・
			DataManager.search._helpData = null;
				
		}

		// Reposition runs after all the items are added so that the table lays them out together.
		_tableRoot.Reposition();
		
		// 結果はタッチをしたら消すのでFalseを入れる
		_destroyOnDismiss = false;
		_isPlayingTween = false;
		_isShowingFirstDesc = false;

		BringIn();
	}
	
	/// <summary>
	/// Window登場処理
	/// </summary>
	public void BringIn()
	{
		_panelWindow.SetActive(true);
		_scrollPanel.cachedGameObject.SetActive(true);
		_touchBlock.enabled = true;
		
		// _isPlayingTween stays true until TweenEnd, which blocks the back key during the entry
		// tween.
		_tweener.Play(true);
		_isPlayingTween = true;

		_decided = false;
	}

	
	/// <summary>
	/// Window退場処理
	/// </summary>
	/// <param name="destroy">破棄するかどうか</param>
	public void Dismiss(bool destroy)
	{
		_tweener.Play(false);
		_isPlayingTween = true;
		// The destroy flag is stored now and used only when the reverse tween ends.
		_destroyOnDismiss = destroy;
	}
	
	
	/// <summary>
	/// 破棄
	/// </summary>
	public void DestroyWindow()
	{		
		gameObject.SetActive(false);
		_callback = null;
		NGUITools.Destroy(gameObject);
	}
    
    ///<summary>　　　　　　　　
    /// 他のボタンも押せるようにさせる
    ///</summary>　　　　　　　　
	public void EnableButtons()
	{
		_button.isEnabled = true;
        _decided = false;
	}

	void SetButtons()
	{
		// Sets the base's Y scale to 580; X and Z keep their values.
		float h = 580;
		
		Vector3 s = _transBase.localScale;
		s.y = h;
		_transBase.localScale = s;
		
		_decided = false;
	}

    private void OK()
    {
		// The SE plays before the _decided check, so it sounds even on a repeated call.
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
        if (_decided) return;
        _decided = true;
        // With no callback the window tweens out and destroys itself; with a callback, the owner
        // handles the OK choice.
        if( _callback == null)
	        Dismiss(true);
		else
		{
			SelectType selectType = SelectType.OK;
			_callback(selectType);
		}
    }

	private void TweenEnd()
	{		
		_isPlayingTween = false;
		// After the forward (entry) tween, only the flag is cleared; the reverse path either
		// destroys the window or hides it and disables the touch block.
		if(_tweener.direction == AnimationOrTween.Direction.Forward)
		{
		}
		else if(_destroyOnDismiss)
		{		
			DestroyWindow();
		}
		else
		{
			_panelWindow.SetActive(false);
			_scrollPanel.cachedGameObject.SetActive(false);
			_touchBlock.enabled = false;
		}
	}
}
