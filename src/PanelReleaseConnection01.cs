/*
 * First step of ending a teacher–student link. Initialize fills the title, text and button labels
 * for the teacher or student role, plus a friend plate. Cancel reports false, while OK calls
 * Release, which hides this panel and opens a PanelReleaseConnection02 confirmation. The second
 * panel's answer decides the outcome: true is passed on to this panel's callback, and false brings
 * this panel back with the same callback. The Android back key is not handled here.
 */
using UnityEngine;

public class PanelReleaseConnection01 : MonoBehaviour 
{
	public UITweener _tweener;
	
	public GameObject _touchBlock;
	
	private System.Action<bool> _callback;
	
	private bool _destroy = false;
	
	private bool _selected = false;

	public GameObject	_nullFriendInfoPlate;
	private FriendInfoPlate	_friendInfoPlate;

	public UILabel		_labelTitle;
	public UILabel		_labelDescription;
	public UILabel		_labelInfomation;

	public UILabel		_labelButton01;
	public UILabel		_labelButton02;

	public GameObject	_nullButton01;
	public GameObject	_nullButton02;

	public GameObject	_nullReleaseConnection02;

	/// <summary>
	/// Kept from Initialize so that Release can pass the same user and role to the second panel.
	/// </summary>
	private FriendInfo	_friendInfo;
	private bool		_isTeacher;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Initialize(FriendInfo info, bool isTeacher)
	{
		if(info == null){
			return;
		}
		
		_friendInfo = info;
		_isTeacher = isTeacher;

		if(isTeacher == true)
		{
			// When the link cannot be reset, only the first button shows, moved to the centre; the
			// student branch leaves button visibility as it was.
			if(info.resetable == true)
			{
				_nullButton01.SetActive(true);
				_nullButton02.SetActive(true);
			}
			else
			{
				_nullButton01.SetActive(true);
				_nullButton02.SetActive(false);
				_nullButton01.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
			
			_labelTitle.text = "師匠情報";
			_labelDescription.text = "師匠から応援が届いていません…。";
			_labelInfomation.text = string.Empty;
			_labelButton01.text = "呼びかける";
			_labelButton02.text = "別の師匠を探す";
		} 
		else 
		{
			_labelTitle.text = "弟子情報";
			_labelDescription.text = "しばらく、弟子がバトルに挑戦していないため\n師弟関係の解除が可能になりました。";
			_labelInfomation.text = string.Empty;
			_labelButton01.text = "応援する";
			_labelButton02.text = "弟子を解除する";
		}

		// フレンド情報
		if(_friendInfoPlate == null)
		{
			GameObject item = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
			_friendInfoPlate = item.GetComponent<FriendInfoPlate>();
		}
		if(_friendInfoPlate != null)
		{
			_friendInfoPlate.Initialize(info);
		}
	}

	public void Release()
	{
		// Dismiss(false) only plays the hide tween, so this panel stays alive and can be shown
		// again if the confirmation is declined.
		Dismiss(false);

		// A new second panel is instantiated on every call.
		PanelReleaseConnection02 _panelReleaseConnection02 = null;

		if(_panelReleaseConnection02 == null)
		{
			GameObject item = NGUITools.AddChild(_nullReleaseConnection02, Resources.Load("2D/Prefab/Friend/Teacher/Panel_ReleaseConnection02") as GameObject);
			_panelReleaseConnection02 = item.GetComponent<PanelReleaseConnection02>();
		}
		if(_panelReleaseConnection02 != null)
		{
			_panelReleaseConnection02.Initialize(_friendInfo, _isTeacher);
			_panelReleaseConnection02.BringIn( (bool ret) => 
				{		
					// Unity's null comparison becomes true once this object is destroyed, so the
					// callback stops here if this panel was removed while the confirmation was
					// open.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null){
						return ;
					}
					// panel02: dismiss
					_panelReleaseConnection02.Dismiss(true);
					_panelReleaseConnection02 = null;
					
					if(ret)
					{
						_callback(true);
					}
					else
					{
						// 師匠or弟子：解除ではない(ret false)
						BringIn(null);
					}
				});
		}
	}

	private void OnTapCancel()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback(false);
	}

	private void OnTapOK()
	{
		if(_selected){
			return;
		}
		_selected = true;
		// Release runs before the sound plays; the callback is not called here but later, from the
		// confirmation's answer.
		Release();
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	}
	
	public void BringIn(System.Action<bool> callback)
	{
		// A null callback keeps the previous one, which lets Release reopen the panel without
		// knowing the original caller.
		if(callback != null)
		{
			_callback = callback;
		}
		// The touch blocker is turned back on here, undoing Dismiss.
		_touchBlock.SetActive(true);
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
