/*
 * Plays the character-quest clear sequence. SetClearEffect lays out up to three gem icons for the
 * character's quests, marking the cleared quest as the target, and fills in the texts. It then
 * starts the effect, either at once with the passed texture or after a coroutine has loaded the
 * whole-body texture from an asset bundle. Update then runs a state machine: intro animation,
 * target gem fill, clear logo, and an optional skill-awakening animation that freezes until a
 * touch. SeqEvent polls IsEffectDone, IsAppendSkillOpen and GetCharaID once the sequence ends.
 */
using System;
using UnityEngine;

public class PanelCharaQuestClear : MonoBehaviour
{
	private void Awake()
	{
		this._effectAnim.gameObject.SetActive(false);
		this._clearEffect = null;
		this._clearAnim = null;
		this._jemIcons = null;
		this._targetIdx = 0;
		this._charaID = 0;
		// Max is not handled in Update, so nothing animates until StartEffect moves the state to
		// In.
		this._state = PanelCharaQuestClear.ClearAnimState.Max;
		this._appendSkill = false;
		this._suspendSkillEffect = false;
		this._counter = 0f;
	}

	private void Update()
	{
		switch (this._state)
		{
		case PanelCharaQuestClear.ClearAnimState.In:
			if (!this._effectAnim.IsPlaying("Clear_Chr01"))
			{
				this._state = PanelCharaQuestClear.ClearAnimState.Effect;
				// Sets a 0.8 second hold that the Effect state counts down after the target gem
				// finishes filling.
				this._counter = 0.8f;
			}
			break;
		case PanelCharaQuestClear.ClearAnimState.Effect:
			if (this._jemIcons[this._targetIdx].isEffectDone())
			{
				// The countdown only runs while the target icon reports done, so the logo appears
				// about 0.8 s after the gem effect ends, not after the intro.
				if (this._counter <= 0f)
				{
					this._clearEffect.gameObject.SetActive(true);
					this._clearAnim = this._clearEffect.gameObject.GetComponentInChildren<global::UnityEngine.Animation>();
					this._clearAnim.Play();
					this._state = PanelCharaQuestClear.ClearAnimState.Clear;
				}
				this._counter -= global::UnityEngine.Time.deltaTime;
			}
			break;
		case PanelCharaQuestClear.ClearAnimState.Clear:
			if (!this._clearAnim.isPlaying)
			{
				this._clearEffect.SetActive(false);
				if (this._appendSkill)
				{
					this._effectAnim.Play("Clear_Chr_Skill");
					global::SoundManager.GetSePlayer().PlaySE("JINGLE_LEVEL_UP");
					this._suspendSkillEffect = false;
					this._counter = 0f;
					this._state = PanelCharaQuestClear.ClearAnimState.SpSkill;
				}
				else
				{
					this._state = PanelCharaQuestClear.ClearAnimState.Done;
				}
			}
			break;
		case PanelCharaQuestClear.ClearAnimState.SpSkill:
			// Once the pose is frozen, this state waits for SkipEffect to resume the clip into
			// SpSkillOut.
			if (!this._suspendSkillEffect)
			{
				AnimationState animationState = this._effectAnim["Clear_Chr_Skill"];
				// At 3.5 s into the skill clip the animation is stopped and the pose at 3.5 s is
				// sampled onto the object, so the frame holds while the touch prompt shows.
				if (animationState.time >= 3.5f)
				{
					this._effectAnim.Stop();
					this._effectAnim.GetClip("Clear_Chr_Skill").SampleAnimation(this._effectAnim.gameObject, 3.5f);
					this._suspendSkillEffect = true;
					global::SequenceManager.ShowTouchPlease(true);
				}
				else
				{
					// Counts time spent in the skill clip, which SkipEffect checks so that a touch
					// in the first 0.5 s is ignored.
					this._counter += global::UnityEngine.Time.deltaTime;
				}
			}
			break;
		case PanelCharaQuestClear.ClearAnimState.SpSkillOut:
			if (!this._effectAnim.IsPlaying("Clear_Chr_Skill"))
			{
				this._effectAnim.Stop();
				this._state = PanelCharaQuestClear.ClearAnimState.Done;
			}
			break;
		}
	}

	/// <summary>
	/// Must run before StartEffect, which indexes _jemIcons with _targetIdx.
	/// </summary>
	public void SetClearEffect(int charaID, global::UnityEngine.Texture2D charaTex, QuestDigest digest)
	{
		this._charaID = charaID;
		// At most three quest ids are gathered in episode order across the character's episodes;
		// the outer and inner checks both stop at three.
		int jemCount = 0;
		int[] questIds = new int[3];
		int quest_id = digest.quest_id;
		this._targetIdx = 0;
		EpisodeInfo[] charaEpisode = DataManager.episode.getCharaEpisode(charaID);
		if (charaEpisode != null)
		{
			foreach (EpisodeInfo episodeInfo in charaEpisode)
			{
				if (jemCount >= 3)
				{
					break;
				}
				int[] quest = episodeInfo.quest;
				if (quest != null)
				{
					for (int j = 0; j < quest.Length; j++)
					{
						if (jemCount >= 3)
						{
							break;
						}
						if (quest[j] == digest.quest_id)
						{
							// Records the slot of the cleared quest and shows the name of its
							// episode. If the quest is not found, _targetIdx stays 0 and the title
							// label is left unchanged.
							this._targetIdx = jemCount;
							this._questTitle.text = episodeInfo.name;
						}
						questIds[jemCount] = quest[j];
						jemCount++;
					}
				}
			}
		}
		this._jemIcons = new ClearJemIcon[jemCount];
		global::UnityEngine.GameObject gameObject = null;
		string jemPrefab = "2D/Prefab/Event/ClearJem";
		// A single gem goes into the middle anchor of the three-slot layout; two gems use the
		// two-slot anchors; otherwise the three-slot anchors are used.
		if (jemCount == 1)
		{
			gameObject = NGUITools.AddChild(this._nullClearIcon3[1], global::UnityEngine.Resources.Load(jemPrefab) as global::UnityEngine.GameObject);
			this._jemIcons[0] = gameObject.GetComponent<ClearJemIcon>();
		}
		else if (jemCount == 2)
		{
			for (int k = 0; k < 2; k++)
			{
				gameObject = NGUITools.AddChild(this._nullClearIcon2[k], global::UnityEngine.Resources.Load(jemPrefab) as global::UnityEngine.GameObject);
				this._jemIcons[k] = gameObject.GetComponent<ClearJemIcon>();
			}
		}
		else
		{
			for (int l = 0; l < 3; l++)
			{
				gameObject = NGUITools.AddChild(this._nullClearIcon3[l], global::UnityEngine.Resources.Load(jemPrefab) as global::UnityEngine.GameObject);
				this._jemIcons[l] = gameObject.GetComponent<ClearJemIcon>();
			}
		}
		// Position type per slot: one gem gives 1; two gems give 0 then 2; three gems give 0, 1,
		// 2. For example, with jemCount 2, m = 0 keeps 0 and m = 1 sets 2.
		int posType = 1;
		if (jemCount > 1)
		{
			posType = 0;
		}
		bool cleared = false;
		for (int m = 0; m < jemCount; m++)
		{
			if (m > 0)
			{
				if (jemCount == 2)
				{
					posType = 2;
				}
				else
				{
					posType++;
				}
			}
			if (m == this._targetIdx)
			{
				// The target gem is initialized as Target and gets the fill effect in StartEffect;
				// the other slots show Filled or Empty from the saved clear state.
				this._jemIcons[m].Initialize(ClearJemIcon.IconState.Target, (ClearJemIcon.JemPosType)posType);
			}
			else
			{
				cleared = DataManager.quest.isCleared(questIds[m]);
				if (cleared)
				{
					this._jemIcons[m].Initialize(ClearJemIcon.IconState.Filled, (ClearJemIcon.JemPosType)posType);
				}
				else
				{
					this._jemIcons[m].Initialize(ClearJemIcon.IconState.Empty, (ClearJemIcon.JemPosType)posType);
				}
			}
		}
		this._appendSkill = false;
		// The skill branch runs only when the digest's awakened-skill entry belongs to this
		// character.
		if (digest.append_skill != null && charaID == digest.append_skill.cid)
		{
			this._appendSkill = true;
			string abilityText = "仲間たちとの絆を深め新たなる力に目覚めた！";
			charaParameter chara = DataManager.chara.get(charaID);
			int idx = digest.append_skill.idx;
			// The generic text stays unless idx is a valid skill slot holding a positive id with a
			// known skill, whose name is then inserted with literal "\n" sequences removed.
			if (idx >= 0 && idx < chara.skillid.Length)
			{
				int skillId = chara.skillid[idx];
				if (skillId > 0)
				{
					skillParameter skill = DataManager.skill.get(skillId);
					if (skill != null)
					{
						string skillName = skill.name.Replace("\\n", string.Empty);
						abilityText = "仲間との絆を深め「" + skillName + "」が覚醒した！";
					}
				}
			}
			this._abilityInfo.text = abilityText;
		}
		this._clearEffect = NGUITools.AddChild(base.gameObject, global::UnityEngine.Resources.Load("2D/Prefab/Common/Clear_Logo") as global::UnityEngine.GameObject);
		global::UnityEngine.Vector3 localPosition = this._clearEffect.transform.localPosition;
		// z = -2 places the logo in front of the panel; it stays hidden until the Effect state
		// activates it.
		localPosition.z = -2f;
		this._clearEffect.transform.localPosition = localPosition;
		this._clearEffect.SetActive(false);
		this._charaTex.enabled = false;
		// A texture with the dummy name counts as missing, so the real one is requested from the
		// bundle. Its name is zero-padded to five digits, e.g. id 12 gives "cha_2d_whole_00012".
		if (charaTex != null && charaTex.name != "cha_2d_whole_dummy")
		{
			this._charaTex.mainTexture = charaTex;
			this._charaTex.enabled = true;
			this.StartEffect();
		}
		else
		{
			string bundlename = "Bundle/Trimmed_Whole";
			string texName = string.Format("cha_2d_whole_{0:D5}", charaID);
			global::AssetBundleManager.Get().LoadRequest(typeof(global::UnityEngine.Texture2D), bundlename, texName);
			base.StartCoroutine("LoadCharaTexture", texName);
		}
	}

	public bool IsAppendSkillOpen()
	{
		return this._appendSkill;
	}

	public int GetCharaID()
	{
		return this._charaID;
	}

	public bool IsEffectDone()
	{
		return this._state == PanelCharaQuestClear.ClearAnimState.Done;
	}

	private void StartEffect()
	{
		// Shows the effect root, starts the intro clip and the target gem fill, and ends the fade
		// that covered the setup.
		this._effectAnim.gameObject.SetActive(true);
		this._effectAnim.Play("Clear_Chr01");
		this._jemIcons[this._targetIdx].SetFillEffect();
		this._state = PanelCharaQuestClear.ClearAnimState.In;
		global::SequenceManager.FinishTransition();
	}

	/// <summary>
	/// Acts only in the skill state. If the pose is frozen, it hides the prompt and plays the clip
	/// from 3.5 s to its end in SpSkillOut. Otherwise, after more than 0.5 s, it jumps straight to
	/// the frozen 3.5 s pose.
	/// </summary>
	private void SkipEffect()
	{
		if (this._state != PanelCharaQuestClear.ClearAnimState.SpSkill)
		{
			return;
		}
		if (this._suspendSkillEffect)
		{
			global::SequenceManager.ShowTouchPlease(false);
			this._effectAnim.Play("Clear_Chr_Skill");
			this._effectAnim["Clear_Chr_Skill"].time = 3.5f;
			this._state = PanelCharaQuestClear.ClearAnimState.SpSkillOut;
		}
		else if (this._counter > 0.5f)
		{
			this._effectAnim.Stop();
			this._effectAnim.GetClip("Clear_Chr_Skill").SampleAnimation(this._effectAnim.gameObject, 3.5f);
			this._suspendSkillEffect = true;
			global::SequenceManager.ShowTouchPlease(true);
		}
	}

	private global::System.Collections.IEnumerator LoadCharaTexture(string texName)
	{
		global::UnityEngine.Texture2D tex = null;
		// Polls the asset bundle manager once per frame until the requested texture is available.
		while (tex == null)
		{
			tex = (global::AssetBundleManager.Get().GetObject(typeof(global::UnityEngine.Texture2D), texName, null) as global::UnityEngine.Texture2D);
			yield return null;
		}
		this._charaTex.mainTexture = tex;
		this._charaTex.enabled = true;
		// One frame passes between showing the texture and starting the effect.
		yield return null;
		this.StartEffect();
		yield return null;
		yield break;
	}

	public global::UnityEngine.Animation _effectAnim;

	public UITexture _charaTex;

	public global::UnityEngine.GameObject[] _nullClearIcon2;

	public global::UnityEngine.GameObject[] _nullClearIcon3;

	public UILabel _questTitle;

	public UILabel _abilityInfo;

	private int _charaID;

	private ClearJemIcon[] _jemIcons;

	private int _targetIdx;

	private global::UnityEngine.GameObject _clearEffect;

	private global::UnityEngine.Animation _clearAnim;

	private PanelCharaQuestClear.ClearAnimState _state;

	private bool _appendSkill;

	private bool _suspendSkillEffect;

	/// <summary>
	/// Used as a countdown in Effect and as elapsed time in SpSkill.
	/// </summary>
	private float _counter;

	private enum ClearAnimState
	{
		Play,
		In,
		Effect,
		Out,
		Clear,
		SpSkill,
		SpSkillOut,
		Done,
		Max
	}
}
