/*
 * Shows the result of a teacher reward. Initialize reads the reward and the sending user, then
 * picks one of two layouts. When an item exists, it shows a friend plate and the item icon;
 * otherwise it shows a friend icon, the user's name and level. Friend views are built from prefabs
 * on first use and reused afterwards. BringIn, OK, back handling and Dismiss follow the same
 * one-shot callback pattern as the other panels, reporting true.
 */
using UnityEngine;

public class PanelGetRewaradItem : MonoBehaviour
{
	/// <summary>
	/// The values double as indices into _nullSwitch and _labelComment, so both arrays must hold
	/// the item layout at 0 and the no-item layout at 1.
	/// </summary>
	public enum WindowType
	{
		itemEnable,
		itemDisable,
	}

	public UITweener _tweener;

	public GameObject _touchBlock;

	private System.Action<bool> _callback;

	private bool _destroy = false;

	private bool _selected = false;

	public GameObject[]	_nullSwitch;
	public UILabel[]	_labelComment;
	
	public GameObject	_nullFriendInfoPlate;
	public CommonItemIcon	_commonItemIcon;
	public UILabel		_labelItem;

	private FriendInfoPlate	_friendInfoPlate;

	public UILabel		_labelDate;
	public UILabel		_labelName;
	public UILabel		_labelRankValue;

	public GameObject	_nullFriendInfoIcon;
	private FriendInfoIcon	_friendInfoIcon;


	// カードリソースマネージャ
	private CardResourceManager _texManager = null;
	
	// ダミーアイコン
	private Texture2D _dummyIcon = null;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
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

	public void Initialize(TeacherRewardData rewardData)
	{
		// Each early return leaves the panel showing whatever it held before.
		if(rewardData == null){
			return;
		}

		// 防衛
		if(DataManager.teacher == null || DataManager.teacher.data == null){
			return;
		}

		FriendInfo info = rewardData.user_info;

		if(info == null || info.card == null){
			return;
		}

		// The user's card is refreshed before the friend views read it.
		if(info.card.needUpdate() == true)
		{
			info.card.update();
		}

		// 報酬本体
		TeacherRewardItem reward = rewardData.rewardItem;
		if(reward == null){
			return;
		}
	
		// カードリソースマネージャの取得
		_texManager = gameObject.GetComponent<CardResourceManager>(); 
		_dummyIcon = Resources.Load ("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

		// アイテムと採用と非採用
		if(reward.item == null)
		{
			_nullSwitch[(int)WindowType.itemEnable].SetActive(false);
			_nullSwitch[(int)WindowType.itemDisable].SetActive(true);

			// texts[0] goes to the active layout's comment label and texts[1] to the shared date
			// label; a one-element array leaves the date unchanged.
			if(reward.texts != null)
			{
				if(reward.texts.Length >= 1)
				{
					_labelComment[(int)WindowType.itemDisable].text = reward.texts[0];
				}
				if(reward.texts.Length >= 2)
				{
					_labelDate.text = reward.texts[1];
				}
			}

			_labelName.text = info.name;
			_labelRankValue.text = info.lv.ToString();
		
			// フレンド情報
			if(_friendInfoIcon == null)
			{
				GameObject item = NGUITools.AddChild(_nullFriendInfoIcon, Resources.Load("2D/Prefab/Friend/FriendInfoIcon") as GameObject);
				_friendInfoIcon = item.GetComponent<FriendInfoIcon>();
			}
			if(_friendInfoIcon != null)
			{
				_friendInfoIcon.Initialize(info);
			}
		}
		else
		{
			_nullSwitch[(int)WindowType.itemEnable].SetActive(true);
			_nullSwitch[(int)WindowType.itemDisable].SetActive(false);
			
			if(reward.texts != null)
			{
				if(reward.texts.Length >= 1)
				{
					_labelComment[(int)WindowType.itemEnable].text = reward.texts[0]; 
				}
				if(reward.texts.Length >= 2)
				{
					_labelDate.text = reward.texts[1];
				}
			}
			
			// フレンド情報
			if(_friendInfoPlate == null)
			{
				GameObject item = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
				_friendInfoPlate = item.GetComponent<FriendInfoPlate>();
			}
			if(_friendInfoPlate != null)
			{
				_friendInfoPlate.Initialize (info);
				// This layout turns off the optional info on the plate.
				_friendInfoPlate.SetOptionalInfoEnable(false);
			}
			
			// 報酬アイテム
			ItemDetail itemDetail = reward.item;
			_commonItemIcon.Initialize(itemDetail.type, itemDetail.id, _texManager, _dummyIcon);
			_labelItem.text = ItemDetail.GetItemName(itemDetail);
		}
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
