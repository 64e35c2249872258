// The start: does the Unity player's part on the engine stand-in. It starts the game server
// stand-in, gives the engine the table of scene names to the sequence components that root them,
// makes the game's boot object (AppInit) and runs frames in real time, printing each sequence
// change. It also does the person's part: now and then it taps what the screen waits for. Usage: Player [frames] [sequence to stop at]
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Player
{
    // Each sequence name that the game passes to ChangeSequence, to the class that runs it (and
    // the scene's managers on the same root, separated by spaces).
    public static readonly string[,] Scenes =
    {
        { "Title", "SeqTitle" }, { "TitleTop", "SeqTitle" }, { "Intro", "SeqIntro" }, { "Map", "SeqMap" },
        { "Party", "SeqParty" }, { "Compose", "SeqCompose" }, { "ComposeResult", "SeqComposeResult" },
        { "Lottery", "SeqLottery" }, { "Shop", "SeqShop" }, { "Present", "SeqPresent" }, { "Reward", "SeqReward" },
        { "MultiReward", "SeqMultiReward" }, { "UzuReward", "SeqUzuReward" }, { "Option", "SeqOption" },
        { "Friend", "SeqFriend" }, { "Alchemy", "SeqAlchemy" }, { "Blacksmith", "SeqBlacksmith" }, { "Event", "SeqEvent" },
        { "SearchMaterial", "SeqSearchMaterial" }, { "CasinoRoot", "SeqCasino" }, { "SelectBattle", "SelectBattle" },
        { "CasinoRace", "RaceInterfaceCtrl" }, { "HighAndLow", "" },
        { "Battle", "SeqBattle BattleManager PlayerManager EnemyManager GroundManager BattleEffectManager InterfaceManager CharaTexManager" },
        { "Battle6", "SeqBattle BattleManager PlayerManager EnemyManager GroundManager BattleEffectManager InterfaceManager CharaTexManager" },
    };

    // The scene's other objects that the game's code depends on: scene name, object name, the
    // classes it carries (separated by spaces).
    public static readonly string[,] SceneObjects =
    {
        { "Party", "UI_Root", "UIRoot" }, { "Compose", "UI_Root", "UIRoot" }, { "SearchMaterial", "UI_Root", "UIRoot" },
        { "Option", "UI_Root", "UIRoot" }, { "Reward", "UI_Root", "UIRoot" },
        { "Map", "MapTextureManager", "MapTextureManager" }, { "Map", "MapBase_Root", "UIRoot NGUIRootCustom" },
        { "CasinoRace", "CasinoManager", "CasinoRaceManager" }, { "CasinoRace", "Main Camera", "Camera CameraManager" },
        { "CasinoRace", "GroundManager", "GroundManager" },
        { "HighAndLow", "CasinoManager", "CasinoHighAndLowManager" },
        { "Battle", "Main Camera", "Camera CameraManager" }, { "Battle6", "Main Camera", "Camera CameraManager" },
    };

    // The settings that the scenes and prefabs hold and the game's code depends on, one a line: what
    // carries it (a class: each of its components made from scene or prefab data; or a prefab's path),
    // the setting (a member path from the component: fields, properties, array indices, a component
    // of an object by its class, an array's Length; a prefab's child or component), the value (text, a
    // number, an enum's name, true/false; for a texture, its Resources path; for an object, the class
    // whose object at or above the component carries it, or a member path from its component, else a
    // new child carrying it; for a clip's events, the functions it calls at its end).
    public static readonly string[,] Settings =
    {
        { "PanelOption", "_nullPanels.Length", "OptionType.Max" },
        { "PanelOption", "_objMenus.Length", "OptionType.Max" },
        { "PanelOption", "_menuFrame.Length", "OptionType.Max" },
        { "BookController", "animation.clip.events", "SetReadyFlg" },
        { "EventPlayer", "_nullCharacter.Length", "3" },
        { "EventPlayer", "_charaSprite.Length", "3" },
        { "PanelCoinShop", "_panelTweener.eventReceiver", "PanelCoinShop" },
        { "PanelCoinShop", "_panelTweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelWebDialog", "_panelTweener.eventReceiver", "PanelWebDialog" },
        { "PanelWebDialog", "_panelTweener.callWhenFinished", "TweenEventReceiver" },
        { "LandmarkIcon", "_questNum.cachedTransform.parent", "LandmarkIcon._nullCounter" },
        { "FilterButtonList", "_grid.maxPerLine", "3" },
        { "PanelFriendNotice", "gameObject.active", "false" },
        { "PanelFriendNotice", "UITweener.eventReceiver", "PanelFriendNotice" },
        { "PanelFriendNotice", "UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelFriendSearch", "UITweener.eventReceiver", "PanelFriendSearch" },
        { "PanelFriendSearch", "UITweener.callWhenFinished", "TweenEventReceiver" },
        { "ArcanaMenuWindow", "_items.2._discriminantValue", "Sell" },
        { "2D/Prefab/NetEvent/Button_ConquestIcon2", "component", "ConquestIcon" },
        { "2D/Prefab/Scenario/PanelMainStory", "component", "PanelMainStory" },
        { "2D/Prefab/NetEvent/Button_BossIcon", "component", "RaidBossIcon" },
        { "2D/Prefab/Map/TopBanner_SimpleTex", "component", "TopBannerItem" },
        { "2D/Prefab/Map/TopBanner_Common", "component", "TopBannerChain" },
        { "2D/Prefab/NetEvent/TopBanner_Conquest", "component", "TopBannerConquest" },
        { "2D/Prefab/NetEvent/TopBanner_ExpUp", "component", "TopBannerExpUp" },
        { "2D/Prefab/NetEvent/Button_BossIcon_Home", "component", "TopBannerItem" },
        { "2D/Prefab/NetEvent/Button_BossIcon_Home", "component", "RaidBossIcon" },
        { "2D/Prefab/NetEvent/TotalWarBannerItem", "component", "TotalWarBannerItem" },
        { "2D/Prefab/Shop/Panel_DrumRoll_AgeSelect", "child", "DrumRoot01" },
        { "2D/Prefab/Shop/Panel_DrumRoll_AgeSelect", "child", "DrumRoot02" },
        { "PanelCommonDialog", "_nullPanel.UITweener.eventReceiver", "PanelCommonDialog" },
        { "PanelCommonDialog", "_nullPanel.UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelAgeAttestation", "_nullPanel.UITweener.eventReceiver", "PanelAgeAttestation" },
        { "PanelAgeAttestation", "_nullPanel.UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelSearchMaterial", "_tween.eventReceiver", "PanelSearchMaterial" },
        { "PanelSearchMaterial", "_tween.callWhenFinished", "FinishTweenList" },
        { "PanelSearchMaterial", "_baloon.eventReceiver", "PanelSearchMaterial" },
        { "PanelSearchMaterial", "_baloon.callWhenFinished", "FinishTweenBaloon" },
        { "PanelSearchDetail", "_tween.eventReceiver", "PanelSearchDetail" },
        { "PanelSearchDetail", "_tween.callWhenFinished", "FinishTween" },
        { "PanelCardList", "_tweenChara.eventReceiver", "PanelCardList" },
        { "PanelCardList", "_tweenChara.callWhenFinished", "TweenReceiverCardList" },
        { "PanelRaidBossWindow", "_tweener.eventReceiver", "PanelRaidBossWindow" },
        { "PanelRaidBossWindow", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelRecoverSelect", "_nullWindow.TweenScale.eventReceiver", "PanelRecoverSelect" },
        { "PanelRecoverSelect", "_nullWindow.TweenScale.callWhenFinished", "TweenEventReceiver" },
        { "PanelQuickInfo", "_panelMission.Length", "InfoType.PlayerData" },
        { "PanelQuickInfo", "_panelMission.0", "PanelMissionNormal" },
        { "PanelQuickInfo", "_panelMission.1", "PanelMissionEvent" },
        { "PanelQuickInfo", "_tweenPanel.eventReceiver", "PanelQuickInfo" },
        { "PanelQuickInfo", "_tweenPanel.callWhenFinished", "TweenEventReceiver" },
        { "MissionListItem", "_itemRoot.eventReceiver", "MissionListItem" },
        { "MissionListItem", "_itemRoot.callWhenFinished", "TweenRootEnd" },
        { "MissionListItem", "_dummyObj.TweenScale.eventReceiver", "MissionListItem" },
        { "MissionListItem", "_dummyObj.TweenScale.callWhenFinished", "TweenDummyEnd" },
        { "PanelConquestHome", "_tweener.eventReceiver", "PanelConquestHome" },
        { "PanelConquestHome", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelConquestWindow", "_tweener.eventReceiver", "PanelConquestWindow" },
        { "PanelConquestWindow", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelConquestStageSelect", "_tweener.eventReceiver", "PanelConquestStageSelect" },
        { "PanelConquestStageSelect", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelConquestTurnEnd", "_tweener.eventReceiver", "PanelConquestTurnEnd" },
        { "PanelConquestTurnEnd", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelUzuOpenInfo", "_tweener.eventReceiver", "PanelUzuOpenInfo" },
        { "PanelUzuOpenInfo", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "SearchCheckWindow", "_tween.eventReceiver", "SearchCheckWindow" },
        { "SearchCheckWindow", "_tween.callWhenFinished", "FinishTween" },
        { "PanelUzuQuestList", "_gridTween.eventReceiver", "PanelUzuQuestList" },
        { "PanelUzuQuestList", "_gridTween.callWhenFinished", "TweenMoveFinish" },
        { "PanelTotalWarTargetDetailList", "_tweener.eventReceiver", "PanelTotalWarTargetDetailList" },
        { "PanelTotalWarTargetDetailList", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelConquestList", "_tweener.eventReceiver", "PanelConquestList" },
        { "PanelConquestList", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelTeacherOpenInfo", "_tweener.eventReceiver", "PanelTeacherOpenInfo" },
        { "PanelTeacherOpenInfo", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelStudentProgress", "_tweener.eventReceiver", "PanelStudentProgress" },
        { "PanelStudentProgress", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelGetAlcanaCoin", "_tweener.eventReceiver", "PanelGetAlcanaCoin" },
        { "PanelGetAlcanaCoin", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelConfirmTeacherRegist", "_tweener.eventReceiver", "PanelConfirmTeacherRegist" },
        { "PanelConfirmTeacherRegist", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelFriendManage", "UITweener.eventReceiver", "PanelFriendManage" },
        { "PanelFriendManage", "UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelTeacherRegist", "TweenPosition.eventReceiver", "PanelTeacherRegist" },
        { "PanelTeacherRegist", "TweenPosition.callWhenFinished", "TweenEventReceiver" },
        { "PanelSearchTeacher", "TweenPosition.eventReceiver", "PanelSearchTeacher" },
        { "PanelSearchTeacher", "TweenPosition.callWhenFinished", "TweenEventReceiver" },
        { "PanelTeacherInfo", "TweenPosition.eventReceiver", "PanelTeacherInfo" },
        { "PanelTeacherInfo", "TweenPosition.callWhenFinished", "TweenEventReceiver" },
        { "PanelSelectTeacher", "_tweener.eventReceiver", "PanelSelectTeacher" },
        { "PanelSelectTeacher", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelRequestTeacher", "_tweener.eventReceiver", "PanelRequestTeacher" },
        { "PanelRequestTeacher", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelStudentOpenInfo", "_tweener.eventReceiver", "PanelStudentOpenInfo" },
        { "PanelStudentOpenInfo", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelLostStudent", "_tweener.eventReceiver", "PanelLostStudent" },
        { "PanelLostStudent", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelGetStudent", "_tweener.eventReceiver", "PanelGetStudent" },
        { "PanelGetStudent", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelStudentAchievementT", "_tweener.eventReceiver", "PanelStudentAchievementT" },
        { "PanelStudentAchievementT", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelStudentAchievementS", "_tweener.eventReceiver", "PanelStudentAchievementS" },
        { "PanelStudentAchievementS", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelReleaseConnection01", "_tweener.eventReceiver", "PanelReleaseConnection01" },
        { "PanelReleaseConnection01", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelReleaseConnection02", "_tweener.eventReceiver", "PanelReleaseConnection02" },
        { "PanelReleaseConnection02", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelDiscHisReward", "_tweener.eventReceiver", "PanelDiscHisReward" },
        { "PanelDiscHisReward", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelTeacherNotLogin", "_tweener.eventReceiver", "PanelTeacherNotLogin" },
        { "PanelTeacherNotLogin", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelGetRewaradItem", "_tweener.eventReceiver", "PanelGetRewaradItem" },
        { "PanelGetRewaradItem", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelLoginBonus", "_tweener.eventReceiver", "PanelLoginBonus" },
        { "PanelLoginBonus", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelEventLoginBonus", "_tweener.eventReceiver", "PanelEventLoginBonus" },
        { "PanelEventLoginBonus", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelReturnLoginBonus", "_tweener.eventReceiver", "PanelReturnLoginBonus" },
        { "PanelReturnLoginBonus", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelMissionInfo", "_tweener.eventReceiver", "PanelMissionInfo" },
        { "PanelMissionInfo", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelCardNumOver", "_tweener.eventReceiver", "PanelCardNumOver" },
        { "PanelCardNumOver", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelTotalWarCutIn", "_tweener.eventReceiver", "PanelTotalWarCutIn" },
        { "PanelTotalWarCutIn", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelCoopRaidCutIn", "_tweener.eventReceiver", "PanelCoopRaidCutIn" },
        { "PanelCoopRaidCutIn", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelCoopRaidFirstWindow", "_tweener.eventReceiver", "PanelCoopRaidFirstWindow" },
        { "PanelCoopRaidFirstWindow", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelCoopRaidPlayEnd", "_tweener.eventReceiver", "PanelCoopRaidPlayEnd" },
        { "PanelCoopRaidPlayEnd", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelCoopRaidResult", "_tweener.eventReceiver", "PanelCoopRaidResult" },
        { "PanelCoopRaidResult", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelStrengthItemSelect", "_nullWindow.TweenPosition.eventReceiver", "PanelStrengthItemSelect" },
        { "PanelStrengthItemSelect", "_nullWindow.TweenPosition.callWhenFinished", "TweenEventReceiver" },
        { "ExpUpWindow", "_tween.eventReceiver", "ExpUpWindow" },
        { "ExpUpWindow", "_tween.callWhenFinished", "FinishTween" },
        { "SystemWindow", "_tweenPanel.eventReceiver", "SystemWindow" },
        { "SystemWindow", "_tweenPanel.callWhenFinished", "TweenEventReceiver" },
        { "PanelAgreement", "_tweenPanel.eventReceiver", "PanelAgreement" },
        { "PanelAgreement", "_tweenPanel.callWhenFinished", "TweenEventReceiver" },
        { "PanelTransAccount", "_tweenPanel.eventReceiver", "PanelTransAccount" },
        { "PanelTransAccount", "_tweenPanel.callWhenFinished", "TweenEventReceiver" },
        { "PanelWorldList", "_springBook.eventReceiver", "PanelWorldList" },
        { "PanelWorldList", "_springBook.callWhenFinished", "FinishSpringBook" },
        { "PanelWorldList", "_tweenDetail.0.eventReceiver", "PanelWorldList" },
        { "PanelWorldList", "_tweenDetail.0.callWhenFinished", "TweenListTop" },
        { "PanelWorldList", "_tweenDetail.1.eventReceiver", "PanelWorldList" },
        { "PanelWorldList", "_tweenDetail.1.callWhenFinished", "TweenListItem" },
        { "PanelWorldList", "_tweenDetail.2.eventReceiver", "PanelWorldList" },
        { "PanelWorldList", "_tweenDetail.2.callWhenFinished", "TweenListBtm" },
        { "TopBannerChain", "_tweener.eventReceiver", "TopBannerChain" },
        { "TopBannerChain", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelMissionHelp", "_tweenPilica.eventReceiver", "PanelMissionHelp" },
        { "PanelMissionHelp", "_tweenPilica.callWhenFinished", "EndTweenPilica" },
        { "PanelMissionHelp", "_tweenDialog.eventReceiver", "PanelMissionHelp" },
        { "PanelMissionHelp", "_tweenDialog.callWhenFinished", "EndTweenDialog" },
        { "PanelHelperSelect", "_tweener.eventReceiver", "PanelHelperSelect" },
        { "PanelHelperSelect", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelPartyCheck", "_tweener.eventReceiver", "PanelPartyCheck" },
        { "PanelPartyCheck", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelSPGuestCutIn", "_tweenBaloon.eventReceiver", "PanelSPGuestCutIn" },
        { "PanelSPGuestCutIn", "_tweenBaloon.callWhenFinished", "FinishTweenBaloon" },
        { "PanelRecordSetting", "_nullPanel.UITweener.eventReceiver", "PanelRecordSetting" },
        { "PanelRecordSetting", "_nullPanel.UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelTotalWarTargetSelect", "_SelTargetBoard.TweenPosition.eventReceiver", "PanelTotalWarTargetSelect" },
        { "PanelTotalWarTargetSelect", "_SelTargetBoard.TweenPosition.callWhenFinished", "OnBoardIn" },
        { "PanelUzuProgressWindow", "_windowTweenScale.eventReceiver", "PanelUzuProgressWindow" },
        { "PanelUzuProgressWindow", "_windowTweenScale.callWhenFinished", "TweenScaleFinish" },
        { "PanelCasinoList", "_tween.eventReceiver", "PanelCasinoList" },
        { "PanelCasinoList", "_tween.callWhenFinished", "TweenEventReceiver" },
        { "CasinoMenuTop", "_tween.eventReceiver", "CasinoMenuTop" },
        { "CasinoMenuTop", "_tween.callWhenFinished", "FinishTween" },
        { "CasinoCard", "_cardBackAnimation.eventReceiver", "CasinoCard" },
        { "CasinoCard", "_cardBackAnimation.callWhenFinished", "FinishCardBackAnimation" },
        { "CasinoCard", "_cardAnimation.eventReceiver", "CasinoCard" },
        { "CasinoCard", "_cardAnimation.callWhenFinished", "FinishCardAnimation" },
        { "PanelCoinGet", "_tweener.eventReceiver", "PanelCoinGet" },
        { "PanelCoinGet", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelSearchRewardWindow", "_tweener.eventReceiver", "PanelSearchRewardWindow" },
        { "PanelSearchRewardWindow", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelMaterialArchive", "_tweener.eventReceiver", "PanelMaterialArchive" },
        { "PanelMaterialArchive", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelMaterialFilter", "_tweener.eventReceiver", "PanelMaterialFilter" },
        { "PanelMaterialFilter", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelSelectNormalMaterial", "_tweener.eventReceiver", "PanelSelectNormalMaterial" },
        { "PanelSelectNormalMaterial", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "CharacterMessage", "_tweenerA.eventReceiver", "CharacterMessage" },
        { "CharacterMessage", "_tweenerA.callWhenFinished", "TweenEventReceiver" },
        { "PanelAlchemyFilterSelect", "_tweener.eventReceiver", "PanelAlchemyFilterSelect" },
        { "PanelAlchemyFilterSelect", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "ArcanaMenuWindow", "_tweenScale.eventReceiver", "ArcanaMenuWindow" },
        { "ArcanaMenuWindow", "_tweenScale.callWhenFinished", "TweenEventFinished" },
        { "PanelPartyList", "_tweenParty.eventReceiver", "PanelPartyList" },
        { "PanelPartyList", "_tweenParty.callWhenFinished", "TweenReceiverPartyList" },
        { "PanelPartyMenu", "_tweens.0.eventReceiver", "PanelPartyMenu" },
        { "PanelPartyMenu", "_tweens.0.callWhenFinished", "FinishTopTween" },
        { "PanelPartyMenu", "_tweens.1.eventReceiver", "PanelPartyMenu" },
        { "PanelPartyMenu", "_tweens.1.callWhenFinished", "FinishRenameTween" },
        { "PanelPartyMenu", "_tweens.2.eventReceiver", "PanelPartyMenu" },
        { "PanelPartyMenu", "_tweens.2.callWhenFinished", "FinishResetTween" },
        { "PanelPartyMenu", "_tweens.3.eventReceiver", "PanelPartyMenu" },
        { "PanelPartyMenu", "_tweens.3.callWhenFinished", "FinishCopyTween" },
        { "PanelRenameParty", "_tweener.eventReceiver", "PanelRenameParty" },
        { "PanelRenameParty", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelAutoParty", "_tweener.eventReceiver", "PanelAutoParty" },
        { "PanelAutoParty", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelUseItemDialog", "_nullPanel.UITweener.eventReceiver", "PanelUseItemDialog" },
        { "PanelUseItemDialog", "_nullPanel.UITweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelSupporterSelect", "_tweenBaseAbi.eventReceiver", "PanelSupporterSelect" },
        { "PanelSupporterSelect", "_tweenBaseAbi.callWhenFinished", "TweenAbiEnd" },
        { "PanelPresentFilter", "_tweener.eventReceiver", "PanelPresentFilter" },
        { "PanelPresentFilter", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "PanelGetCardList", "_tweenPos.eventReceiver", "PanelGetCardList" },
        { "PanelGetCardList", "_tweenPos.callWhenFinished", "FinishTween" },
        { "PanelCardListReward", "_tweenChara.eventReceiver", "PanelCardListReward" },
        { "PanelCardListReward", "_tweenChara.callWhenFinished", "TweenReceiverCardList" },
        { "CharaInfo", "_nullCharaCard.TweenPosition.eventReceiver", "CharaInfo" },
        { "CharaInfo", "_nullCharaCard.TweenPosition.callWhenFinished", "TweenFinishCardZoom" },
        { "CharaInfoSub", "_tweener.eventReceiver", "CharaInfoSub" },
        { "CharaInfoSub", "_tweener.callWhenFinished", "TweenEnd" },
        { "WeaponInfo", "_tweener.eventReceiver", "WeaponInfo" },
        { "WeaponInfo", "_tweener.callWhenFinished", "TweenEnd" },
        { "SupporterDetailController", "_tweener.eventReceiver", "SupporterDetailController" },
        { "SupporterDetailController", "_tweener.callWhenFinished", "TweenEnd" },
        { "PanelDramaSelect", "_panelTweener.eventReceiver", "PanelDramaSelect" },
        { "PanelDramaSelect", "_panelTweener.callWhenFinished", "TweenEventReceiver" },
        { "QuestJumpSelectFilter", "_tweener.eventReceiver", "QuestJumpSelectFilter" },
        { "QuestJumpSelectFilter", "_tweener.callWhenFinished", "TweenEventReceiver" },
        { "DrumRoll", "tween.eventReceiver", "DrumRoll" },
        { "DrumRoll", "tween.callWhenFinished", "TweenReceiver" },
        { "SeqPartyTutorial", "_panelPartyList", "SeqParty._panelPartyList" },
        { "SeqPartyTutorial", "_panelCardList", "SeqParty._panelCardList" },
        { "SeqComposeTutorial", "_panelCardList", "SeqCompose._panelCardList" },
        { "CasinoCard", "_cardBack.mainTexture", "2D/Texture/Card/card_reverse_v00_00" },
        { "CasinoCard", "_cardSecret.mainTexture", "2D/Texture/Card/card_reverse_v00_00" },
        { "NormalMaterialListItem", "_labelBonus.Length", "3" },
        { "PanelCreateDirection", "animation.clip.name", "CreateMessage01" },
        { "PanelCreateDirection", "animation.clip.length", "2" },
        { "PanelWeaponStatus", "_labelBonus.Length", "3" },
        { "PanelSearchDetail", "_startButton.gameObject.name", "Btn_Start_1" },
        { "PanelSearchDetail", "_startLongButton.gameObject.name", "Btn_Start_2" },
        { "PanelOption", "_objMenus.0.name", "Button_Menu_0" },
        { "PanelOption", "_objMenus.1.name", "Button_Menu_1" },
        { "PanelOption", "_objMenus.2.name", "Button_Menu_2" },
        { "PanelOption", "_objMenus.3.name", "Button_Menu_3" },
        { "PanelOption", "_objMenus.4.name", "Button_Menu_4" },
        { "PanelOption", "_objMenus.5.name", "Button_Menu_5" },
        { "PanelOption", "_objMenus.6.name", "Button_Menu_6" },
        { "PanelOption", "_objMenus.7.name", "Button_Menu_7" },
        { "PanelOption", "_objMenus.8.name", "Button_Menu_8" },
        { "PanelOption", "_objMenus.9.name", "Button_Menu_9" },
        { "PanelOption", "_objMenus.10.name", "Button_Menu_10" },
        { "PanelOption", "_objMenus.11.name", "Button_Menu_11" },
        { "PanelOption", "_objMenus.12.name", "Button_Menu_12" },
        { "PanelSoundSetting", "_btnPushInfo.1.gameObject.name", "ButtonPushInfo_2" },
        { "PanelSoundSetting", "_btnPushAp.1.gameObject.name", "ButtonPushAp_2" },
        { "PanelSoundSetting", "_btnPushRaid.1.gameObject.name", "ButtonPushRaid_2" },
        { "PanelSoundSetting", "_btnPushSearch.1.gameObject.name", "ButtonPushSearch_2" },
        { "PanelSoundSetting", "_btnPushTeacher.1.gameObject.name", "ButtonPushTeacher_2" },
        { "PanelSoundSetting", "_btnCollaboBGM.1.gameObject.name", "ButtonCollaboBGM_2" },
        { "PanelSoundSetting", "_volBGM.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_volBGM.functionName", "OnBGMSliderChange" },
        { "PanelSoundSetting", "_volSE.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_volSE.functionName", "OnSESliderChange" },
        { "PanelSoundSetting", "_volVoice.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_volVoice.functionName", "OnVoiceSliderChange" },
        { "PanelSoundSetting", "_sliderDramaSpeed.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_sliderDramaSpeed.functionName", "OnDramaSpeedSliderChange" },
        { "PanelSoundSetting", "_sliderBattleSpeed.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_sliderBattleSpeed.functionName", "OnSpeedSliderChange" },
        { "2D/Prefab/Scenario/PanelSideStory", "component", "PanelSideStory" },
        { "2D/Prefab/Scenario/PanelChronicle", "component", "PanelChronicle" },
        { "2D/Prefab/Scenario/PanelCampaign", "component", "PanelCampaign" },
        { "2D/Prefab/Scenario/PanelCharacter", "component", "PanelCharacter" },
        { "2D/Prefab/Scenario/PanelCharacter", "component", "CardResourceManager" },
        { "2D/Prefab/Scenario/PanelEventQuest", "component", "PanelEvent" },
        { "2D/Prefab/Scenario/PanelCollaborationQuest", "component", "PanelCollaboration" },
        { "2D/Prefab/Scenario/PanelCollaboStory", "component", "PanelCollaboStory" },
        { "2D/Prefab/Scenario/PanelFreeQuest", "component", "PanelFree" },
        { "PanelRecordOption", "_btnRecordFunction.0.gameObject.name", "ButtonRecordFunction_1" },
        { "PanelRecordOption", "_btnRecordFunction.1.gameObject.name", "ButtonRecordFunction_2" },
        { "PanelRecordOption", "_btnRecordArea.0.gameObject.name", "ButtonRecordArea_1" },
        { "PanelRecordOption", "_btnRecordArea.1.gameObject.name", "ButtonRecordArea_2" },
        { "PanelRecordOption", "_btnCommentary.0.gameObject.name", "ButtonCommentary_1" },
        { "PanelRecordOption", "_btnCommentary.1.gameObject.name", "ButtonCommentary_2" },
        { "PanelSoundSetting", "_btnChangeSetting.0.UICheckbox.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_btnChangeSetting.0.UICheckbox.functionName", "OnChangeSetting0" },
        { "PanelSoundSetting", "_btnChangeSetting.0.UICheckbox.startsChecked", "false" },
        { "PanelSoundSetting", "_btnChangeSetting.1.UICheckbox.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_btnChangeSetting.1.UICheckbox.functionName", "OnChangeSetting1" },
        { "PanelSoundSetting", "_btnChangeSetting.1.UICheckbox.startsChecked", "false" },
        { "PanelSoundSetting", "_btnChangeSetting.2.UICheckbox.eventReceiver", "PanelSoundSetting" },
        { "PanelSoundSetting", "_btnChangeSetting.2.UICheckbox.functionName", "OnChangeSetting2" },
        { "PanelSoundSetting", "_btnChangeSetting.2.UICheckbox.startsChecked", "false" },
        { "2D/Prefab/Option/Panel_WebPageList", "child", "Button_WebPage_0" },
        { "2D/Prefab/Option/Panel_WebPageList", "child", "Button_WebPage_1" },
        { "2D/Prefab/Option/Panel_WebPageList", "child", "Button_WebPage_2" },
        { "2D/Prefab/Option/Panel_WebPageList", "child", "Button_WebPage_3" },
        { "2D/Prefab/Option/Panel_WebPageList", "child", "Button_WebPage_4" },
        { "PanelWebLinks", "Button_WebPage_0.UIButtonMessage.target", "PanelWebLinks" },
        { "PanelWebLinks", "Button_WebPage_0.UIButtonMessage.functionName", "OnSelectMenu" },
        { "PanelWebLinks", "Button_WebPage_1.UIButtonMessage.target", "PanelWebLinks" },
        { "PanelWebLinks", "Button_WebPage_1.UIButtonMessage.functionName", "OnSelectMenu" },
        { "PanelWebLinks", "Button_WebPage_2.UIButtonMessage.target", "PanelWebLinks" },
        { "PanelWebLinks", "Button_WebPage_2.UIButtonMessage.functionName", "OnSelectMenu" },
        { "PanelWebLinks", "Button_WebPage_3.UIButtonMessage.target", "PanelWebLinks" },
        { "PanelWebLinks", "Button_WebPage_3.UIButtonMessage.functionName", "OnSelectMenu" },
        { "PanelWebLinks", "Button_WebPage_4.UIButtonMessage.target", "PanelWebLinks" },
        { "PanelWebLinks", "Button_WebPage_4.UIButtonMessage.functionName", "OnSelectMenu" },
        { "FooterSubMenu", "_items.0._discriminantValue", "Party" },
        { "FooterSubMenu", "_items.1._discriminantValue", "Sell" },
        { "FooterSubMenu", "_items.2._discriminantValue", "Compose" },
        { "AreaIcon", "_questNum.cachedTransform.parent", "AreaIcon._nullCounter" },
        { "PanelCreateWeapon", "_nullSlot.Length", "3" },
        { "PanelCharaInfo", "_nullSkillButton", "InterfaceManager._panelBattleGUI._skillButton" },
    };

    // The person's part: the taps that the screens wait for, each sent as the message that the
    // tapped button names, to every object of that class. A screen that does not wait ignores it.
    public static readonly string[,] Taps =
    {
        { "SeqTitle", "OnTouchScreen" }, { "PanelAgreement", "Accept" },
    };

    // The Game assembly, found through one of its classes.
    static readonly System.Reflection.Assembly Game = typeof(IntegerComparer).Assembly;

    public static void RegisterScenes()
    {
        for (int i = 0; i < Scenes.GetLength(0); i++)
        {
            // An empty class list, as for HighAndLow, splits to no names and registers the scene
            // with no root classes; a name found in neither the game nor UnityEngine makes GetType
            // throw, so one wrong table entry stops the whole run.
            EngineLoop.RegisterScene(Scenes[i, 0], Types(Scenes[i, 1]));
        }
        for (int i = 0; i < SceneObjects.GetLength(0); i++)
        {
            EngineLoop.RegisterSceneObject(SceneObjects[i, 0], SceneObjects[i, 1], Types(SceneObjects[i, 2]));
        }
        for (int i = 0; i < Settings.GetLength(0); i++)
        {
            EngineLoop.RegisterSetting(Settings[i, 0], Settings[i, 1], Settings[i, 2]);
        }
    }

    // The classes named, separated by spaces, from the game or the engine.
    static Type[] Types(string names)
    {
        return Array.ConvertAll(names.Split(' ', StringSplitOptions.RemoveEmptyEntries), name => Game.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name, true));
    }

    // Makes the boot object and runs frames until the sequence `stopAt` is loaded (true) or the
    // frames run out (false); each loaded sequence is handed to `changed`.
    public static bool Run(int frames, string stopAt, Action<string> changed)
    {
        // Unity's player reads each scene's objects and settings from the built scene and prefab
        // data; here they come from the Scenes, SceneObjects and Settings tables, which are
        // registered before the boot object is made so that any scene the game loads during the
        // run already has its entries.
        RegisterScenes();
        GameObject boot = new GameObject("AppInit");
        boot.AddComponent(Game.GetType("AppInit", true));
        string last = Application.loadedLevelName;
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < frames; i++)
        {
            // Unity's player paces frames by its own display and frame-rate settings; here each
            // frame sleeps off what is left of 16 ms since the last restart. If stepping took 5 ms
            // the loop sleeps 11; if it took 20 ms it sleeps 0. The delta passed on is the time
            // measured since the last restart, never below 1 ms.
            Thread.Sleep(Math.Max(0, 16 - (int)clock.ElapsedMilliseconds));
            float delta = Math.Max(0.001f, (float)clock.Elapsed.TotalSeconds);
            clock.Restart();
            EngineLoop.Step(delta);
            if (i % 30 == 29)
            {
                // Unity's player takes input from the device; here a tap is sent as a message
                // after frames 29, 59, 89 and so on, about every half second at 16 ms a frame. It
                // goes to every object of each class listed in Taps, whether or not that screen
                // waits for it.
                Tap();
            }
            string now = Application.loadedLevelName;
            if (now != last)
            {
                last = now;
                changed(now);
                if (now == stopAt)
                {
                    return true;
                }
            }
        }
        // With no sequence to stop at, a run that uses up its frames counts as done; with one,
        // only reaching that sequence counts, and Main turns the result into exit code 0 or 1.
        return stopAt == null;
    }

    static void Tap()
    {
        for (int i = 0; i < Taps.GetLength(0); i++)
        {
            Type type = Game.GetType(Taps[i, 0]);
            foreach (UnityEngine.Object found in type == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type))
            {
                ((Component)found).SendMessage(Taps[i, 1], SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 3000;
        string stopAt = args.Length > 1 ? args[1] : null;
        using var server = GameServer.Start(GameServer.Port);
        bool done = Run(frames, stopAt, name => Console.WriteLine("Player: sequence " + name));
        return done ? 0 : 1;
    }
}
