/*
 * Shows one choice panel whose title states an attack multiplier and reports a press to a sequence
 * object. Initialize stores that object and sets the title. BringIn then shows the panel and plays
 * its tween forward. Dismiss plays the tween backward, and TweenEventReceiver hides the panel once
 * that reverse run ends. OnSelect sends "SelectSuperSoul" to the stored object only once per
 * appearance. The _decided flag blocks repeat sends until BringIn or EnableButton(true) clears it.
 * OnSelect reads _seqObj, so Initialize must run before the button can be pressed.
 */
using UnityEngine;

public class PanelSelectSuperGuts : MonoBehaviour
{
	//--------------------------------------------
	// Inspecter params
	//--------------------------------------------
	public UILabel _txtTitle;
	public UIButton _btnSelect;
	public UITweener _tweener;

	private GameObject _seqObj;
    private bool _decided;

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void Awake()
	{
		// Playing backward and then deactivating leaves the panel hidden at the tween's start
		// state, so the first BringIn plays in from there.
		_tweener.Play(false);
		_tweener.gameObject.SetActive(false);
        _decided = false;
	}

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void Update()
	{
	}

	//--------------------------------------------
	// パネルの初期化 BringInはあとで
	//--------------------------------------------
	public void Initialize(GameObject seqObj, float bonusVal)
	{
		_seqObj = seqObj;

		_txtTitle.text = "攻撃力" + bonusVal.ToString() + "倍！";
	}

	//--------------------------------------------
	// パネル登場(アニメ)
	//--------------------------------------------
	public void BringIn()
	{
		_tweener.gameObject.SetActive(true);
		_btnSelect.isEnabled = true;
        _decided = false;
		_tweener.Play(true);
	}

	//--------------------------------------------
	// パネル退場(アニメ)
	//--------------------------------------------
	public void Dismiss()
	{
		_tweener.Play(false);
	}

    //--------------------------------------------
    // ボタンをenable設定 試練プレイ画面での複数キー出現対策
    //--------------------------------------------
    public void EnableButton(bool enable)
    {
        _btnSelect.isEnabled = enable;
        // _decided is kept as the inverse of enable. For example, EnableButton(false) sets it
        // true, so OnSelect also ignores any press that still arrives.
        _decided = !enable;
    }

	//--------------------------------------------
	// ボタン押下イベントハンドラ
	//--------------------------------------------
	void OnSelect()
	{
        if (_decided) return;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// Disabling the button before sending the message keeps a second tap in the same moment
		// from reaching the sequence.
		_btnSelect.isEnabled = false;

        _seqObj.SendMessage("SelectSuperSoul");
        _decided = true;
	}

	//--------------------------------------------
	// アニメ終了通知
	//--------------------------------------------
	void TweenEventReceiver()
	{
		// Only a finished reverse play, started by Dismiss, hides the panel. A finished forward
		// play from BringIn leaves it visible.
		if (_tweener.direction != 
			AnimationOrTween.Direction.Forward)
		{
			_tweener.gameObject.SetActive(false);
		}
	}
}
