/*
 * Shows a quest's level and stage and switches between them on a timer. Every interval seconds,
 * Update plays four scale tweens forward and then backward in turn. SetColor uses a red palette
 * for levels of 100 or more and a neutral one below that. Initialize must run first; until then
 * Update does nothing.
 */
using System;
using UnityEngine;

public class QuestStageInfo : MonoBehaviour
{
	public enum ColorMode
	{
		Default = 0,
		Dark = 1,
	}

	private enum SwitchState
	{
		Difficulty = 0,
		Stage = 1,
	}

	/// <summary>
	/// Levels at or above this get the red palette in SetColor.
	/// </summary>
	private const int ColorChangeMinLv = 100;

	[SerializeField]
	private UISprite _questLvIcon;

	[SerializeField]
	private UILabel _questLv;

	[SerializeField]
	private UILabel _questStage;

	[SerializeField]
	private TweenScale _tweenLv;

	[SerializeField]
	private TweenScale _tweenLvEffect;

	[SerializeField]
	private TweenScale _tweenStage;

	[SerializeField]
	private TweenScale _tweenStageEffect;


	private bool _initialized;

	private float _interval;

	private float _counter;

	private SwitchState _switchState;

	private int _level;



	void Awake()
	{
		_initialized = false;
		_interval = 0f;
		_counter = 0f;
	}

	public void Initialize(int level, string stage, float interval)
	{
		_level = level;
		_questLv.text = level.ToString();
		AdjustLabelFontSizeWide(_questLv);

		_questStage.text = stage;

		_interval = interval;
		_counter = 0f;

		_switchState = SwitchState.Difficulty;
		_initialized = true;
	}

	void Update()
	{
		if (!_initialized) return;

		// No switching happens when the stage text is empty or the interval is zero or negative,
		// so the level stays shown.
		if (String.IsNullOrEmpty(_questStage.text) || _interval <= 0f) return;

		_counter += Time.deltaTime;
		// The counter restarts after each switch, so with an interval of 3 the tweens play forward
		// at 3 s and backward at 6 s.
		if (_counter >= _interval)
		{
			if (_switchState == SwitchState.Difficulty)
			{
				_tweenLv.Play(true);
				_tweenLvEffect.Play(true);
				_tweenStage.Play(true);
				_tweenStageEffect.Play(true);

				_switchState = SwitchState.Stage;
			}
			else if (_switchState == SwitchState.Stage)
			{
				_tweenLv.Play(false);
				_tweenLvEffect.Play(false);
				_tweenStage.Play(false);
				_tweenStageEffect.Play(false);

				_switchState = SwitchState.Difficulty;
			}

			_counter = 0f;
		}
	}

	public void SetColor(ColorMode colorMode)
	{
		if (_level >= ColorChangeMinLv)
		{
			switch (colorMode)
			{
				case ColorMode.Default:
					_questLvIcon.color = Color.red;
					_questLv.effectColor = Color.red;
					_questStage.effectColor = Color.white;
					break;
				case ColorMode.Dark:
					// 76/255 gives a dark red used as the dimmed form of the red palette.
					_questLvIcon.color = new Color((float)76 / 255f, 0f, 0f);
					_questLv.effectColor = new Color((float)76 / 255f, 0f, 0f);
					_questStage.effectColor = Color.gray;
					break;
			}
		}
		else
		{
			switch (colorMode)
			{
				case ColorMode.Default:
					_questLvIcon.color = Color.white;
					_questLv.effectColor = Color.white;
					_questStage.effectColor = Color.white;
					break;
				case ColorMode.Dark:
					_questLvIcon.color = Color.gray;
					_questLv.effectColor = Color.gray;
					_questStage.effectColor = Color.gray;
					break;
			}
		}
	}

	private void AdjustLabelFontSizeWide(UILabel label)
	{
		int lineWidth = label.lineWidth;
		Vector2 size = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None);
        Vector3 localScale = label.cachedTransform.localScale;
		// For example, lineWidth 60, y scale 30 and printed width 3 give 90, so x becomes 30 × 60
		// / 90 = 20.
		float local_x = localScale.y * size.x;
		
        if (local_x > lineWidth)
        {
			localScale.x = localScale.y * (lineWidth / local_x);
            label.cachedTransform.localScale = localScale;
        }
		else
        {
			localScale.x = localScale.y;
            label.cachedTransform.localScale = localScale;
		}
	}
}
