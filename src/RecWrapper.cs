/*
 * Wraps the Lobi recording and core bridges for the game: starting, pausing, resuming and stopping
 * video capture, opening the Lobi post and play screens, and tracking whether the player's Lobi
 * account is bound. Posting a battle video calls createMetaData, which reads the last-played
 * battle from DataManager.record and builds a JSON object string by hand. That string goes to the
 * post screen along with the quest name, score and category. Mic and volume settings are applied
 * in StartRecoding before StartCapturing is called. The account binding result arrives later
 * through a handler installed on LobiEventReceiver.
 */
using UnityEngine;
using System;
using Kayac.Lobi.SDK;

public class RecWrapper {
	/// <summary>
	/// Selects what PresentLobiPost posts; only Battle builds metadata and opens the post screen,
	/// while BlackSmith currently does nothing there.
	/// </summary>
	public enum RecordType
	{
		Battle = 0,
		BlackSmith = 1,
		MAX
	}

	public bool IsSupported(){
        return LobiRecBridge.IsSupported();
	}

	/// <summary>
	/// With commentary on, the mic is enabled at full volume and game sound is lowered to 0.1 so
	/// the voice stays audible; with it off, the mic volume is 0 and game sound is at full. The
	/// frame value is passed unchanged to SetCapturePerFrame before capture starts.
	/// </summary>
	public void StartRecoding(bool commentary, int frame)
	{
		LobiRecBridge.SetMicEnable (commentary);
		if (commentary) {
			LobiRecBridge.SetMicVolume(1.0f);
			LobiRecBridge.SetGameSoundVolume (0.1f);
		} else {
			LobiRecBridge.SetMicVolume(0f);
			LobiRecBridge.SetGameSoundVolume (1.0f);
		}
		LobiRecBridge.SetCapturePerFrame (frame);
		LobiRecBridge.StartCapturing();
	}

	public void StopRecoding()
	{
		LobiRecBridge.StopCapturing ();
	}

	/// <summary>
	/// Stops capture and names a GameObject and method for the bridge to report back to when
	/// stopping completes.
	/// </summary>
	public void StopRecoding(string gameObject, string callback)
	{
		LobiRecBridge.StopCapturingWithCallback (gameObject, callback);
	}

	public bool isPause()
	{
		return LobiRecBridge.IsPaused();
	}

	/// <summary>
	/// Checks the paused state first, so calling this again while already paused does nothing;
	/// ResumeRecording has no such check.
	/// </summary>
	public void Pause()
	{
		if (!isPause())
			LobiRecBridge.PauseCapturing();
	}

	public void ResumeRecording()
	{
		LobiRecBridge.ResumeCapturing();
	}

	/// <summary>
	/// Registers the given object name with the fixed callback name
	/// "DismissingPostVideoViewCallback", so the receiving object must define a method with exactly
	/// that name.
	/// </summary>
	public void DismissingPost(string name)
	{
		LobiRecBridge.RegisterDismissingPostVideoViewNotification(name, "DismissingPostVideoViewCallback");
	}

	/// <summary>
	/// For Battle, the title comes from record.questName and the metadata from createMetaData using
	/// the last party member names and the last quest's entry limits. The description is always
	/// empty.
	/// </summary>
	public void PresentLobiPost(RecordType type)
	{
		if (type == RecordType.Battle) {
			QuestDigest quest = DataManager.record.lastPlayedQuest;
			RaidInfo raid = DataManager.record.lastPlayedRaid;
			ConquestParam conquest = DataManager.record.lastPlayedConquest;
			TotalWarTargetInfo totalwar = DataManager.record.lastPlayedTotalWar; 
			UzuSelectedInfo uzu = DataManager.record.lastPlayedUzu;
			string category = DataManager.record.getCurrentCategory();
			
			string metadata = createMetaData(DataManager.record.lastPlayedMemberName, quest, 0, true, true);
			
			LobiRecBridge.PresentLobiPost (DataManager.record.questName, string.Empty, DataManager.record.lastPlayedScore, category,
				                              metadata);
		} else if (type == RecordType.BlackSmith) {
		}
	}

	public void PresentLobiPlay(string userExid, string category, bool letsplay, string metaJson)
	{
        LobiRecBridge.PresentLobiPlay(userExid, category, letsplay, metaJson);
	}

	public void PresentLobiPlay()
	{
        LobiRecBridge.PresentLobiPlay();
	}

	/// <summary>
	/// Opens the play screen with an empty user and category and letsplay false, passing only
	/// {"quest":"&lt;questName&gt;"} as metadata.
	/// </summary>
	public void PresentReference(string questName)
	{
		string metadata = "{";
		metadata += "\"quest\":";
		metadata += "\"" + questName+ "\""; 
		metadata += "}";
		LobiRecBridge.PresentLobiPlay (string.Empty, string.Empty, false, metadata);
	}

	public bool isRecording()
	{
		return LobiRecBridge.IsCapturing ();
	}

	/// <summary>
	/// Builds a JSON object by concatenation, mostly from DataManager.record; each optional key is
	/// added only when its string is non-null and non-empty, and every key after version is written
	/// with a leading comma.
	/// </summary>
	private string createMetaData(string[] memberName, QuestDigest quest, int continueCnt, bool isUseItem, bool isGiveUp)
	{
		string metadata = string.Empty;
		metadata += "{";
		if (AppInit.relVersion.Length > 0) {
			metadata += "\"version\":";
			metadata += "\"Ver" + AppInit.relVersion + "\"";
		}
		if (DataManager.record.title != null && DataManager.record.title.Length > 0) {
			metadata += ",";
			metadata += "\"title\":";
			metadata += "\"" + DataManager.record.title + "\"";
		}
		if (DataManager.record.blockName != null && DataManager.record.blockName.Length > 0) {
			metadata += ",";
			metadata += "\"block\":";
			metadata += "\"" + DataManager.record.blockName + "\"";
		}
		if (DataManager.record.conquestRetry != null && DataManager.record.conquestRetry.Length > 0) {
			metadata += ",";
			metadata += "\"retrybonus\":";
			metadata += "\"" + DataManager.record.conquestRetry + "\"";
		}
		if (DataManager.record.comboNum != null && DataManager.record.comboNum.Length > 0) {
			metadata += ",";
			metadata += "\"combo\":";
			metadata += "\"" + DataManager.record.comboNum + "\"";
		}
		if (DataManager.record.storyNum != null && DataManager.record.storyNum.Length > 0) {
			metadata += ",";
			metadata += "\"number\":";
			metadata += "\"" + DataManager.record.storyNum + "\"";
		}
		if (DataManager.record.difficultText != null && DataManager.record.difficultText.Length > 0) {
			metadata += ",";
			metadata += "\"difficulty\":";
			metadata += "\"" + DataManager.record.difficultText + "\"";
		}
		if (DataManager.record.AreaName != null && DataManager.record.AreaName.Length > 0) {
			metadata += ",";
			metadata += "\"area\":";
			metadata += "\"" + DataManager.record.AreaName + "\"";
		}
		if (DataManager.record.questName != null && DataManager.record.questName.Length > 0) {
			metadata += ",";
			metadata += "\"quest\":";
			metadata += "\"" + DataManager.record.questName + "\""; 
		}
		// Writes the names as a JSON array in order, putting commas between entries but not after
		// the last; for example, {"A","B"} gives "party":["A","B"], and an empty array gives
		// "party":[].
		if (memberName != null) {
			metadata += ",";
			metadata += "\"party\":[";
			for (int i = 0; i < memberName.Length; i++) {
				metadata += "\"" + memberName[i] + "\"";
				if (i < memberName.Length-1) {
					metadata += ",";
				}
			}
			metadata += "]";
		}

		// Builds one "limited" label from the quest's entry restriction: first a category-specific
		// body, then a suffix chosen by the compare type further down.
		if (quest != null && quest.entry_limited != null) {
			metadata += ",";
			string limitedParam = string.Empty;
			if (quest.entry_limited.category == LimitBattleType.cost) {
				limitedParam = "総コスト" + quest.entry_limited.param.border.ToString();
			}
			if (quest.entry_limited.category == LimitBattleType.rarity) {
				// The rarity value is used directly as an index, so index 0 yields an empty name
				// and 5 is the highest entry.
				string[] rarArray = {string.Empty, "N", "HN", "R", "SR", "SSR"};
				limitedParam = "レアリティ" + rarArray[quest.entry_limited.param.rarity];
			}
			if (quest.entry_limited.category == LimitBattleType.job) {
				string[] jobArray = {"戦士","弓使い","魔法使い","僧侶","騎士"};
				// One job names that job. Four jobs name the single missing job out of 0..4; for
				// example, {0,2,3,4} gives jobArray[1]. Two jobs name both, joined by "・". Three
				// jobs name the first two missing jobs, joined by "・".
				if (quest.entry_limited.param.enable_jobs.Length == 1) {
					limitedParam += jobArray[quest.entry_limited.param.enable_jobs[0]];
				}else if (quest.entry_limited.param.enable_jobs.Length == 4) {
					for (int i = 0; i < 5; i++) {
						bool find = false;
						for (int j = 0; j < quest.entry_limited.param.enable_jobs.Length; j++) {
							if (quest.entry_limited.param.enable_jobs[j] == i) {
								find = true;
								break;
							}
						}
						if (!find) {
							limitedParam += jobArray[i];
							break;
						}
					}
				}else if (quest.entry_limited.param.enable_jobs.Length >= 2) {
					if (quest.entry_limited.param.enable_jobs.Length == 2) {
						for (int j = 0; j < quest.entry_limited.param.enable_jobs.Length; j++) {
							if (j == 0) {
								limitedParam = jobArray[quest.entry_limited.param.enable_jobs[j]];
							}else if (j == 1) {
								limitedParam += "・";
								limitedParam += jobArray[quest.entry_limited.param.enable_jobs[j]];
								break;
							}
						}
					}else if (quest.entry_limited.param.enable_jobs.Length == 3) {
						int cnt = 0;
						for (int i = 0; i < 5; i++) {
							bool find = false;
							for (int j = 0; j < quest.entry_limited.param.enable_jobs.Length; j++) {
								if (quest.entry_limited.param.enable_jobs[j] == i) {
									find = true;
									break;
								}
							}
							
							if (!find) {
								if (cnt == 0) {
									limitedParam = jobArray[i];
									cnt++;
								}else if(cnt == 1){
									limitedParam += "・";
									limitedParam += jobArray[i];
									break;
								}
							}
						}
					}
				}
			}
			if (quest.entry_limited.category == LimitBattleType.characost) {
				limitedParam = "キャラコスト" + quest.entry_limited.param.border.ToString();
			}
			if (quest.entry_limited.category == LimitBattleType.home) {
				// A single home, or a list whose second entry is 0, uses only the first home's
				// name; otherwise every home found is joined with "・".
				if (quest.entry_limited.param.home.Length == 1 || quest.entry_limited.param.home[1] == 0) {
					HomeDesc homeData = DataManager.home.find(quest.entry_limited.param.home[0]);
					if (homeData != null) {
						limitedParam = homeData.name;
					}
				}else {
					for (int i = 0; i < quest.entry_limited.param.home.Length; i++) {
						HomeDesc homeData = DataManager.home.find(quest.entry_limited.param.home[i]);
						if (homeData != null) {
							if (i > 0) {
								limitedParam += "・";
							}
							limitedParam += homeData.name;
						}
					}
				}
			}
			
			// Home restrictions always get "所属限定". Cost restrictions always get "以下限定", whatever
			// the compare value. For "only" restrictions, jobs get "不可" only when 3 or 4 jobs were
			// listed, and other categories get "限定". "under" and "over" get their own suffixes,
			// and anything else gets no suffix.
			if (quest.entry_limited.category != LimitBattleType.home) {
				if (quest.entry_limited.param.compare == LimitParamType.only && quest.entry_limited.category != LimitBattleType.cost) {
					if (quest.entry_limited.category == LimitBattleType.job) {
						if (quest.entry_limited.param.enable_jobs.Length == 4 || quest.entry_limited.param.enable_jobs.Length == 3) {
							limitedParam += "不可";
						}
					}else {
						limitedParam += "限定";
					}
				}else if (quest.entry_limited.param.compare == LimitParamType.under || quest.entry_limited.category == LimitBattleType.cost) {
					limitedParam += "以下限定";
				}else if (quest.entry_limited.param.compare == LimitParamType.over) {
					limitedParam += "以上限定";
				}else {
					limitedParam += string.Empty;
				}
				
			}else {
				limitedParam += "所属限定";
			}

			metadata += "\"limited\":";
			metadata += "\"" + limitedParam + "\"";
		}

		if (DataManager.record.fieldType != null && DataManager.record.fieldType.Length > 0) {
			metadata += ",";
			metadata += "\"bigfield\":";
			metadata += "\"" + DataManager.record.fieldType + "\""; 
		}

		// A win with zero continues and a win with continues get different continue labels. A loss
		// gets no continue key and adds the giveup key instead.
		if (DataManager.record.isWin && DataManager.record.continueCount == 0) {
			metadata += ",";
			metadata += "\"continue\":";
			metadata += "\"ノーコンティニュー\"";
		}else if(DataManager.record.isWin) {
			metadata += ",";
			metadata += "\"continue\":";
			metadata += "\"コンティニュー\"";
		}

		if (DataManager.record.isUseItem) {
			metadata += ",";
			metadata += "\"item\":";
			metadata += "\"パーティ強化アイテム使用中\"";
		}

		if (!DataManager.record.isWin) { 
			metadata += ",";
			metadata += "\"giveup\":";
			metadata += "\"未クリア\"";
		}
		
		// When hasDrama is non-empty, its text is written along with a dramacut label taken from
		// PlayerPrefs "RecordDramaCut": 1 means ON, and any other value (0 when the key is unset)
		// means OFF. When hasDrama is empty, a fixed no-drama label is written instead.
		if (DataManager.record.hasDrama.Length > 0) {
			metadata += ",";
			metadata += "\"drama\":";
			metadata += "\"" + DataManager.record.hasDrama + "\"" ;
			
			int dramacut = PlayerPrefs.GetInt("RecordDramaCut");
			
			if(dramacut == 1){
				metadata += ",";
				metadata += "\"dramacut\":";
				metadata += "\"ドラマカットON\"";
			}else{				
				metadata += ",";
				metadata += "\"dramacut\":";
				metadata += "\"ドラマカットOFF\"";
			}
		}else{
			metadata += ",";
			metadata += "\"drama\":";
			metadata += "\"ドラマなし\"";
		}
		
		if (DataManager.record.reachedWave != null && DataManager.record.reachedWave.Length > 0) {
			metadata += ",";
			metadata += "\"wave\":";
			metadata += "\"" + DataManager.record.reachedWave + "\"";
		}
		
		if (DataManager.record.attackType != null && DataManager.record.attackType.Length > 0) {
			metadata += ",";
			metadata += "\"attack\":";
			metadata += "\"" + DataManager.record.attackType + "\"";
		}

		metadata += "}";
		
		return metadata;
	}

	public bool hasExID()
	{
        return LobiCoreBridge.HasExIdUser ();
	}

	
	public void BindLobi()
	{
        LobiCoreBridge.BindToLobiAccount ();
	}

	/// <summary>
	/// Installs a handler but does not query anything itself; the bound state is stored only when
	/// the receiver later invokes the action, and assigning replaces any handler set before.
	/// </summary>
	public void  CheckBindLobi()
	{
		LobiEventReceiver.Instance.IsBoundWithLobiAccountAction = (bool b) => {
			if (!b) {
				DataManager.record.setBindLobi(false);
			}else {
				DataManager.record.setBindLobi(true);
			}
		};
	}

	/// <summary>
	/// Encodes the string to ASCII bytes, converts those bytes from ASCII into destEnc, then
	/// decodes them with destEnc.
	/// </summary>
	public static string ConvertEncoding(string src, System.Text.Encoding destEnc)
	{
		// まず、ASCIIを基本として、バイト列にします。※C#の文字列は内部的にUTF-16なので。
			var bytes = System.Text.Encoding.ASCII.GetBytes(src);

			// バイト列を指定した文字列として解釈して、その文字列を作ります。
			var converted = System.Text.Encoding.Convert(System.Text.Encoding.ASCII, destEnc, bytes);
			var result = destEnc.GetString(converted);

		return result;
	}
}
