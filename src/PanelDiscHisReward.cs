/*
 * Announces a rank-up reward. Initialize fills the item icon, the item name, the comment and a
 * title built from the rank reached. BringIn shows the panel and stores a bool callback. OK, or
 * the Android back key while the panel is shown, reports true once; Dismiss then hides the panel
 * and can destroy it.
 */
using UnityEngine;

public class PanelDiscHisReward : MonoBehaviour
{
	public UITweener _tweener;

	public GameObject _touchBlock;
	
	private System.Action<bool> _callback;

	private bool _destroy = false;

	private bool _selected = false;

	public CommonItemIcon	 _commonItemIcon;
	public UILabel		 _labelItem;
	public UILabel		 _labelComment;
	public UILabel		 _labelTitle;

	private CardResourceManager _texManager = null;
	private Texture2D _dummyIcon = null;
	
	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}

	void Update()
	{
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (_callback != null)
			{
				if(_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					OnTapOK();					
				}
			}
		}
	}

	public void Initialize(RankupReward rewardData)
	{
		// A null reward or a null item returns before any label is set, so the panel keeps its
		// previous contents.
		if(rewardData == null){
			return;
		}

		if(rewardData.item == null){
			return;
		}

		ItemDetail item = rewardData.item;

		// カードリソースマネージャの取得
		_texManager = gameObject.GetComponent<CardResourceManager>(); 
		_dummyIcon = Resources.Load ("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		_commonItemIcon.Initialize(item.type, item.id, _texManager, _dummyIcon);
		
		_labelItem.text = ItemDetail.GetItemName(item);
		_labelComment.text = rewardData.comment;
		// With lv 5 the title reads "Rank5" followed by the fixed suffix.
		_labelTitle.text = "Rank" + rewardData.lv + "に到達！";
	}

	private void OnTapOK()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback(true);
	}
	
	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}
	
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
	}
	
	/// <summary>
	/// Destroys the panel only after Dismiss(true), and only when the tween is not running forward.
	/// </summary>
	private void TweenEventReceiver ()
	{
		if (_destroy)
		{
			if (_tweener.direction != AnimationOrTween.Direction.Forward)
			{
				this.gameObject.SetActive(false);
				NGUITools.Destroy(this.gameObject);
			}
		}
	}
}
