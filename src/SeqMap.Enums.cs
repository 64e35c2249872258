/*
 * Enumerations nested in the partial SeqMap behaviour that name its map levels, town modes,
 * sequence states, notification steps and item-use choices. Most of them end with a Max member
 * which, placed last with no explicit value, equals the count of the members before it. NotifyMode
 * instead gives every member an explicit value and ends with None.
 */
using Ionic.Zip;
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
	/// <summary>
	/// Map levels, listed in the order World, Area, Town, so their implicit values run 0, 1 and 2,
	/// and Max is 3.
	/// </summary>
	public enum MapType
	{
		World,
		Area,
		Town,
		Max
	}

	/// <summary>
	/// Being private, this enum can only be used from inside SeqMap.
	/// </summary>
	private enum TownExecMode
	{
		Quest,
		Raid,
		Casino,
		Conquest,
		TotalWar,
		TimeAttack,
		Uzu
	}

	/// <summary>
	/// Named states of the map sequence, valued 0 to 17 in listed order, with Max at 18.
	/// </summary>
	public enum MapSeqState
	{
		GetMapInfo,
		WorldMap,
		AreaMap,
		SelectQuest,
		SelectHelper,
		TreasureOpen,
		ItemGetEffect,
		RaidBossEffect,
		CoverFeverEffect,
		ConquestResultEffect,
		TotalWarCutInEffect,
		SearchEndEffect,
		FadeWait,
		TownAnimWait,
		InfoWait,
		DecAP,
		ForceBattle,
		SelectCharaQuestJump,
		Max
	}

	/// <summary>
	/// Explicit values run upward by one, mostly as a step followed by its Show step, for example
	/// LoginBonus 19 then LoginBonusShow 20. NewCampaignInfo has an extra Loop step at 46, so from
	/// 45 onward the step and Show values swap parity.
	/// </summary>
	public enum NotifyMode
	{
		/// <summary>
		/// TutorialMsg and CheckEntry share the value 0, so converting 0 to a name or switching on
		/// the value cannot tell these two apart.
		/// </summary>
		TutorialMsg = 0,
		CheckEntry = 0,
		TutorialMsgShow = 1,
		PurchaseCheck = 2,
		PurchaseCheckShow = 3,
		PurchaseCheckShow2 = 4,
		ApplicationUpdate = 5,
		ApplicationUpdateShow = 6,
		MasterDataUpdate = 7,
		MasterDataUpdateShow = 8,
		APRecover = 9,
		APRecoverShow = 10,
		RandomDropItem = 11,
		RandomDropItemShow = 12,
		SpecialNews = 13,
		SpecialNewsShow = 14,
		LoginNews = 15,
		LoginNewsShow = 16,
		OldLoginBonus = 17,
		OldLoginBonusShow = 18,
		LoginBonus = 19,
		LoginBonusShow = 20,
		EventLoginBonus = 21,
		EventLoginBonusShow = 22,
		ReturnLoginBonus = 23,
		ReturnLoginBonusShow = 24,
		MissionInfo = 25,
		MissionInfoShow = 26,
		HelpBonus = 27,
		HelpBonusShow = 28,
		ATOMReward = 29,
		ATOMRewardShow = 30,
		MainStoryCapCheck = 31,
		MainStoryCapCheckShow = 32,
		SupporterOpenInfo = 33,
		SupporterOpenInfoShow = 34,
		SearchAreaOpenInfo = 35,
		SearchAreaOpenInfoShow = 36,
		MFOpenInfo = 37,
		MFOpenInfoShow = 38,
		AlchemyOpenInfo = 39,
		AlchemyOpenInfoShow = 40,
		NewMissionInfo = 41,
		NewMissionInfoShow = 42,
		CampaignClearPresent = 43,
		CampaignClearPresentShow = 44,
		NewCampaignInfo = 45,
		NewCampaignInfoLoop = 46,
		NewCampaginInfoShow = 47,
		FirstCampaginInfo = 48,
		FirstCampaginInfoShow = 49,
		CoverPtPresent = 50,
		CoverPtPresentShow = 51,
		TotalWarAdvanceInfo = 52,
		TotalWarAdvanceInfoShow = 53,
		TotalWarAppeared = 54,
		TotalWarAppearedShow = 55,
		ConquestPtPresent = 56,
		ConquestPtPresentShow = 57,
		ReviewRequestInfo = 58,
		ReviewRequestInfoShow = 59,
		FirstExpBonusInfo = 60,
		FirstExpBonusInfoShow = 61,
		FirstExpBonusFinishInfo = 62,
		FirstExpBonusFinishInfoShow = 63,
		UzuOpenInfo = 64,
		UzuOpenInfoShow = 65,
		SearchEnd = 66,
		SearchEndShow = 67,
		TeacherOpenInfo = 68,
		TeacherOpenInfoShow = 69,
		StudentOpenInfo = 70,
		StudentOpenInfoShow = 71,
		TeacherLostStudent = 72,
		TeacherLostStudentShow = 73,
		TeacherGetStudent = 74,
		TeacherGetStudentShow = 75,
		TeacherStudentAchievementT = 76,
		TeacherStudentAchievementTShow = 77,
		TeacherReleaseStudent = 78,
		TeacherReleaseStudentShow = 79,
		TeacherStudentProgress = 80,
		TeacherStudentProgressShow = 81,
		TeacherDiscHisReward = 82,
		TeacherDiscHisRewardShow = 83,
		TeacherStudentAchievementS = 84,
		TeacherStudentAchievementSShow = 85,
		TeacherGetRewardItem = 86,
		TeacherGetRewardItemShow = 87,
		TeacherLostTeacher = 88,
		TeacherLostTeacherShow = 89,
		TeacherTeacherNotLogin = 90,
		TeacherTeacherNotLoginShow = 91,
		CheckFileDownload = 92,
		CheckFileDownloadShow = 93,
		/// <summary>
		/// None (94) sits just past the last pair.
		/// </summary>
		None = 94
	}

	/// <summary>
	/// Use_Stone is the first member, value 0, here and in the three item-choice enums below.
	/// </summary>
	public enum RecoverApItem
	{
		Use_Stone,
		Use_Stamina_01,
		Use_Stamina_03,
		Max
	}

	public enum RecoverChallengeKeyItem
	{
		Use_Stone,
		Use_ChallengeRecover,
		Max
	}

	public enum RecoverSoulItem
	{
		Use_Stone,
		Use_Guts_01,
		Use_Guts_02,
		Max
	}

	/// <summary>
	/// Four use types, valued 0 to 3, with Max at 4.
	/// </summary>
	public enum StrengtTypehItem
	{
		Use_ATK_UP,
		Use_HP_UP,
		Use_EXP_UP,
		Use_COST_UP,
		Max
	}
}
