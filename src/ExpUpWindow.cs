/*
 * Shows an experience bonus info popup. Initialize picks a banner texture name, requests it from
 * the asset bundle manager and fills in the end date and bonus lines. Update then polls each frame
 * until the texture has loaded, and only then reveals the banner, the labels and the OK button. OK
 * and Dismiss call the callback and play the tween in reverse. FinishTween then enables OK once
 * the popup has opened, or notifies the parent once it has closed.
 */
using UnityEngine;
using System;

public class ExpUpWindow : MonoBehaviour
{
	public GameObject _nullTime_1;
	public UILabel _txtMonth_1;
	public UILabel _txtDay_1;
	public UILabel _txtTime_1;

	public GameObject _nullTime_2;
	public UILabel _txtMonth_2;
	public UILabel _txtDay_2;
	public UILabel _txtTime_2;

	public UILabel _txtInfo_1;
	public UILabel _txtInfo_2;
	public UILabel _txtInfo_3;

	public UIButton _btnOK;

	public TweenScale _tween;

	public UITexture _expUpTexture;
    
	private GameObject		_parentObj		= null;

	private string          _spriteName     = string.Empty;
	private readonly string _biginnerSpriteName   = "EXPup_Info01";
	private readonly string _comebackSpriteName   = "EXPup_Info02";
	private readonly string _finishSpriteName 	  = "EXPup_Info03";

	private bool			_isFinish		= false;
	private bool			_decide			= false;
	private Action<bool>	_callback		= null;


	void Awake()
	{
		// Everything starts hidden, with OK disabled, until the texture arrives and the open tween
		// finishes.
		_decide = false;
		_isFinish = false;
		_btnOK.isEnabled = false;
		_callback = null;
		dispText(false);

		_btnOK.cachedGameObject.SetActive(false);
	}

	void Update()
	{
		// The Android back key acts like OK only when no block flag is set and the transition
		// state is Max.
		if(SequenceManager.IsAndroidBack()&& !SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max){
			OK ();
		}
		// A non-empty _spriteName means a texture is still pending; clearing it after the texture
		// is assigned stops this polling. If Initialize left the name empty, this branch never
		// runs, and the labels and OK button stay hidden.
		if(_spriteName != null && _spriteName.Length > 0){
			Texture2D sptr = null;
			sptr = AssetBundleManager.Get().GetObject(typeof(Texture2D), _spriteName) as Texture2D;
			if (sptr != null) {
				_expUpTexture.enabled = false;
				_expUpTexture.mainTexture = sptr;
				_expUpTexture.enabled = true;
				_spriteName = string.Empty;
				if(_isFinish){
					dispTextureOnly();
				}else{
					dispText(true);
				}
				_btnOK.cachedGameObject.SetActive(true);
			}
		}
	}

	public void Initialize(Action<bool> callback, GameObject parent, bool isFinish = false)
	{
		_parentObj = parent;
		_isFinish = isFinish;
		_callback = callback;
		if (_isFinish) {
			_spriteName = _finishSpriteName;

		} else {
			if (DataManager.navigation.data.exp_bonus.isBeginnerBonus) {
				_spriteName = _biginnerSpriteName;
			}
			else if (DataManager.navigation.data.exp_bonus.isComeBackBonus) {
				_spriteName = _comebackSpriteName;
			}else{
				_spriteName = string.Empty;
			}
		}
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D),  "Bundle/Common" , _spriteName);
		_expUpTexture.enabled = false;

		if (DataManager.navigation.data.exp_bonus != null && DataManager.navigation.data.exp_bonus.isValid())
		{
			DateTime endDateTime = DataManager.getDateTime(DataManager.navigation.data.exp_bonus.end);
			// Beginner bonuses fill label set 1 and any other bonus fills set 2, matching the set
			// dispText reveals. TimeOfDay prints as hours:minutes:seconds, for example 18:30:00.
			if (DataManager.navigation.data.exp_bonus.isBeginnerBonus) {
				_nullTime_1.SetActive(true);
				_nullTime_2.SetActive(false);
				_txtMonth_1.text = endDateTime.ToString("MM");
				_txtDay_1.text = endDateTime.ToString("dd");
				_txtTime_1.text = endDateTime.TimeOfDay.ToString();
			} else {
				_nullTime_1.SetActive(false);
				_nullTime_2.SetActive(true);
				_txtMonth_2.text = endDateTime.ToString("MM");
				_txtDay_2.text = endDateTime.ToString("dd");
				_txtTime_2.text = endDateTime.TimeOfDay.ToString();
			}
			// When both bonus kinds apply, the rank line comes first. With only one kind, its text
			// goes in the first line and the second line is blanked.
			if(DataManager.navigation.data.exp_bonus.isRankExpBonus &&  DataManager.navigation.data.exp_bonus.isCharaExpBonus){
				_txtInfo_1.text = "クエストクリア時のランクアップ経験値";
				_txtInfo_2.text = "クエストクリア時のキャラクター経験値";
			}else if(DataManager.navigation.data.exp_bonus.isRankExpBonus){
				_txtInfo_1.text = "クエストクリア時のランクアップ経験値";
				_txtInfo_2.text = string.Empty;
			}else if(DataManager.navigation.data.exp_bonus.isCharaExpBonus){
				_txtInfo_1.text = "クエストクリア時のキャラクター経験値";
				_txtInfo_2.text = string.Empty;
			}else{
				_txtInfo_1.text = string.Empty;
				_txtInfo_2.text = string.Empty;
			}
		}
	}

	public void Dismiss()
	{
		// Unlike OK, Dismiss neither checks nor sets _decide, and it plays no sound.
		_btnOK.isEnabled = false;

		if (_callback != null)
			_callback(true);

		_tween.Play(false);
	}

	private void OK()
	{
		// Repeated taps or back presses during the closing tween are ignored until FinishTween
		// clears the flag.
		if (_decide)
			return;

		_decide = true;
		_btnOK.isEnabled = false;

		if (_callback != null)
			_callback(true);

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		_tween.Play(false);
	}

	private void FinishTween()
	{
		// Forward means the open animation has ended, so OK becomes tappable. The reverse case
		// follows OK or Dismiss and hands control back to the parent by message.
		if (_tween.direction == AnimationOrTween.Direction.Forward)
		{
			_btnOK.isEnabled = true;
		}
		else
		{
			_decide = false;
			_parentObj.SendMessage("DissmissExpUpWindo");
		}
	}

	private void dispText(bool disp){
		// Beginner bonuses use label set 1 plus _txtInfo_3; other bonuses use set 2 and always
		// hide _txtInfo_3. disp only toggles the labels; the container for the chosen set is shown
		// either way.
		if (DataManager.navigation.data.exp_bonus.isBeginnerBonus) {
			_nullTime_1.SetActive(true);
			_nullTime_2.SetActive(false);
			_txtMonth_1.gameObject.SetActive(disp);
			_txtDay_1.gameObject.SetActive(disp);
			_txtTime_1.gameObject.SetActive(disp);
			_txtMonth_2.gameObject.SetActive(false);
			_txtDay_2.gameObject.SetActive(false);
			_txtTime_2.gameObject.SetActive(false);
			_txtInfo_3.gameObject.SetActive(disp);
		} else {
			_nullTime_1.SetActive(false);
			_nullTime_2.SetActive(true);
			_txtMonth_2.gameObject.SetActive(disp);
			_txtDay_2.gameObject.SetActive(disp);
			_txtTime_2.gameObject.SetActive(disp);
			_txtMonth_1.gameObject.SetActive(false);
			_txtDay_1.gameObject.SetActive(false);
			_txtTime_1.gameObject.SetActive(false);
			_txtInfo_3.gameObject.SetActive(false);
		}
		_txtInfo_1.gameObject.SetActive(disp);
		_txtInfo_2.gameObject.SetActive(disp);

	}

	private void dispTextureOnly(){
		_nullTime_1.SetActive(false);
		_nullTime_2.SetActive(false);
		_txtMonth_2.gameObject.SetActive(false);
		_txtDay_2.gameObject.SetActive(false);
		_txtTime_2.gameObject.SetActive(false);
		_txtMonth_1.gameObject.SetActive(false);
		_txtDay_1.gameObject.SetActive(false);
		_txtTime_1.gameObject.SetActive(false);
		_txtInfo_1.gameObject.SetActive(false);
		_txtInfo_2.gameObject.SetActive(false);
		_txtInfo_3.gameObject.SetActive(false);
	}
}
