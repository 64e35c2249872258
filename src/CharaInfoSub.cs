/*
 * Shows a skill detail window whose height grows with the wrapped skill text, opened and closed by
 * a tween. When the skill is not yet active, the window instead shows the unlock requirement for
 * the skill. InitAbilityDetail fills the labels and sizes the window; Toggle and TweenEnd drive
 * the tween and hide the object once it has closed. _currentSkillID and _isActive remember what
 * was last shown so that repeated calls for the same active skill do nothing.
 */
using System;
using UnityEngine;

public class CharaInfoSub : MonoBehaviour
{
	public UITweener _tweener;

	public Transform _base;

	public UILabel _txtInfoTitle;

	public UILabel _txtInfoTop;

	private int _currentSkillID;

	private bool _isActive;

	/// <summary>
	/// Default window height in local-scale units, used for locked skills and for texts of three
	/// lines or fewer.
	/// </summary>
	private readonly float _windowHeightS = 195f;

	private void Awake()
	{
		// Starting the tween backwards leaves the window in its closed state, so the first Toggle
		// opens it.
		_tweener.Play(forward: false);
		// -1 matches no skill, so the first InitAbilityDetail call always fills the window.
		_currentSkillID = -1;
		_isActive = false;
	}

	public void InitAbilityDetail(skillParameter skill, QuestDigest requirement, bool isActive)
	{
		base.gameObject.SetActive(value: true);
		// Skips the rebuild only when the same skill is shown again in its active form; switching
		// between locked and active views always redraws.
		if (isActive && _isActive && _currentSkillID == skill.skillid)
		{
			return;
		}
		// Removes literal backslash-n sequences from the title so it stays on one line.
		_txtInfoTitle.text = skill.name.Replace("\\n", string.Empty);
		Vector3 localScale = _base.localScale;
		if (!isActive)
		{
			string unlockText = string.Empty;
			// With no requirement, or no matching episode, the top label is cleared to an empty
			// string.
			if (requirement != null)
			{
				EpisodeDesc episodeDesc = null;
				if (DataManager.episode != null)
				{
					episodeDesc = DataManager.episode.getEpisodeDesc(requirement.quest_id);
				}
				if (episodeDesc != null)
				{
					unlockText = episodeDesc.name + "「" + requirement.name + "」\n";
					unlockText += "クリアで覚醒！";
				}
			}
			_txtInfoTop.text = unlockText;
			localScale.y = _windowHeightS;
		}
		else
		{
			_txtInfoTop.lineWidth = 360;
			_txtInfoTop.text = skill.text.Replace("\\n", "\n");
			// processedText holds the text after the label has wrapped it to lineWidth.
			string txt = _txtInfoTop.processedText;
			txt = StringExtensions.ReProcessText(txt);
			// If reprocessing changed the wrapped text, the label is widened by 0.7 times its x
			// scale and given the reprocessed text.
			if (_txtInfoTop.processedText != txt)
			{
				_txtInfoTop.lineWidth += (int)(_txtInfoTop.cachedTransform.localScale.x * 0.7f);
				_txtInfoTop.text = txt;
			}
			string[] lines = txt.Split(new char[2] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length > 3)
			{
				// The height grows by one label line height for each line past the first, plus
				// 135; for example, a y scale of 26 with 5 lines gives 26*4+135 = 239.
				localScale.y = _txtInfoTop.cachedTransform.localScale.y * (lines.Length - 1) + 135f;
			}
			else
			{
				localScale.y = _windowHeightS;
			}
		}
		_base.localScale = localScale;
		// Stored only after the labels are updated, so the early-return check compares against
		// what is actually on screen.
		_currentSkillID = skill.skillid;
		_isActive = isActive;
	}

	public int GetCurrentSkillID()
	{
		return _currentSkillID;
	}

	public void Toggle()
	{
		// The tween object is activated first, because TweenEnd deactivates it after a backward
		// run.
		if (!_tweener.cachedGameObject.activeSelf)
		{
			_tweener.cachedGameObject.SetActive(value: true);
		}
		_tweener.Toggle();
	}

	public bool IsWindowOpen()
	{
		return _tweener.cachedGameObject.activeSelf && _tweener.direction == AnimationOrTween.Direction.Forward;
	}

	private void TweenEnd()
	{
		// Runs when a tween run finishes; only a backward (closing) run hides the object.
		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			_tweener.cachedGameObject.SetActive(value: false);
		}
	}
}
