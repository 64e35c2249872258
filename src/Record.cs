/*
 * Keeps the record of the last played battle and turns it into display strings, and also provides
 * a small reward-item list. A caller stores one last-played source through one of the
 * setLastPlayed methods, and each of those clears the other four. The caller then calls
 * setRecordData, which reads that source along with DataManager lookups and overwrites every
 * descriptive field in one pass. The read-only properties expose the results. ClearProgress resets
 * the progress flags and the sources between battles. daReward is a separate, lazily created list
 * of ItemDetail entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Ionic.Zlib;

public class daRecord
{
	/// <summary>
	/// getCurrentCategory indexes this array by the integer value of RecordCategory, so the entries
	/// must follow the enum order. Sixteen names are listed.
	/// </summary>
	public string[] CategoryName = new string[]
	{
		"main",
		"side",
		"chain",
		"event",
        "raid",
        "cover",
        "conquest",
        "casino",
        "totalwar",
        "chara",
        "challenge",
        "monthly",
        "dayofweek",
        "free",
        "root",
        "uzu"
	};

	public bool isStarted;					//バトル進行中。
	public bool isCanceled;					//進行中バトルを終了。
	public PostType postType;				//キャンペーン。

	private QuestDigest _lastPlayedQuest;		//最終プレイクエストの情報
	private RaidInfo _lastPlayedRaidInfo;		//最終プレイレイドの情報
	private ConquestParam _lastPlayedConquestInfo;		//最終プレイ討伐戦の情報
	private TotalWarTargetInfo _lastPlayedTotalWarTargetInfo;	//最終プレイ総力戦の情報
	private UzuSelectedInfo _lastPlayedUzu;
	private string[] _lastPlayedMemberName;		//パーティ情報
	private RecordCategory _category;			//カテゴリ
	private string _name;						//クエスト名
	private int _score;							//最終プレイスコア
	private string _title;						//クエスト名(頭) 例：メインストーリー 某クエストの場合に「チャプター」など入れる
	private string _area;						//クエストの地名
	private string _number;						//クエスト連番
	private bool _win;							//勝利フラグ
	private bool _useItem;						//アイテム使用フラグ
	private int _continueCnt;					//コンテニュー回数
	private string _hasDrama;					//ドラマ有り
	private string _comboNum;                   //コンボ回数
	private string _blockName;                  //討伐戦ブロック名
	private string _attackType;					//全力攻撃
	private string _conquestRetry;				//再戦ボーナス
	private string _difficultText;				//総力戦難易度表記
	private string _reachedWave;				//到達ウェーブ
	private string _fieldType;					//総力戦/通常戦

	//もろもろ持ってくる
	private RecWrapper _recWrapper;

	//エクスポートコード
	private string _encriptedExid;
	//エクスポートコード暗号化用
	private string _iv;

	/// <summary>
	/// 記録データ
	/// </summary>
	public daRecord ()
	{
		_recWrapper = new RecWrapper ();
		// Running ClearProgress here gives a new record the same starting state as a reset one.
		ClearProgress ();
	}

	/// <summary>
	/// Resets the flags, the score and all five last-played sources. _difficultText, _reachedWave
	/// and _fieldType are not touched here; setRecordData rewrites them together with every other
	/// descriptive field.
	/// </summary>
	public void ClearProgress ()
	{
		// MAX stands for no category, which makes getCurrentCategory return an empty string.
		_category = RecordCategory.MAX;//不定
		isStarted = false;				//バトル進行中フラグ
		isCanceled = false;				//バトル途中キャンセルフラグ
		postType = PostType.Wait;
		_score = 0;
		_lastPlayedQuest = null;		//最終プレイクエスト情報
		_lastPlayedRaidInfo = null;		//最終プレイレイド情報
		_lastPlayedConquestInfo = null;		//最終プレイ討伐戦情報
		_lastPlayedTotalWarTargetInfo = null;//最終プレイ総力戦情報
		_lastPlayedUzu = null;
		//最終プレイクエスト情報(色々)
		_name = string.Empty;
		_score = 0;
		_title = string.Empty;
		_area = string.Empty;
		_number = string.Empty;
		_win = false;
		_useItem = false;
		_continueCnt = 0;
		_comboNum = string.Empty;
		_blockName = string.Empty;
		_attackType = string.Empty;
		_hasDrama = string.Empty;
		_conquestRetry = string.Empty;
		
	}

	public bool isRecordCancel ()
	{
		return isCanceled;
	}

	//エクスポートコード
	public string EncriptedExid {
		get {
			return _encriptedExid;
		}
	}

	/// <summary>
	/// Only stores the given string; nothing in this class encrypts or checks it.
	/// </summary>
	public void setEncriptedExid (string id)
	{
		_encriptedExid = id;
	}
	
	//エクスポートコード暗号化用
	public string InitialVector {
		get {
			return _iv;
		}
	}
	
	public void setInitialVector (string iv)
	{
		_iv = iv;
	}
	
	
	/// <summary>
	/// ロビー引き継ぎフラグ
	/// </summary>
	public bool isBindLobi {
		get {
			return _isBindLobi;
		}
	}
	
	private bool _isBindLobi;
	
	/// <summary>
	/// ロビー引き継ぎフラグの操作
	/// </summary>
	/// <param name="flag"></param>
	public void setBindLobi (bool flag)
	{
		_isBindLobi = flag;
	}
	
	/// <summary>
	/// 現在のカテゴリ文字列
	/// </summary>
	public string getCurrentCategory ()
	{
		// Any category other than MAX is cast straight to an index, so its integer value must be
		// below the 16 entries of CategoryName.
		if (RecordCategoryType != RecordCategory.MAX) {
			return CategoryName [(int)RecordCategoryType];
		}
		return string.Empty;
	}

	//最終プレイ情報

	/// <summary>
	/// 最終プレイクエストの情報
	/// </summary>
	public QuestDigest lastPlayedQuest {
		get {
			return _lastPlayedQuest;
		}
	}
	
	/// <summary>
	/// クエスト情報の設定
	/// </summary>
	/// <param name="quest"></param>
	public void setLastPlayedQuest (QuestDigest quest)
	{
		// Each of the five setters stores its own source and nulls the other four, so at most one
		// source is non-null. setRecordData then takes the branch for that source.
		_lastPlayedQuest = quest;
		_lastPlayedRaidInfo = null;
		_lastPlayedConquestInfo = null;
		_lastPlayedTotalWarTargetInfo = null;
		_lastPlayedUzu = null;
	}
	
	/// <summary>
	/// 最終プレイレイドの情報
	/// </summary>
	public RaidInfo lastPlayedRaid {
		get {
			return _lastPlayedRaidInfo;
		}
	}
	
	/// <summary>
	/// レイド情報の設定
	/// </summary>
	/// <param name="info"></param>
	public void setLastPlayedRaid (RaidInfo info)
	{
		_lastPlayedQuest = null;
		_lastPlayedRaidInfo = info;
		_lastPlayedConquestInfo = null;
		_lastPlayedTotalWarTargetInfo = null;
		_lastPlayedUzu = null;
	}

	/// <summary>
	/// 最終プレイ討伐戦の情報
	/// </summary>
	public ConquestParam lastPlayedConquest {
		get {
			return _lastPlayedConquestInfo;
		}
	}
	
	/// <summary>
	/// 討伐戦情報の設定
	/// </summary>
	/// <param name="info"></param>
	public void setLastPlayedConquest (ConquestParam info)
	{
		_lastPlayedQuest = null;
		_lastPlayedRaidInfo = null;
		_lastPlayedConquestInfo = info;
		_lastPlayedTotalWarTargetInfo = null;
		_lastPlayedUzu = null;
	}

	/// <summary>
	/// 最終プレイ総力戦の情報
	/// </summary>
	public TotalWarTargetInfo lastPlayedTotalWar {
		get {
			return _lastPlayedTotalWarTargetInfo;
		}
	}
	
	/// <summary>
	/// 総力戦情報の設定
	/// </summary>
	/// <param name="info"></param>
	public void setLastPlayedTotalWar (TotalWarTargetInfo info)
	{
		_lastPlayedQuest = null;
		_lastPlayedRaidInfo = null;
		_lastPlayedConquestInfo = null;
		_lastPlayedTotalWarTargetInfo = info;
		_lastPlayedUzu = null;
	}

	/// <summary>
	/// 最終プレイ渦状回廊の情報
	/// </summary>
	public UzuSelectedInfo lastPlayedUzu {
		get {
			return _lastPlayedUzu;
		}
	}
	
	/// <summary>
	/// 渦状回廊情報の設定
	/// </summary>
	/// <param name="info"></param>
	public void setLastPlayedUzu (UzuSelectedInfo info)
	{
		_lastPlayedQuest = null;
		_lastPlayedRaidInfo = null;
		_lastPlayedConquestInfo = null;
		_lastPlayedTotalWarTargetInfo = null;
		_lastPlayedUzu = info;
	}


	/// <summary>
	/// 記録カテゴリのタイプ
	/// </summary>
	public RecordCategory RecordCategoryType {
		get {
			return _category;
		}
	}

	/// <summary>
	/// 記録のクエスト名
	/// </summary>
	public string title {
		get {
			return _title;
		}
	}

	/// <summary>
	/// ストーリーの番号
	/// </summary>
	public string storyNum {
		get {
			return _number;
		}
	}

	/// <summary>
	/// クエスト名
	/// </summary>
	public string questName {
		get {
			return _name;
		}
	}

	/// <summary>
	/// 地名
	/// </summary>
	public string AreaName {
		get {
			return _area;
		}
	}

	/// <summary>
	/// 勝利フラグ
	/// </summary>
	public bool isWin {
		get {
			return _win;
		}
	}

	/// <summary>
	/// アイテム使用フラグ
	/// </summary>
	public bool isUseItem {
		get {
			return _useItem;
		}
	}

	/// <summary>
	/// コンテニュー回数
	/// </summary>
	public int continueCount {
		get {
			return _continueCnt;
		}
	}

	/// <summary>
	/// コンボ数
	/// </summary>
	public string comboNum {
		get {
			return _comboNum;
		}
	}

	/// <summary>
	/// 討伐戦ブロック名
	/// </summary>
	public string blockName {
		get {
			return _blockName;
		}
	}
	
	/// <summary>
	/// 全力攻撃
	/// </summary>
	public string attackType {
		get {
			return _attackType;
		}
	}
	
	/// <summary>
	/// ドラマ
	/// </summary>
	public string hasDrama {
		get {
			return _hasDrama;
		}
	}
	
	/// <summary>
	/// 再戦ボーナス
	/// </summary>
	public string conquestRetry {
		get {
			return _conquestRetry;
		}
	}
	
	/// <summary>
	/// 難易度テキスト
	/// </summary>
	public string difficultText {
		get {
			return _difficultText;
		}
	}
	
	/// <summary>
	/// 到達ウェーブ
	/// </summary>
	public string reachedWave {
		get {
			return _reachedWave;
		}
	}

	/// <summary>
	/// 通常戦/総力戦
	/// </summary>
	public string fieldType {
		get {
			return _fieldType;
		}
	}

	/// <summary>
	/// 記録情報設定
	/// </summary>
	/// <param name="win"></param>	勝利フラグ
	/// <param name="useitem"></param>	アイテム使用フラグ
	/// <param name="continueCnt"></param>	コンテニュー回数
	public void setRecordData (RecordCategory category, bool win, bool useitem, int continueCnt)
	{
		// Builds every display string into locals and assigns all fields at the end, so each call
		// fully replaces the previous record; strings left unset become empty. The category is
		// stored first because the quest branch below reads _category.
		_category = category;
		
		string title = String.Empty;
		string name = String.Empty;
		string number = String.Empty;
		string area = String.Empty;
		string comboString = String.Empty;
		string blockString = String.Empty;
		string attackTypeString = String.Empty;
		string dramaString = String.Empty;
		string conquestRetryString = String.Empty;
		string difficultText = String.Empty;
		string reachedWave = String.Empty;
		string fieldType = String.Empty;

		//クエスト名の取得
		if (_lastPlayedQuest != null) {

			name = _lastPlayedQuest.name;

			// The chapter suffix is added only for plain chaptered quests: no enemy treasure set,
			// not casino, not infinite, and more than one chapter. chapter_step is zero-based, so
			// step 0 appends a dash and 1.
			if (_lastPlayedQuest.eneset_treasure == null &&//エネミー撃破で宝箱取得モード
			    !_lastPlayedQuest.is_casino &&//カジノ
			    !_lastPlayedQuest.is_infinite &&//!!もう存在してない
			    _lastPlayedQuest.chapter_cnt > 1) {//チャプター

				int step = _lastPlayedQuest.chapter_step + 1;
				name += "‐" + step;

			}

			// Cover quests leave area empty; every other category takes the name of the quest's
			// area.
			if (_category != RecordCategory.COVER) {
				//エリア名の取得
				daAreaInfo area_info = DataManager.map.getAreaInfo (_lastPlayedQuest.area_id);
				area = area_info.name;
			}

		} else if (_lastPlayedRaidInfo != null) {

			// Anger raids show the boss name prefixed with 暴走, then /HP and hpMax, plus the combo
			// count. Other raids show the boss name and /Lv with the level.
			if (_lastPlayedRaidInfo.isAnger ()) {
				
				name = "暴走" + _lastPlayedRaidInfo.boss_param.name + "/HP" + _lastPlayedRaidInfo.boss_param.hpMax;
				comboString = _lastPlayedRaidInfo.combo_num + "コンボ";
				
			} else {
				
				name = _lastPlayedRaidInfo.boss_param.name + "/Lv" + _lastPlayedRaidInfo.boss_param.lv;

			}
			
		} else if (_lastPlayedConquestInfo != null) {

			// The conquest title comes from the first subjugation entry, when one exists.
			if (DataManager.gameinfo.subjugation != null && DataManager.gameinfo.subjugation.Length > 0) {
				title = DataManager.gameinfo.subjugation [0].name;
			}
			name = _lastPlayedConquestInfo.name;

		} else if (_lastPlayedTotalWarTargetInfo != null) {
		
			title = "ギルドからの依頼";
			// difficulty indexes these four labels, so it is expected to be 0 to 3. For example, 2
			// gives 上級 for both the name and difficultText.
			string[] difficultText2 = {
				"初級",
				"中級",
				"上級",
				"超上級"
			};	
			name = title + "・" + difficultText2[_lastPlayedTotalWarTargetInfo.difficulty];
			difficultText = difficultText2[_lastPlayedTotalWarTargetInfo.difficulty];
		} else if (_lastPlayedUzu != null)
		{
			// 深淵は他で名前を取得できないので特別な処理として追加する
			UzuMasterData uzuMasterData = DataManager.Uzu.GetUzuMaster(_lastPlayedUzu._uzuId);
			// The boss, the scheduled content and the stage master data are resolved from the
			// selected uzu id, schedule id and stage number.
			UzuMasterContentData masterContentData = DataManager.Uzu.GetMasterContent(_lastPlayedUzu._uzuId, _lastPlayedUzu._scheduleId);
			UzuMasterStage masterStage = masterContentData.GetMasterStage(_lastPlayedUzu._stageNo);

			int bossId = uzuMasterData.boss_id;
			HomeDesc home = DataManager.home.find(_lastPlayedUzu._home);
			charaParameter bossParam = DataManager.chara.get(bossId);
			
			// The asserts only report; the null check below decides whether a name is produced,
			// and name stays empty when either lookup fails.
			DebugUtils.Assert(bossParam != null, "天魔のキャラパラメータが取得できません");
			DebugUtils.Assert(home != null, "深淵の渦の所属情報が取得できません");

			title = "深淵の渦";
			// Stages below 10 always use the df_icon difficulty set. Stages 10 and up use it only
			// when df_icon is positive; otherwise name stays empty. When the set has no word, the
			// stage number is shown instead, so stage 3 gives /ステージ3/.
			if (bossParam != null && home != null)
			{
				//外の階の設定は特別な物がある
				//（master_data_uzu_stageのdf_iconが無いのは通常こちらのステージ情報の見方）
				if (10 > _lastPlayedUzu._stageNo)
				{
					var difficult = daUzu.GetBossDifficultSet(masterStage.df_icon);
					if (difficult._word.Length > 0)
					{
						name = bossParam.title + bossParam.name + "/" + difficult._word + "/所属:" + home.name;
					}
					else
					{
						name = bossParam.title + bossParam.name + "/" + "ステージ" + _lastPlayedUzu._stageNo + "/" + "所属:" + home.name;
					}
				}
				// うちの階はdficonの数値の設定がある
				else if ( 0 < masterStage.df_icon)
				{
					var difficult = daUzu.GetBossDifficultSet(masterStage.df_icon);
					if (difficult._word.Length > 0)
					{
						name = bossParam.title + bossParam.name + "/" + difficult._word + "/所属:" + home.name;
					}
					else
					{
						name = bossParam.title + bossParam.name + "/" + "ステージ" + _lastPlayedUzu._stageNo + "/" + "所属:" + home.name;
					}
				}
			}
		}
		// The drama flag is read from the battle manager, not from the last-played source, so it
		// applies to any category.
		if (DataManager.battle.hasDramaForRecord) {
			dramaString = "ドラマあり";
		} 
		
		// Marked 総力戦 in three cases: the quest's current step has a positive field_type
		// (stepCurrent is bounds-checked first), a total war source exists, or the conquest has
		// field_type 1. The last two checks go through DataManager.record rather than this
		// instance's fields.
		if ((_lastPlayedQuest != null && _lastPlayedQuest.field_type != null && _lastPlayedQuest.stepCurrent < _lastPlayedQuest.field_type.Length && _lastPlayedQuest.field_type[_lastPlayedQuest.stepCurrent] > 0)
		    || DataManager.record.lastPlayedTotalWar != null || (DataManager.record.lastPlayedConquest != null && DataManager.record.lastPlayedConquest.field_type == 1)) {
		
			fieldType = "総力戦";
		
		}

		// 各カテゴリーごとの処理
		switch (_category) {

			// Indexes 0 to 9 give part 1; for example, index 2 with step 0 gives 1部/3章1話. Index 10
			// and above switch to part 2 with the chapter taken modulo 10; for example, index 12
			// with step 1 gives 2部/3章/2話.
			case RecordCategory.MAIN_STORY:
				if(_lastPlayedQuest != null){
					EpisodeDesc description = DataManager.episode.getEpisodeDesc(_lastPlayedQuest.quest_id);
					if(description != null && 0 <= description.index){
						title = "1部/";

						int intval = description.index + 1;
						title += intval + "章";

						if(description.index >= 10){
							title = "2部/";
							title += intval % 10 + "章/";
						}
						int val = description.step + 1;
						title += val + "話";
					}
				}
				break;
				
			case RecordCategory.SIDE_STORY:

				if ( _lastPlayedQuest != null ) {

					// Side stories take the title from the episode info and the number from the
					// side-story number followed by 話. The title is empty when no info is found.
					EpisodeInfo info = DataManager.episode.getSideStoryEpisodeInfo( _lastPlayedQuest.quest_id );
					if ( info != null ) {
					
						title = info.name;
						number = DataManager.episode.getSideStoryNumber( _lastPlayedQuest.quest_id ).ToString();
						number += "話";
					
					} else {
					
						title = string.Empty;
					
					}

				}

				break;

			case RecordCategory.CHAIN_STORY:

				if ( _lastPlayedQuest != null ) {

					// Chain stories build the title and number the same way, but from the campaign
					// episode lookups.
					EpisodeInfo info = DataManager.episode.getCampaginEpisodeInfo( _lastPlayedQuest.quest_id );
					title = info.name;

					number = DataManager.episode.getCampaginEpisodeNumber( _lastPlayedQuest.quest_id ).ToString();
					number += "話";

				}

				break;
				
			case RecordCategory.EVENT_QUEST:

				break;

			case RecordCategory.RAID:

				// The raid title comes from the current raid info. 全力攻撃 is added when the raid
				// manager reports full power.
				if ( DataManager.gameinfo.raid != null ) {
				
					title = DataManager.gameinfo.raid.name;
					if (DataManager.raid.isFullPower ())
					{
						attackTypeString = "全力攻撃";
					}
				
				}

				break;

			case RecordCategory.COVER:
				if ( DataManager.gameinfo.cover != null ) {

					title = DataManager.gameinfo.cover.name;

				}

				break;
				
			case RecordCategory.CONQUEST:

				// An expedition count of 4 gives 第4次討伐, and the block title is looked up for the
				// same count. The retry bonus text needs retry_mana on the first subjugation entry
				// and a positive turn on the conquest source.
				number = "第" + DataManager.conquest.data.expedition_cnt + "次討伐";
				blockString = DataManager.conquest.getCurrentBlock(DataManager.conquest.data.expedition_cnt).title;
				if (DataManager.conquest.fullAttack == 1)
				{
					attackTypeString = "全力攻撃";
				}
				if (DataManager.gameinfo.subjugation [0] != null && DataManager.gameinfo.subjugation[0].retry_mana && _lastPlayedConquestInfo.turn > 0)
				{
					conquestRetryString = "再戦ボーナス";
				}
				break;

			case RecordCategory.CASINO:

				// Roulette results 1, 2 and 3 map to GOLD, SILVER and BRONZE; any other value
				// leaves the title empty.
				if ( DataManager.casino.time_attack.getResultRouletteType () == 1 ) {
				
					title = "GOLD";
				
				} else if ( DataManager.casino.time_attack.getResultRouletteType () == 2 ) {
				
					title = "SILVER";
				
				} else if ( DataManager.casino.time_attack.getResultRouletteType () == 3 ) {

					title = "BRONZE";

				}

				break;
				
			case RecordCategory.TOTAL_WAR:

				break;

			case RecordCategory.UZU:

				break;
				
			case RecordCategory.CHARA_QUEST:

				{
					// The title is the name of the character found through the id of the quest's
					// episode description.
					EpisodeDesc description = DataManager.episode.getEpisodeDesc( _lastPlayedQuest.quest_id );					
					int chara_id = description.id;
					charaParameter _chara = DataManager.chara.get( chara_id );
					title = _chara.name;
				}

				break;

			case RecordCategory.CHALLENGE_QUEST:
					//名前の頭部とウェーブ数
				if(_lastPlayedQuest != null){
					// Lost runs show the wave before the current one, floored at 0, while wins
					// show the full count. Losing on wave 3 of 5 gives 2/5, and winning gives 5/5.
					int val = DataManager.battle._BattleWave.Value - 1;
					
					if ( val <= 0 ) {
						val = 0;
					}
					
					if(win){
						val = _lastPlayedQuest.wave_cnt;
					} 
					
					reachedWave = val.ToString();
					reachedWave +="/" + _lastPlayedQuest.wave_cnt;		
				}
                break;

            case RecordCategory.MONTHLY_QUEST:
                    //まんすりー
                    {
                        // The last four digits of quest_id hold the year and month. For example,
                        // 12403 gives 2403, so year 24 and month 3, and the title 24年3月号.
                        int QuestId = _lastPlayedQuest.quest_id % 10000;
                        int Year = QuestId / 100;
                        int Month = QuestId % 100;
                        title = Year + "年" + Month + "月号";
                    }
                break;

            case RecordCategory.DAY_OF_THE_WEEK_QUEST:
                    //ゾディアック
                break;
            case RecordCategory.FREE_QUEST:
                    //はんじゅく
                break;
            case RecordCategory.ROOT_QUEST:
                    //ルートクロニクル
                break;
			case RecordCategory.MAX:

				break;
		}

		//クエスト名
		_name = name;

		//クエスト名の頭部
		_title = title;

		//勝利判定
		_win = win;
		
		//クエスト連番orステージ名
		_number = number;

		//エリア
		_area = area;

		//アイテム使用数
		_useItem = useitem;

		//コンティニュー数
		_continueCnt = continueCnt;
		
		//全力攻撃
		_attackType = attackTypeString;
		
		//ドラマ
		_hasDrama = dramaString;
		
		//再戦ボーナス
		_conquestRetry = conquestRetryString;
		
		//コンボ数
		_comboNum = comboString;
		
		//討伐戦ブロック名
		_blockName = blockString;
		
		//到達ウェーブ
		_reachedWave = reachedWave;
		
		//難易度
		_difficultText = difficultText;
		
		//総力戦か否か
		_fieldType = fieldType;
	}

	public void createRecordData ()
	{
	}

	/// <summary>
	/// 記録(プレイキャラクター)
	/// </summary>
	public string[] lastPlayedMemberName {
		get {
			return _lastPlayedMemberName;
		}
	}

	/// <summary>
	/// プレイしたキャラクターのパーティを記録する
	/// </summary>
	/// <param name="member"></param>
	public void setLastPlayedMemberName (List<CharaBehavior> member)
	{

		// The array is sized to the party, and an entry stays null when its character parameter is
		// not found. Characters whose id or source id is 7015 are shown by name alone; all others
		// get their title prefixed.
		_lastPlayedMemberName = new string[member.Count];

		for (int i = 0; i < member.Count; i++) {
			charaParameter parameter = DataManager.chara.get (member [i]._param.cid);

			if (parameter != null) {
				if (member [i]._param.cid == 7015 || DataManager.chara.getSrcCharaId(member [i]._param.cid) == 7015) {
					_lastPlayedMemberName [i] = parameter.name;
				} else {
					_lastPlayedMemberName [i] = parameter.title + parameter.name;
				}
			}
		}
	}
    
    /// <summary>
    /// スコア
    /// </summary>
    public int lastPlayedScore
    {
        get
        {
            return _score;
        }
    }
    
    /// <summary>
    /// 最終時のクエストスコア
    /// </summary>
    ///<param name="score"></param>
    public void setScore(int score)
    {
        _score=score;
    }
	
	/// <summary>
	/// Returns the wrapper created in the constructor, so the same instance lives for the whole
	/// record.
	/// </summary>
	public RecWrapper getRecWrapper ()
	{
		return _recWrapper;
	}
}
/// <summary>
/// The list is created on the first call to AddItem, ClearList or GetListCount; GetList returns
/// null before any of those.
/// </summary>
public class daReward
{
    private List<ItemDetail> _itemDetailList;

	public daReward ()
	{
	}

	/// <summary>
	/// リストに追加
	/// </summary>
	/// <param name="item"></param>
	public void AddItem (ItemDetail item)
    {
        if (_itemDetailList == null)
        {
            _itemDetailList=new List<ItemDetail>();
        }
        _itemDetailList.Add(item);
    }
    public  List<ItemDetail> GetList()
    {
        return _itemDetailList;
    }
    public  void ClearList()
    {
        if(_itemDetailList==null)
        {
            _itemDetailList=new List<ItemDetail>();
        }
        _itemDetailList.Clear();
    }
    public int GetListCount()
    {
        if (_itemDetailList == null)
        {
            _itemDetailList=new List<ItemDetail>();
        }
        return _itemDetailList.Count;
    }
}
