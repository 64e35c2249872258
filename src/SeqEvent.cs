/*
 * Runs a story drama sequence and decides where to go after it. A caller stores the drama, quest
 * or conquest context in the static _info through SetDramaInfo, and optionally the party through
 * SetPtCharacter, before the sequence starts. Update then moves through a state machine:
 * initialize the event player, optionally show a title card, wait for the assets to load, and play
 * the drama. After that, ExitEvent picks the next sequence or, for a cleared character quest, the
 * clear effect. That effect can lead to a character info screen for a newly awakened skill.
 */
using System;
using UnityEngine;

public class SeqEvent : MonoBehaviour
{
	/// <summary>
	/// Each overload resets the party ids, so SetPtCharacter must be called after it. A questID or
	/// conquestID of -1 marks the context as absent.
	/// </summary>
	public static void SetDramaInfo(int questID, int chapter, bool isBattleAfter, daDrama dramaData, string nextSeqName)
	{
		SeqEvent._info.ptCharaIds = null;
		SeqEvent._info.questID = questID;
		SeqEvent._info.chapter = chapter;
		SeqEvent._info.isBattleAfter = isBattleAfter;
		SeqEvent._info.dramaData = dramaData;
		SeqEvent._info.isTutorial = SequenceManager.IsTutorial();
		SeqEvent._info.conquestID = -1;
		SeqEvent._info.nextSequence = nextSeqName;
	}

	public static void SetDramaInfo(daDrama dramaData, string nextSeqName)
	{
		SeqEvent._info.ptCharaIds = null;
		SeqEvent._info.questID = -1;
		SeqEvent._info.chapter = 0;
		SeqEvent._info.isBattleAfter = false;
		SeqEvent._info.dramaData = dramaData;
		SeqEvent._info.isTutorial = SequenceManager.IsTutorial();
		SeqEvent._info.conquestID = -1;
		SeqEvent._info.nextSequence = nextSeqName;
	}

	public static void SetDramaInfo(int conquestID, daDrama dramaData, string nextSeqName)
	{
		SeqEvent._info.ptCharaIds = null;
		SeqEvent._info.questID = -1;
		SeqEvent._info.chapter = 0;
		SeqEvent._info.isBattleAfter = false;
		SeqEvent._info.dramaData = dramaData;
		SeqEvent._info.isTutorial = SequenceManager.IsTutorial();
		SeqEvent._info.conquestID = conquestID;
		SeqEvent._info.nextSequence = nextSeqName;
	}

	public static void SetPtCharacter(int[] ptChara)
	{
		SeqEvent._info.ptCharaIds = ptChara;
	}

	private void Awake()
	{
		// Placeholder values; InitDrama overwrites both from _info.
		this._questID = 210003;
		this._chapterIdx = 1;
		this._panelTitle = null;
		this._panelCharaClear = null;
		this._charaInfo = null;
		this._dramaDB = new dramaDataBase();
	}

	private void Start()
	{
		SoundManager.GetBgmPlayer().Stop();
		this._isTutorialEvent = SeqEvent._info.isTutorial;
		this._state = SeqEvent.SeqState.InitDrama;
		DebugUtils.Assert(SeqEvent._info.dramaData != null, "ドラマデータが未定義です");
		// When the saved "RecordDramaCut" flag is 1, the recording wrapper is paused for this
		// sequence.
		int num = global::UnityEngine.PlayerPrefs.GetInt("RecordDramaCut");
		RecWrapper recWrapper = DataManager.record.getRecWrapper();
		if (num == 1)
		{
			recWrapper.Pause();
		}
	}

	private void Update()
	{
		switch (this._state)
		{
		case SeqEvent.SeqState.InitDrama:
			this._chapterIdx = SeqEvent._info.chapter;
			this._questID = SeqEvent._info.questID;
			this._questDigest = DataManager.quest.getDigestProgress(this._questID);
			this._eventPlayer.LoadDramaData(SeqEvent._info.dramaData);
			this._isBattleAfter = SeqEvent._info.isBattleAfter;
			this._conquestParam = DataManager.conquest.findConquestParam(SeqEvent._info.conquestID);
			this._dramaDB.add(SeqEvent._info.dramaData, true);
			// If the event player cannot initialize the chapter, the sequence exits at once with
			// no transition.
			if (!this.InitEvent())
			{
				this._state = this.ExitEvent(TransitionType.None);
			}
			else
			{
				this._state = SeqEvent.SeqState.WaitForLoading;
				// A title is shown for the first chapter of a quest, for tutorials only after the
				// introduction drama step and otherwise only before battle. Conquest dramas not
				// after a battle also get one. All other cases go straight to loading.
				if (this._questDigest != null && this._questDigest.currentChapterIdx == 0)
				{
					if (this._isTutorialEvent)
					{
						if (TutorialManager.GetCurrentTutorialStep() > TutorialManager.TutorialStep.OPEN_INTRODUCTION_Drama0002)
						{
							this.SetTitle();
							this._state = SeqEvent.SeqState.Title;
						}
					}
					else if (!this._isBattleAfter)
					{
						this.SetTitle();
						this._state = SeqEvent.SeqState.Title;
					}
				}
				else if (this._conquestParam != null && !this._isBattleAfter)
				{
					this.SetTitle();
					this._state = SeqEvent.SeqState.Title;
				}
			}
			break;
		case SeqEvent.SeqState.Title:
		{
			bool flag = this._panelTitle.IsTitleDone();
			if (flag)
			{
				this._state = SeqEvent.SeqState.FadeWait;
				// FadeWait stops the state machine until the fade callback removes the title and
				// returns to loading, showing the loading icon if any resource is still pending.
				global::SequenceManager.StartTransition(TransitionType.FadeWait, delegate
				{
					NGUITools.Destroy(this._panelTitle.gameObject);
					this._panelTitle = null;
					this._state = SeqEvent.SeqState.WaitForLoading;
					if (!this._eventPlayer.IsCharaTexReady() || !this._eventPlayer.IsBgTexReady() || !this._eventPlayer.IsResourceReady())
					{
						SequenceManager.ShowLoadingIcon(true);
					}
				});
			}
			break;
		}
		case SeqEvent.SeqState.WaitForLoading:
			// Playback starts only when character textures, backgrounds and other resources all
			// report ready.
			if (this._eventPlayer.IsCharaTexReady() && this._eventPlayer.IsBgTexReady() && this._eventPlayer.IsResourceReady())
			{
				SequenceManager.ShowLoadingIcon(false);
				SequenceManager.FinishTransition();
				this._eventPlayer.StartEvent();
				this._state = SeqEvent.SeqState.PlayingDrama;
			}
			break;
		case SeqEvent.SeqState.PlayingDrama:
			if (this._eventPlayer.IsDone())
			{
				this._state = this.ExitEvent();
				// The skip flag is reported as 0 or 1.
				DataManager.accessor.reportScenarioPlay(this._questID, this._eventPlayer.dramaName, global::System.Convert.ToInt32(this._eventPlayer.isSkipped));
				// Resources are kept when ExitEvent chose ClearEffect, and are unloaded when that
				// state ends.
				if (this._state == SeqEvent.SeqState.Done)
				{
					this._eventPlayer.UnloadResources();
				}
			}
			break;
		case SeqEvent.SeqState.ClearEffect:
			if (this._panelCharaClear.IsEffectDone())
			{
				if (this._panelCharaClear.IsAppendSkillOpen())
				{
					int charaID = this._panelCharaClear.GetCharaID();
					CardInfo tgtInfo = null;
					int num = 0;
					// Picks the owned card of that character with the highest level; ties keep the
					// first one found, and cards at level 0 are never chosen.
					foreach (CardInfo cardInfo in DataManager.user.player.card)
					{
						if (cardInfo.ID == charaID && cardInfo.lv > num)
						{
							num = cardInfo.lv;
							tgtInfo = cardInfo;
						}
					}
					if (tgtInfo != null)
					{
						this.SetCharaInfo(tgtInfo);
						this._state = SeqEvent.SeqState.CharaInfo;
					}
				}
				// Without a matching card, or without an awakened skill, the sequence returns to
				// the map.
				if (this._state != SeqEvent.SeqState.CharaInfo)
				{
					this._eventPlayer.UnloadResources();
					this._state = SeqEvent.SeqState.Done;
					global::SequenceManager.ChangeSequence("Map");
				}
			}
			break;
		}
	}

	private void OnDestroy()
	{
		if (this._charaInfo != null)
		{
			this._charaInfo.Destroy();
		}
		// Frees assets loaded for the drama and forces a garbage collection when the sequence
		// object is destroyed.
		global::UnityEngine.Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private bool InitEvent()
	{
		string chapterKey = this._chapterIdx.ToString();
		bool showClearLabel = false;
		// After a battle with an ending drama, the chapter key gets an "E" suffix, e.g. chapter 2
		// becomes "2E". The clear label shows only if this is also the quest's last chapter.
		if (this._isBattleAfter && DataManager.battle.hasEndingDrama)
		{
			chapterKey += "E";
			if (this._questDigest != null && this._questDigest.isLastChapter())
			{
				showClearLabel = true;
			}
		}
		if (!this._eventPlayer.Initialize(chapterKey))
		{
			return false;
		}
		this._eventPlayer.SetPartyCharacter(SeqEvent._info.ptCharaIds);
		this._eventPlayer.SetClearLabel(showClearLabel);
		return true;
	}

	private SeqEvent.SeqState ExitEvent()
	{
		return this.ExitEvent(TransitionType.Fade);
	}

	private SeqEvent.SeqState ExitEvent(TransitionType transType)
	{
		this._transType = transType;
		SeqEvent.SeqState result = SeqEvent.SeqState.Done;
		// Priority: tutorial flow first, then an explicit next sequence, then a battle that
		// completed the last chapter, then any other battle, then battle selection.
		if (this._isTutorialEvent && TutorialManager.IsTutorialSequence())
		{
			TutorialManager.NextTutorialSequence(true);
		}
		else if (SeqEvent._info.nextSequence != null)
		{
			SequenceManager.ChangeSequence(SeqEvent._info.nextSequence);
		}
		else if (this._isBattleAfter && this._questDigest != null && this._questDigest.isLastChapter())
		{
			QuestType type = this._questDigest.type;
			// Main, side and campaign clears go to the option sequence for their clear effect;
			// character quests return ClearEffect and play the panel here.
			if (type == QuestType.Main || type == QuestType.Side || type == QuestType.Campaign)
			{
				SeqOption.SetQuestClearEffect(type, this._questID);
				SequenceManager.ChangeSequence("Option");
			}
			else if (type == QuestType.Chara)
			{
				// This is the only path that does not return Done.
				result = SeqEvent.SeqState.ClearEffect;
				this.SetCharaQuestClearEffect(this._questDigest);
			}
			else
			{
				SequenceManager.ChangeSequence("Map");
			}
		}
		else if (this._isBattleAfter)
		{
			SequenceManager.ChangeSequence("Map");
		}
		else
		{
			SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
		}
		return result;
	}

	private void SetTitle()
	{
		// The title panel is created once and reused; conquest data takes precedence over the
		// quest digest.
		DebugUtils.Assert(this._questDigest != null || this._conquestParam != null, "QuestDigestが取得できていません");
		if (this._panelTitle == null)
		{
			global::UnityEngine.GameObject gameObject = NGUITools.AddChild(this._nullTitle, global::UnityEngine.Resources.Load("2D/Prefab/Event/Panel_EventTitle") as global::UnityEngine.GameObject);
			this._panelTitle = gameObject.GetComponent<PanelEventTitle>();
		}
		SequenceManager.FinishTransition();
		this._eventPlayer.HideSkipButton(true);
		this._eventPlayer.HideBackLog();
		if (this._conquestParam != null)
		{
			this._panelTitle.SetTitle(this._conquestParam);
		}
		else
		{
			this._panelTitle.SetTitle(this._questDigest);
		}
	}

	private void SetCharaQuestClearEffect(QuestDigest digest)
	{
		global::UnityEngine.GameObject gameObject = NGUITools.AddChild(this._nullCharaClear, global::UnityEngine.Resources.Load("2D/Prefab/Event/Panel_CharaClearEffect") as global::UnityEngine.GameObject);
		this._panelCharaClear = gameObject.GetComponent<PanelCharaQuestClear>();
		EpisodeDesc desc = DataManager.episode.getEpisodeDesc(digest.quest_id);
		// The episode id is used both as the character id and in the zero-padded texture name. The
		// texture is taken from the event player, which is why its resources are not yet unloaded.
		string text = string.Format("cha_2d_whole_{0:D5}", desc.id);
		global::UnityEngine.Texture2D charaTexture = this._eventPlayer.GetCharaTexture(text);
		// The event player is hidden and the clear panel started only under the fade, and the
		// panel finishes that transition itself.
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
			this._eventPlayer.gameObject.SetActive(false);
			this._panelCharaClear.SetClearEffect(desc.id, charaTexture, digest);
		});
	}

	private void SetCharaInfo(CardInfo tgtInfo)
	{
		for (int i = 0; i < this._edgeCoverLR.Length; i++)
		{
			this._edgeCoverLR[i].SetActive(true);
		}
		global::UnityEngine.GameObject gameObject = NGUITools.AddChild(this._nullCharaInfo, global::UnityEngine.Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as global::UnityEngine.GameObject);
		this._charaInfo = gameObject.GetComponentInChildren<CharaInfo>();
		this._charaInfo.Initialize(this._uiCam, base.gameObject, CharaInfo.SideMenuType.Ability, this._root3D);
		// The clear panel stays visible until the fade covers the screen, then the card is shown.
		SequenceManager.StartTransition(TransitionType.Fade, delegate
		{
			this._nullCharaClear.SetActive(false);
			this._charaInfo.Show(tgtInfo);
		});
	}

	private void OnClickExit()
	{
		this._eventPlayer.UnloadResources();
		this._state = SeqEvent.SeqState.Done;
		global::SequenceManager.ChangeSequence("Map");
	}

	public global::UnityEngine.Camera _uiCam;

	public EventPlayer _eventPlayer;

	public global::UnityEngine.GameObject _nullTitle;

	public global::UnityEngine.GameObject _nullCharaClear;

	public global::UnityEngine.GameObject _nullCharaInfo;

	public global::UnityEngine.GameObject[] _edgeCoverLR;

	public global::UnityEngine.GameObject _root3D;

	private dramaDataBase _dramaDB;

	private CharaInfo _charaInfo;

	private SeqEvent.SeqState _state;

	private QuestDigest _questDigest;

	private ConquestParam _conquestParam;

	private int _questID;

	private int _chapterIdx;

	private bool _isBattleAfter;

	private bool _isTutorialEvent;

	private PanelEventTitle _panelTitle;

	private PanelCharaQuestClear _panelCharaClear;

	private TransitionType _transType;

	private static DramaInfo _info;

	private enum SeqState
	{
		InitDrama,
		Title,
		WaitForLoading,
		PlayingDrama,
		ClearEffect,
		CharaInfo,
		Done,
		FadeWait,
		Max
	}
}
