using UnityEngine;

/// <summary>
/// Where the player is in the tutorial. The step is the server's tutorial value (steps below 21
/// resume the tutorial from the title); within a step the drama goes on chapter by chapter, and the
/// chapter counts on through the steps of one drama part. Step and chapter are kept in PlayerPrefs
/// so that a restart resumes in the same chapter.
/// </summary>
public static class TutorialManager
{
	public enum TutorialStep
	{
		Start = 0,
		IntroDrama,
		UserNameEntry,
		IntroEnd,
		OPEN_INTRODUCTION_Drama0002,
		TutorialQuest_1,
		TutorialQuest_2,
		SelectRouteQuest,
		RouteBattle_1,
		MainQuest_1_1,
		MainQuest_1_2,
		TownEvent_IntroToMainQuest,
		TownEvent_ChapterInfo,
		TownEvent_HelperActive,
		MainQuest_2_1,
		MainQuest_2_2,
		RouteBattle_2,
		PartyEdit,
		Compose,
		FortuneTellerComment,
		QuestEnd,
		ROUGH_START_TUTORIAL_END,
		REMAIN_LOOK_SEASONAL_BOSS,
		Max
	}

	/// The quest the two tutorial battles are fought in.
	public static int _tutorialQuestID = 100001;

	/// Set when the tutorial ends; the map shows its closing message once and clears it.
	public static bool _showTutorialEndMsg = false;

	private const string PrefStep = "TutorialStep";
	private const string PrefChapter = "TutorialChapter";

	// The sequence (scene) and drama part of each step, in step order.
	private static readonly string[] _seqNames = {
		"Intro", "Intro", "Intro", "Intro", "Event", "Event", "Event", "Map", "Map", "Map", "Map", "Map",
		"Map", "Map", "Map", "Map", "Map", "Party", "Compose", "Lottery", "Map", "Map", "Map", "Map" };
	private static readonly string[] _partNames = {
		"A", "A", "A", "A", "A", "B", "B", "C", "C", "C", "C", "D",
		"D", "D", "D", "D", "D", "D", "D", "D", "D", "D", "D", "D" };

	public static void StartTutorial(bool changeSequence)
	{
		StartTutorial((TutorialStep)DataManager.user.player.tutorial, changeSequence);
	}

	/// <summary>
	/// A step other than the one kept on the device is taken on as in SetStep; the same step
	/// resumes in the chapter kept. A step on or after the map's opens the map on the tutorial's area.
	/// With changeSequence the step's sequence is started (StartTutorialSequence).
	/// </summary>
	public static void StartTutorial(TutorialStep step, bool changeSequence)
	{
		if (step != GetCurrentTutorialStep() || !PlayerPrefs.HasKey(PrefChapter))
		{
			SetStep(step);
		}
		if (step >= TutorialStep.SelectRouteQuest)
		{
			ShowTutorialArea();
		}
		if (changeSequence)
		{
			StartTutorialSequence(step);
		}
	}

	public static void FinishTutorial()
	{
		_showTutorialEndMsg = true;
		PlayerPrefs.SetInt(PrefStep, (int)TutorialStep.Max);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A device that keeps no step counts as a new player's, in the tutorial until the title has
	/// taken on the server's step.
	/// </summary>
	public static bool IsTutorial()
	{
		return GetCurrentTutorialStep() < TutorialStep.Max;
	}

	/// <summary>
	/// True while the tutorial runs in a step that a sequence of its own plays.
	/// </summary>
	public static bool IsTutorialSequence()
	{
		return IsTutorial() && GetTutorialSeqName(GetCurrentTutorialStep()) != null;
	}

	public static TutorialStep GetCurrentTutorialStep()
	{
		return (TutorialStep)PlayerPrefs.GetInt(PrefStep, (int)TutorialStep.Start);
	}

	public static string GetTutorialSeqName(TutorialStep step)
	{
		int index = (int)step;
		if (index < 0 || index >= _seqNames.Length)
		{
			return null;
		}
		return _seqNames[index];
	}

	public static int GetCurrentChapterNo()
	{
		return PlayerPrefs.GetInt(PrefChapter, 1);
	}

	public static string GetCurrentPartName()
	{
		int index = (int)GetCurrentTutorialStep();
		return (index >= 0 && index < _partNames.Length) ? _partNames[index] : null;
	}

	public static void NextChapter()
	{
		PlayerPrefs.SetInt(PrefChapter, GetCurrentChapterNo() + 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// With stepUp the next step begins: the server is told, and the step's sequence is started
	/// (StartTutorialSequence). Without, the step stays as it is.
	/// </summary>
	public static void NextTutorialSequence(bool stepUp)
	{
		if (!stepUp)
		{
			return;
		}
		TutorialStep next = GetCurrentTutorialStep() + 1;
		SetStep(next);
		DataManager.accessor.proceedTutorial(delegate(DP_RESULT result)
		{
		}, (int)next);
		StartTutorialSequence(next);
	}

	/// <summary>
	/// Starts the step's sequence as its callers start it: a tutorial quest by its entry, then its
	/// drama in Event or SelectBattle (as the title does); the opening drama by the tutorial quest's
	/// drama in Event; another step by changing to its sequence, again when it is the one playing
	/// (the map reloads and plays the step's chapter; the map first shows the tutorial's area).
	/// </summary>
	private static void StartTutorialSequence(TutorialStep step)
	{
		if (step == TutorialStep.TutorialQuest_1 || step == TutorialStep.TutorialQuest_2)
		{
			DataManager.battle.selectedHelper = null;
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.questEntry(delegate(DP_RESULT result)
			{
				SequenceManager.ShowProgressIcon(false);
				if (result != DP_RESULT.OK)
				{
					throw new System.Exception("ReturnToTitle");
				}
				PanelTown._setQuestEffect = true;
				PanelAreaMap._setRouteOpenEffect = true;
				if (DataManager.battle.hasDrama)
				{
					SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama, null);
					SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
				}
				else
				{
					SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
				}
			}, QuestType.Main, _tutorialQuestID, -1, 0, 0);
			return;
		}
		if (step == TutorialStep.OPEN_INTRODUCTION_Drama0002)
		{
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.getDramaData(delegate(DP_RESULT result, System.Collections.Generic.List<daDrama> dramaList)
			{
				SequenceManager.ShowProgressIcon(false);
				if (result != DP_RESULT.OK)
				{
					throw new System.Exception("ReturnToTitle");
				}
				SeqEvent.SetDramaInfo(dramaList[0].dramaID, dramaList[0].chapter, false, dramaList[0], null);
				SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
			}, _tutorialQuestID);
			return;
		}
		if (step == TutorialStep.SelectRouteQuest)
		{
			ShowTutorialArea();
		}
		string seqName = GetTutorialSeqName(step);
		if (seqName != null)
		{
			SequenceManager.ChangeSequence(seqName);
		}
	}

	/// <summary>
	/// The map of the tutorial opens on the area map of the tutorial quest's area, where the route
	/// quest is chosen.
	/// </summary>
	private static void ShowTutorialArea()
	{
		SeqMap._currentMapType = SeqMap.MapType.Area;
		SeqMap._currentAreaID = DataManager.quest.findDigest(_tutorialQuestID).area_id;
	}

	/// <summary>
	/// Forgets the step and chapter kept on the device, as for a new player.
	/// </summary>
	public static void InitPlayerPrefs()
	{
		PlayerPrefs.DeleteKey(PrefStep);
		PlayerPrefs.DeleteKey(PrefChapter);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A step in the same drama part keeps counting chapters; a new part starts at chapter 1.
	/// </summary>
	private static void SetStep(TutorialStep step)
	{
		string partBefore = GetCurrentPartName();
		PlayerPrefs.SetInt(PrefStep, (int)step);
		if (!PlayerPrefs.HasKey(PrefChapter) || GetCurrentPartName() != partBefore)
		{
			PlayerPrefs.SetInt(PrefChapter, 1);
		}
		PlayerPrefs.Save();
	}
}
