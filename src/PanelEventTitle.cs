/*
 * Shows the animated title card before a drama. SetTitle fills the chapter and drama labels from a
 * quest digest or a conquest entry, enables the single tag object that matches the quest type,
 * then plays the animation and a sound. Update marks the title done 0.5 s after the animation
 * stops. SeqEvent polls IsTitleDone to continue.
 */
using UnityEngine;

public class PanelEventTitle : MonoBehaviour
{
	private void Awake()
	{
		// Starts as done so Update does nothing until SetTitle runs; sampling frame 0 shows the
		// card in its starting pose.
		this._isDone = true;
		this._counter = -1f;
		this._titleAnim = base.gameObject.GetComponent<global::UnityEngine.Animation>();
		this._titleAnim.clip.SampleAnimation(base.gameObject, 0f);
	}

	private void Update()
	{
		if (this._isDone)
		{
			return;
		}
		// A negative counter means the animation is still being waited on; once it stops, the
		// counter starts from 0 and the title completes after more than 0.5 s.
		if (this._counter < 0f)
		{
			if (!this._titleAnim.isPlaying)
			{
				this._counter = 0f;
			}
		}
		else
		{
			this._counter += global::UnityEngine.Time.deltaTime;
			if (this._counter > 0.5f)
			{
				this._isDone = true;
			}
		}
	}

	public void SetTitle(QuestDigest digest)
	{
		QuestType type = digest.type;
		PanelEventTitle.TagType tagType = PanelEventTitle.TagType.Quest;
		string text = string.Empty;
		EpisodeDesc episodeDesc = null;
		switch (type)
		{
		case QuestType.Chara:
			tagType = PanelEventTitle.TagType.Chara;
			episodeDesc = DataManager.episode.getEpisodeDesc(digest.quest_id);
			text = episodeDesc.name;
			break;
		case QuestType.Main:
			tagType = PanelEventTitle.TagType.Main;
			episodeDesc = DataManager.episode.getEpisodeDesc(digest.quest_id);
			// step is zero-based, so step 0 gives "第1話" after the episode name.
			text = string.Concat(new object[]
			{
				text,
				episodeDesc.name,
				" 第",
				episodeDesc.step + 1,
				"話"
			});
			break;
		case QuestType.Campaign:
			tagType = PanelEventTitle.TagType.Champagin;
			episodeDesc = DataManager.episode.getEpisodeDesc(digest.quest_id);
			text = text + "第" + (episodeDesc.step + 1) + "話";
			break;
		case QuestType.Event:
			// Event titles get the cover name only while the cover is playable; otherwise the
			// chapter text stays empty.
			if (DataManager.cover.isPlayable)
			{
				text = DataManager.gameinfo.cover.name;
			}
			tagType = PanelEventTitle.TagType.Event;
			break;
		case QuestType.Side:
			tagType = PanelEventTitle.TagType.Side;
			episodeDesc = DataManager.episode.getEpisodeDesc(digest.quest_id);
			text = string.Concat(new object[]
			{
				text,
				episodeDesc.name,
				" 第",
				episodeDesc.step + 1,
				"話"
			});
			break;
		default:
			tagType = PanelEventTitle.TagType.Quest;
			break;
		}
		// Tag objects are matched by index to the TagType values, so _questTypeTag must be ordered
		// like the enum.
		for (int i = 0; i < this._questTypeTag.Length; i++)
		{
			if (i == (int)tagType)
			{
				this._questTypeTag[i].SetActive(true);
			}
			else
			{
				this._questTypeTag[i].SetActive(false);
			}
		}
		this._txtChapter.text = text;
		this._txtDramaTitle.text = digest.name;
		this._isDone = false;
		this._counter = -1f;
		this._titleAnim.Play();
		SoundManager.GetSePlayer().PlaySE("SE_QUEST_TITLE");
	}

	public void SetTitle(ConquestParam param)
	{
		PanelEventTitle.TagType tagType = PanelEventTitle.TagType.Quest;
		string text = string.Empty;
		// Conquest titles always use the Conquest tag and an empty chapter label; a null drama
		// title shows as empty.
		tagType = PanelEventTitle.TagType.Conquest;
		for (int i = 0; i < this._questTypeTag.Length; i++)
		{
			if (i == (int)tagType)
			{
				this._questTypeTag[i].SetActive(true);
			}
			else
			{
				this._questTypeTag[i].SetActive(false);
			}
		}
		this._txtChapter.text = text;
		if (param.drama_title != null)
		{
			this._txtDramaTitle.text = param.drama_title;
		}
		else
		{
			this._txtDramaTitle.text = string.Empty;
		}
		this._isDone = false;
		this._counter = -1f;
		this._titleAnim.Play();
		SoundManager.GetSePlayer().PlaySE("SE_QUEST_TITLE");
	}

	public bool IsTitleDone()
	{
		return this._isDone;
	}

	/// <summary>
	/// Jumps to the last frame, so isPlaying turns false and Update then runs the 0.5 s hold.
	/// </summary>
	private void SkipTitle()
	{
		this._titleAnim.Stop();
		this._titleAnim.clip.SampleAnimation(base.gameObject, this._titleAnim.clip.length);
	}

	public UILabel _txtChapter;

	public UILabel _txtDramaTitle;

	private float _counter;

	private bool _isDone;

	private global::UnityEngine.Animation _titleAnim;

	public global::UnityEngine.GameObject[] _questTypeTag;

	private enum TagType
	{
		Chara,
		Champagin,
		Main,
		Quest,
		Event,
		Side,
		Conquest,
		Max
	}
}
