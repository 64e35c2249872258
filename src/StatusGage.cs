/*
 * Spawns status-message and damage-number labels from prefabs as its own children and keeps them
 * in two lists. Each label removes itself through destStatusMessage or destTxtDamage when its time
 * runs out. SetExperience starts an animation that Update advances. The rate's whole part is the
 * level and its fractional part is the bar width, and a sound plays each time a new level is
 * crossed.
 */
using UnityEngine;
using System.Collections.Generic;

//! バトルでキャラの頭上に出るゲージ。状態変化のメッセージ、ダメージ数値、結果画面の経験値を出す
public class StatusGage : MonoBehaviour
{
	public Transform _objGageBase;			//!< ゲージ本体
	public Transform _nullGageHP;			//!< 経験値バー
	public UILabel _expLabel;				//!< 結果のテキスト
	public GameObject _statusMessagePrefab;
	public GameObject _txtDamagePrefab;

	LinkedList<StatusMessage> _dispStatusMessageObj = new LinkedList<StatusMessage>();
	LinkedList<TxtDamage> _dispTxtDamageObj = new LinkedList<TxtDamage>();

	bool _animateGage;
	float _currentExpRate;
	float _targetExpRate;
	float _gageAnimSpeed;
	int _currentLevel;

	void Update()
	{
		if (!_animateGage) {
			return;
		}
		// The speed is target minus base per second, so the bar arrives in one second. Base 3.4
		// and target 5.2 move 1.8 per second.
		_currentExpRate += _gageAnimSpeed * Time.deltaTime;
		// Clamping to the target stops the animation exactly there, even when a long frame
		// overshoots.
		if (_currentExpRate >= _targetExpRate) {
			_currentExpRate = _targetExpRate;
			_animateGage = false;
		}
		int level = (int)_currentExpRate;
		// The sound plays once for each frame that reaches a higher whole number. With 3.4 going
		// to 5.2, level 4 and level 5 can each trigger it.
		if (level > _currentLevel) {
			_currentLevel = level;
			SoundManager.GetSePlayer().PlaySE("SE_EXP_UP");
		}
		// The width uses only the fractional part, so 5.2 ends with the bar at 0.2 and passing 4.0
		// resets it to 0.
		SetExpScale(_currentExpRate - level);
	}

	public void SetActive(bool active)
	{
		_objGageBase.gameObject.SetActive(active);
	}

	//! 状態変化のメッセージを出す
	public void SetResultStatus(StatusMessage.eStatusType type, bool resist)
	{
		// Without a prefab, the call shows nothing and adds nothing to the list.
		if (_statusMessagePrefab == null) {
			return;
		}
		GameObject obj = NGUITools.AddChild(gameObject, _statusMessagePrefab);
		StatusMessage msg = obj.GetComponent<StatusMessage>();
		msg.Initialize(this, type, resist);
		_dispStatusMessageObj.AddLast(msg);
	}

	//! ダメージ数値を出す
	public void AddTextDamage(int damage, Color color)
	{
		if (_txtDamagePrefab == null) {
			return;
		}
		GameObject obj = NGUITools.AddChild(gameObject, _txtDamagePrefab);
		TxtDamage txt = obj.GetComponent<TxtDamage>();
		txt.Initialize(this, damage, color);
		_dispTxtDamageObj.AddLast(txt);
	}

	//! 出ているダメージ数値をすべて消す
	public void clearTextDamage()
	{
		foreach (TxtDamage txt in _dispTxtDamageObj) {
			// A label that was already destroyed compares equal to null in Unity and is skipped.
			if (txt != null) {
				Destroy(txt.gameObject);
			}
		}
		_dispTxtDamageObj.Clear();
	}

	public void destStatusMessage(StatusMessage msg)
	{
		_dispStatusMessageObj.Remove(msg);
	}

	public void destTxtDamage(TxtDamage txt)
	{
		_dispTxtDamageObj.Remove(txt);
	}

	public void SetResultText(string txt, Color col)
	{
		_expLabel.gameObject.SetActive(true);
		_expLabel.text = txt;
		_expLabel.color = col;
	}

	//! 経験値バーを baseRate から targetRate (レベル+割合)まで1秒で伸ばす。最大レベルなら伸ばさない
	public void SetExperience(float baseRate, float targetRate, string msg, bool maxLv)
	{
		// At max level, only the result text is shown and the bar is left unchanged.
		if (!maxLv) {
			_currentExpRate = baseRate;
			_targetExpRate = targetRate;
			_currentLevel = (int)baseRate;
			_gageAnimSpeed = targetRate - baseRate;
			_animateGage = true;
			// Sets the starting width immediately, before the first Update.
			SetExpScale(_currentExpRate - _currentLevel);
		}
		SetResultText(msg, Color.yellow);
	}

	void SetExpScale(float val)
	{
		Vector3 scale = _nullGageHP.localScale;
		scale.x = val;
		_nullGageHP.localScale = scale;
	}
}
