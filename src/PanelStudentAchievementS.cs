/*
 * Shows a student the reward from their teacher on reaching a rank or graduating, and reports
 * through a bool callback whether to add the teacher as a friend. Initialize builds a
 * FriendInfoPlate once. It then fills either a graduation layout (red title base, graduation
 * frame, graduate_thanks item, friend checkbox) or a rank-up layout (green title base, rank frame,
 * per-rank item). BringIn stores the callback and plays the tween. OnTapOK sends the checkbox
 * state only in the graduation layout with the checkbox shown, and false otherwise.
 */
using System;
using UnityEngine;

/// <summary>
/// 【弟子用】師匠報酬アイテム取得窓.
/// </summary>
public class PanelStudentAchievementS : MonoBehaviour
{
	/// <summary>
	/// Indexes into _nullCheckBox: Active picks the object that shows the checkbox, Inactive the
	/// one shown while the checkbox is hidden.
	/// </summary>
	private enum CheckBoxType : int
	{
		Active,
		Inactive,
	}

	public UITweener _tweener;
	public GameObject _touchBlock;
	
	private System.Action<bool> _callback;
	private bool _destroy;
	
	private bool _selected;
	
	/// <summary>
	/// Set by Initialize: false for graduation, so the back key can't close the window, and true
	/// for rank-up.
	/// </summary>
	private bool _enableBack;
	
	// レベルアップ/卒業ランク到達
	public UILabel _labelTitle;	//ラベルタイトル表示
	
	// 師匠プレートの表示用
	public GameObject 	_nullFriendInfoPlate;	//師匠プレート
	/// <summary>
	/// Created on the first Initialize and reused on later calls.
	/// </summary>
	private FriendInfoPlate _friendInfoPlate = null;
	
	// 師匠報酬アイテム用
	private	CardResourceManager _texManager;
	private	Texture2D			_dummyIcon;
	public CommonItemIcon 		_commonItemIcon;
	public UILabel				_labelItem;
	public UISprite				_spriteTitleBase;
	public GameObject[]			_nullFrame;		// 0= ランク表示, 1= 卒業
	public UILabel				_labelItemName;
	public UILabel				_labelComment;
	public GameObject[]			_nullCheckBox;		// 0= 表示, 1= 非表示 師匠がすでに加入してるフレンドか
	public UICheckbox			_checkBox;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if (_enableBack && SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
		{	// ウインドウ.
			OnTapOK();
		}
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="type">Type.</param>
	public void Initialize(FriendInfo info, TeacherRewardData.AchivementType type, int rank)
	{
		// A null info leaves the whole window unfilled, including _enableBack, which then stays
		// false.
		if (info == null) 
		{
			return;
		}
		
		// 初期化.
		_texManager = this.gameObject.GetComponent<CardResourceManager>();
		_dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		
		// プレートの初期化
		if(_friendInfoPlate == null)
		{
			GameObject obj = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
			_friendInfoPlate = obj.GetComponent<FriendInfoPlate>();
		}
		if(_friendInfoPlate != null)
		{
			_friendInfoPlate.Initialize( info );
			_friendInfoPlate.SetOptionalInfoEnable( false );
		}
		
		// レベルアップか
		if( type == TeacherRewardData.AchivementType.Graduatiton ){
			
			// 卒業
			// 卒業ボタンっぽい効果音が鳴ったほうが良いので、
			// 自動で閉じる機能はこの場合はなしにする
			_enableBack = false;
			// With rank 5 the title reads Rank5 followed by the graduation text.
			this._labelTitle.text = "Rank" + rank + "到達！弟子卒業です！";
			
			this._nullFrame[0].SetActive( false );
			this._nullFrame[1].SetActive( true );
			
			this._spriteTitleBase.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			
			// 卒業報酬アイテム取得情報
			if(DataManager.teacher != null
			 && DataManager.teacher.masterData != null
			 && DataManager.teacher.masterData.graduate_thanks != null )
			{
				ItemDetail itemDetail = DataManager.teacher.masterData.graduate_thanks.item;
				// 表示更新
				this._commonItemIcon.Initialize( itemDetail.type, itemDetail.id, _texManager, _dummyIcon );
				
				this._labelComment.text = DataManager.teacher.masterData.graduate_thanks.comment;
				this._labelItemName.text = ItemDetail.GetItemName( itemDetail );
			}
			
			// When the friend list is already loaded, the checkbox is decided at once; otherwise
			// it stays hidden until a fetch succeeds.
			if(DataManager.user != null
			   && DataManager.user.friendList != null)
			{
				// フレンドか判定はuid検索.
				this.UpdateCheckBox( info );
			}else{
				this._nullCheckBox[0].SetActive( false );	// 表示
				this._nullCheckBox[1].SetActive( true );	// 非表示
				
				SequenceManager.ShowProgressIcon(true);
				DataManager.accessor.getFriendList(
					delegate(DP_RESULT ret) {
						SequenceManager.ShowProgressIcon(false);
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if(this == null){
							return;
						}
						// Only OK or not-modified updates the checkbox; any other result keeps it
						// hidden, so the callback will get false.
						if (ret == DP_RESULT.OK || ret == DP_RESULT.ERR_API_NOT_MODIFIED) {
							// フレンドか判定はuid検索.
							this.UpdateCheckBox( info );
						}
						return;
					}, true);
			}
		}else{
			// lvup
			_enableBack = true;
			// レベルアップランクアップ
			this._nullFrame[0].SetActive( true );
			this._nullFrame[1].SetActive( false );
			
			this._spriteTitleBase.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
			
			// 今度はレベルアップで、師匠から送られていたアイテムデータの方を見る
			if(DataManager.teacher != null
			 && DataManager.teacher.masterData != null
			 && DataManager.teacher.masterData.rankup_thanks != null )
			{
				// A rank with no reward entry leaves the title, icon and labels unchanged.
				RankupThanksItem detail = DataManager.teacher.masterData.GetRankupThanksItem( rank );
				if( detail != null ) {
					this._labelTitle.text = "Rank" + rank + "に到達！";
					
					ItemDetail itemDetail = detail.item;
					// 表示更新
					this._commonItemIcon.Initialize( itemDetail.type, itemDetail.id, _texManager, _dummyIcon );
					
					this._labelComment.text = detail.comment;
					this._labelItemName.text = ItemDetail.GetItemName( itemDetail );
				}
			}
		}
	}
	
	public void UpdateCheckBox(FriendInfo info)
	{
		// A teacher who is already a friend hides the checkbox; otherwise it is shown.
		if(DataManager.user.isFriend(info.uid) != false)
		{
			this._nullCheckBox[(int)CheckBoxType.Active].SetActive( false );	// 表示
			this._nullCheckBox[(int)CheckBoxType.Inactive].SetActive( true );	// 非表示
		}else{
			this._nullCheckBox[(int)CheckBoxType.Active].SetActive( true );		// 表示
			this._nullCheckBox[(int)CheckBoxType.Inactive].SetActive( false );	// 非表示
		}
	}
	
	/// <summary>
	/// Ons the tap ok.
	/// </summary>
	private void OnTapOK()
	{
		if (_selected) {
			return;
		}
		_selected = true;

		// Frame 1 is the graduation frame, so only graduation with the checkbox row active
		// forwards isChecked; a rank-up window always reports false.
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// 卒業時には　且つ　フレンドチェックボックスが表示されていたらチェックボックスの状態をコールバック
		if(this._nullFrame[1].activeSelf && this._nullCheckBox[(int)CheckBoxType.Active].activeSelf){
			// そのまま値を渡す
			this._callback( this._checkBox.isChecked );
		}else{
			// それ以外の時には常に false
			this._callback( false );
		}
	}
	
	/// <summary>
	/// Brings the in.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void BringIn(System.Action<bool> callback)
	{
		// for callback
		this._callback = callback;

		// ResetForward makes the grow tween replay from its start.
		_tweener.ResetForward();
		_tweener.Play( true );
		
		_selected = false;
	}
	
	/// <summary>
	/// Dismiss the specified destroy.
	/// </summary>
	/// <param name="destroy">destroy</param>
	public void Dismiss(bool destroy)
	{			
		_touchBlock.SetActive(false);
		
		_tweener.Play(false);
		
		_destroy = destroy;
	}
	
	/// <summary>
	/// Tweners the event receiver.
	/// </summary>
	private void TweenEventReceiver()
	{
		// 前方再生してないもの、
		// 非 Active
		if (_destroy != true) {
			return;
		}
		// The object is destroyed only when Dismiss asked for it and the tween finished in
		// reverse.
		if (this._tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}
}
