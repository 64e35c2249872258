/*
 * Parses a drama script, either from tagged text or from a daDrama record, into a list of distinct
 * character IDs, a map from character to base character, and an ordered list of quests that each
 * hold their dialog lines as EventItem values. Quest lookups go by tag or by index, and a miss
 * returns a new QuestData tagged "empty" rather than null. The command classifiers turn a command
 * word into an enum value by its position in the matching string table, so each table and its enum
 * must list entries in the same order. IsSameCharacter relies on the base-character map filled
 * during parsing.
 */
using System;
using System.Collections.Generic;

public class EventParser
{
	private int _dramaID;
	private int _chapter;
	/// <summary>
	/// Distinct character IDs in the order first seen; GetCharaList returns this same list object.
	/// </summary>
	public List<int> _charaList;
	private List<QuestData> _questList;
	/// <summary>
	/// Maps a character ID to the number after the first underscore of its resource name, e.g.
	/// "x_105" gives 105; names without an underscore or with a non-numeric suffix get no entry.
	/// </summary>
	private Dictionary<int, int> _baseCharaList;

	/// <summary>
	/// Index i in this table is returned as SP_CommandType i by IsSpCommand.
	/// </summary>
	private readonly string[] _spCommand = 
	{
		"select",
		"selectA",
		"selectB",
		"selectLoop",
		"selectEnd",
		"null",
		"auto",
		"empty",
		"if",
		"endif",
	};

	/// <summary>
	/// Index i is returned as Chara_CommandType i by IsCharaCommand.
	/// </summary>
	private readonly string[] _charaComand = 
	{
		"in",
		"out",
		"dmg",
		"dead_enemy",
		"dead_zako",
		"dead_friend",
		"shake_v",
		"shake_h",
		"shake_random",
		"slow_slide_l",
		"slow_slide_r",
		"fast_slide_l",
		"fast_slide_r",
		"fall",
		"hide",
		"show",
		"near",
		"slide_to_l",
		"slide_to_c",
		"slide_to_r",
		"out_to_l",
		"out_to_r",
		"in_from_l",
		"in_from_r",
		"jump_in",
		"tilt",
		"hover",
	};

	/// <summary>
	/// Index i is returned as Normal_CommandType i by IsNormalCommand.
	/// </summary>
	private readonly string[] _normalCommand = 
	{
		"bgm",
		"se",
		"bg",
		"fadeIn",
		"fadeOut",
		"MulCharaOut",
		"flash",
		"wait",
		"item",
		"itemBg",
		"itemOut",
		"quake",
		"quakeStart",
		"quakeEnd",
		"issen",
		"slash",
		"claw",
		"atk",
		"blow",
		"steam",
		"bubble",
		"pastScene",
		"music",
		"rain",
		"snow",
		"dark_aura",
		"fire",
		"smoke",
		"heart",
		"bg_front",
		"bg_hide",
	};
	
	/// <summary>
	/// Index i is returned as Tutorial_CommandType i by IsTutorialCommand.
	/// </summary>
	private readonly string[] _tutorialCommand = 
	{
		"setWindowPosition",
		"execSeqCommand",
		"setTutorialTitle",
		"setPointer",
		"hold",
		"waitOnTap",
		"disableInputExcept",
		"disableAllInput",
		"enableFadeBG",
	};
	

	/// <summary>
	/// An empty string leaves the drama ID at zero and all lists empty.
	/// </summary>
	public EventParser(string eventTxt)
	{
		_charaList = new List<int>();
		_questList = new List<QuestData>();
		_baseCharaList = new Dictionary<int, int>();
		ParseData(eventTxt);
	}

	/// <summary>
	/// Quests are added in the order opening, ending, then battles.
	/// </summary>
	public EventParser(daDrama drama)
	{
		_charaList = new List<int>();
		_questList = new List<QuestData>();
		_baseCharaList = new Dictionary<int, int>();
		ParseDataArray(drama);
	}

	public List<int> GetCharaList()
	{
		return _charaList;
	}

	public int GetDramaID()
	{
		return _dramaID;
	}

	public int GetChapterID()
	{
		return _chapter;
	}

	public int GetQuestNum()
	{
		return _questList.Count;
	}

	/// <summary>
	/// Returns the position of the first quest whose tag matches, or -1; duplicate tags resolve to
	/// the earliest.
	/// </summary>
	public int GetQuestIndex(string name)
	{
		int cnt = 0;
		foreach( var quest in _questList ) {
			if ( quest._tag == name ) {
				return cnt;
			}
			++cnt;
		}
		return -1;
	}

	public string GetQuestName(int idx)
	{
		if ( idx < 0 || idx >= _questList.Count ) {
			return string.Empty;
		}

		QuestData data = _questList[idx];
		return data._tag;
	}

	/// <summary>
	/// Out-of-range indices get a new empty quest that is not added to the list.
	/// </summary>
	public QuestData GetQuestData(int idx)
	{
		if ( idx < 0 || idx >= _questList.Count ) {
			return new QuestData("empty");
		}
		return _questList[idx];
	}

	public QuestData GetQuestData(string name)
	{
		foreach( var quest in _questList ) {
			if ( quest._tag == name ) {
				return quest;
			}
		}
	
		return new QuestData("empty");
	}

	public bool IsQuestExist(string name)
	{
		foreach( var quest in _questList ) {
			if ( quest._tag == name ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Exact, case-sensitive match; Max means the word is not in the table.
	/// </summary>
	public SP_CommandType IsSpCommand(string cmd)
	{
		for( int i = 0; i < _spCommand.Length; ++i ) {
			if ( cmd == _spCommand[i] ) {
				return (SP_CommandType)i;
			}
		}
		return SP_CommandType.Max;
	}

	/// <summary>
	/// Only the text before the first ':' is compared, so "shake_v:2" matches Shake_V; anything
	/// after the colon is left for the caller.
	/// </summary>
	public Chara_CommandType IsCharaCommand(string cmd)
	{
		for( int i = 0; i < _charaComand.Length; ++i ) {
			string[] command = cmd.Split(new char[1]{':'});
			if ( command[0] == _charaComand[i] ) {
				return (Chara_CommandType)i;
			}
		}
		return Chara_CommandType.Max;
	}

	public Normal_CommandType IsNormalCommand(string cmd)
	{
		for( int i = 0; i < _normalCommand.Length; ++i ) {
			if ( cmd == _normalCommand[i] ) {
				return (Normal_CommandType)i;
			}
		}
		return Normal_CommandType.Max;
	}

	public Tutorial_CommandType IsTutorialCommand(string cmd)
	{
		for( int i = 0; i < _tutorialCommand.Length; ++i ) {
			if ( cmd == _tutorialCommand[i] ) {
				return (Tutorial_CommandType)i;
			}
		}
		return Tutorial_CommandType.Max;
	}

	/// <summary>
	/// Two IDs match when both map to the same base ID, or when one maps to the other's raw ID,
	/// e.g. with {10→3}, (10, 3) gives true. Equal IDs with no map entry give false, since no
	/// branch compares the raw IDs directly.
	/// </summary>
	public bool IsSameCharacter(int chara1, int chara2)
	{
		if ( _baseCharaList.ContainsKey(chara1) && _baseCharaList.ContainsKey(chara2) ) {
			// どっちも
			if ( _baseCharaList[chara1] == _baseCharaList[chara2] ) {
				return true;
			}
		} else {
			if ( _baseCharaList.ContainsKey(chara1) ) {
				if ( _baseCharaList[chara1] == chara2 ) {
					return true;
				}
			} else if ( _baseCharaList.ContainsKey(chara2) ) {
				if ( _baseCharaList[chara2] == chara1 ) {
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Reads line by line and switches mode on tags: &lt;DramaID=n&gt; sets the ID,
	/// &lt;QuestData=name&gt; opens a quest that the following rows append to,
	/// &lt;CharacterData&gt; switches to character rows, and &lt;END&gt; stops. Malformed rows are
	/// logged and skipped.
	/// </summary>
	private void ParseData(string data) {
		if ( data.Length == 0 ) {
			return;
		}
		
		char[] delim = { '\r', '\n' };
		// CR and LF are both delimiters and empty entries are dropped, so CRLF endings leave no
		// blank lines, and lineNo counts only non-empty lines.
		string[] line = data.Split(delim, StringSplitOptions.RemoveEmptyEntries);
		string str = string.Empty;
		int lineNo = -1;
		_dramaID = 0;
		DataType nowType = DataType.Max;
		foreach( var txt in line ) {
			++lineNo;
			if ( txt == null || txt.Length == 0 ) {
				DebugUtils.LogError("Empty Drama Line at line:" + lineNo);
				continue;
			}
			
			if ( txt == "<END>" ) {
				break;
			}

			if ( txt.Contains("<DramaID=") ) {
				// Keeps the text after the first '=' and drops the last character, so
				// "<DramaID=12>" gives "12"; Int32.Parse throws if that is not a number.
				str = txt.Remove(0, txt.IndexOf('=') + 1);
				str = str.Substring(0, str.Length-1);
				_dramaID = System.Int32.Parse(str);
				continue;
			}
			
			// クエスト名
			if ( txt.Contains("<QuestData=") ) {
				nowType = DataType.QuestData;
				str = txt.Remove(0, txt.IndexOf('=') + 1);
				str = str.Substring(0, str.Length-1);
				AddQuest(str);
				continue;
			}
			
			// キャラクターデータ
			if ( txt == "<CharacterData>" ) {
				nowType = DataType.CharacterData;
				continue;
			}
			
			// Character rows need exactly three comma fields: number, ID and resource name. A
			// repeated ID is ignored, so its first base mapping stands.
			if ( nowType == DataType.CharacterData ) {
				// ParseCharaData
				string[] info = txt.Split(new char[1]{','});
				if ( info.Length != 3 ) {		// no, id, resource_nickname
					DebugUtils.LogError("Invalid line at: " + lineNo + ", str = " + txt);
					continue;
				}
				int charaID = 0;
				bool isSucceed = System.Int32.TryParse(info[1], out charaID);
				if ( isSucceed == false ) {
					DebugUtils.LogError("Invalid line at: " + lineNo + ", str = " + txt);
					continue;
				}
				if ( IsCharaExist(charaID) == false ) {
					_charaList.Add( charaID );
					
					// ベースキャラを登録
					string resName = info[2];
					if ( resName.Contains("_") ) {
						string numName = resName.Substring( resName.IndexOf('_')+1 );
						int baseID = 0;
						isSucceed = System.Int32.TryParse(numName, out baseID);
						if ( isSucceed ) {
							// The IsCharaExist check above ensures each ID reaches this Add only
							// once.
							_baseCharaList.Add(charaID, baseID);
						}
					}
				}
				continue;
			}
			
			// ParseQuestData
			if ( nowType == DataType.QuestData ) {
				string[] info = txt.Split(new char[1]{','});
				if ( info.Length != 5 ) {
					DebugUtils.LogError("Invalid line at: " + lineNo + ", str = " + txt);
					continue;
				}

				EventItem item;
				item._charaNickName = info[0];
				int charaID = 0;
				bool isSucceed = System.Int32.TryParse(info[1], out charaID);
				if ( isSucceed == false ) {
					DebugUtils.LogError("Invalid line at: " + lineNo + ", str = " + txt);
					continue;
				}
				// A positive ID that is not in the character list is rejected unless the nickname
				// is "null"; IDs of zero or below pass without a character entry.
				if ( charaID > 0 && item._charaNickName != "null" && IsCharaExist(charaID) == false  ) {
					DebugUtils.Assert(false, "Character not found in the list! id = " + charaID);
					DebugUtils.LogError("Character not found in the list: id = " + charaID + ", line = " + lineNo + ", str = " + txt);
					continue;
				}
				item._charaID = charaID;
			
				str = info[2];
				// <br> markers become platform newlines; dialog cannot contain commas, because the
				// row is split on them.
				str = str.Replace("<br>", Environment.NewLine);
				item._dialog = str;
				item._charaPosType = GetCharaPosType(info[3]);
				int windowType = 0;
				isSucceed = System.Int32.TryParse(info[4], out windowType);
				if ( isSucceed == false ) {
					DebugUtils.LogError("Invalid line at: " + lineNo + ", str = " + txt);
					continue;
				}
				item._windowType = windowType;

				// Each event is appended to the most recently opened quest.
				int questCnt = _questList.Count-1;
				QuestData q = _questList[questCnt];
				q.AddEvent(item);
			}
		}
	}

	/// <summary>
	/// Returns before setting the drama ID or chapter if there are no character rows. Unlike
	/// ParseData, it accepts rows with extra fields and uses Int32.Parse, which throws on a
	/// malformed number.
	/// </summary>
	private void ParseDataArray(daDrama data) 
	{
		if ( data.charaList.Length == 0 ) {
			return ;
		}
		// 共通
		_dramaID = data.dramaID;
		_chapter = data.chapter;
	
		// キャラクター
		bool isSucceed = false;
		string textStr = string.Empty;
		for( int i = 0; i < data.charaList.Length; ++i ) {
			textStr = data.charaList[i];
			string[] info = textStr.Split(new char[1]{','});
			if ( info == null || info.Length < 3 ) {
				DebugUtils.Assert(false, "Invalid drama data! (CharaList) idx = " + i + ", line = " + textStr);
				continue;
			}

			int charaID = System.Int32.Parse(info[1]);
			if ( IsCharaExist(charaID) == false ) {
				_charaList.Add( charaID );
				
				// ベースキャラを登録
				string resName = info[2];
				if ( resName.Contains("_") ) {
					string numName = resName.Substring( resName.IndexOf('_')+1 );
					int baseID = 0;
					isSucceed = System.Int32.TryParse(numName, out baseID);
					if ( isSucceed ) {
						_baseCharaList.Add(charaID, baseID);
					}
				}
			}
		}

		// オープニング
		if ( data.opening != null && data.opening.Length > 0 ) {
			// Tags follow the chapter number: for chapter 3 the opening is "3", the ending "3E",
			// and the battles "3B0", "3B1" and so on.
			AddQuest( _chapter.ToString() );
			for ( int i = 0; i < data.opening.Length; ++i ) {
				textStr = data.opening[i];
				string[] info = textStr.Split(new char[1]{','});
				if ( info == null || info.Length < 5 ) {
					DebugUtils.Assert(false, "Invalid drama data! (Opening) idx = " + i + ", line = " + textStr);
					continue;
				}

				EventItem item;
				item._charaNickName = info[0];
				item._charaID = System.Int32.Parse(info[1]);

				textStr = info[2];
				textStr = textStr.Replace("<br>", Environment.NewLine);
				item._dialog = textStr;
				item._charaPosType = GetCharaPosType(info[3]);
				item._windowType = System.Int32.Parse(info[4]);

				int questCnt = _questList.Count-1;
				QuestData q = _questList[questCnt];
				q.AddEvent(item);
			}
		}

		// エンディング
		if ( data.ending != null && data.ending.Length > 0 ) {
			AddQuest( _chapter.ToString() + "E");
			for ( int i = 0; i < data.ending.Length; ++i ) {
				textStr = data.ending[i];
				string[] info = textStr.Split(new char[1]{','});
				if ( info == null || info.Length < 5 ) {
					DebugUtils.Assert(false, "Invalid drama data! (Ending) idx = " + i + ", line = " + textStr);
					continue;
				}
				
				EventItem item;
				item._charaNickName = info[0];
				item._charaID = System.Int32.Parse(info[1]);
				
				textStr = info[2];
				textStr = textStr.Replace("<br>", Environment.NewLine);
				item._dialog = textStr;
				item._charaPosType = GetCharaPosType(info[3]);
				item._windowType = System.Int32.Parse(info[4]);
				
				int questCnt = _questList.Count-1;
				QuestData q = _questList[questCnt];
				q.AddEvent(item);
			}
		}

		// 戦闘
		if ( data.battle != null && data.battle.Length > 0 ) {
			int btlCount = 0;
			string questStr = string.Empty;
			for ( int j = 0; j < data.battle.Length; ++j ) 
			{
				// A null battle entry uses up no index, so the battle tags stay consecutive.
				if ( data.battle[j] == null ) {
					continue;
				}

				questStr = _chapter.ToString() + "B" + btlCount.ToString();
				AddQuest( questStr );
				for ( int i = 0; i < data.battle[j].Count; ++i ) {
					textStr = data.battle[j][i];
					string[] info = textStr.Split(new char[1]{','});
					if ( info == null || info.Length < 5 ) {
						DebugUtils.Assert(false, "Invalid drama data! (Battle) chap = " + j + ", line = " + i + ", txt = " + textStr);
						continue;
					}

					EventItem item;
					item._charaNickName = info[0];
					item._charaID = System.Int32.Parse(info[1]);
				
					textStr = info[2];
					textStr = textStr.Replace("<br>", Environment.NewLine);
					item._dialog = textStr;
					item._charaPosType = GetCharaPosType(info[3]);
					item._windowType = System.Int32.Parse(info[4]);
				
					int questCnt = _questList.Count-1;
					QuestData q = _questList[questCnt];
					q.AddEvent(item);
				}
				
				++btlCount;
			}
		}
	}

	private QuestData AddQuest(string tag)
	{
		QuestData data = new QuestData(tag);
		_questList.Add(data);
		return data;
	}

	private bool IsCharaExist(int id)
	{
		foreach( var chara in _charaList ) {
			if ( chara == id ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Anything other than exactly "L", "C" or "R" yields Max.
	/// </summary>
	private CharaPosType GetCharaPosType(string type)
	{
		if ( type == "L" ) {
			return CharaPosType.Left;
		}
		if ( type == "C" ) {
			return CharaPosType.Center;
		}
		if ( type == "R" ) {
			return CharaPosType.Right;
		}
		return CharaPosType.Max;
	}



	public enum CharaPosType
	{
		Left = 0,
		Center,
		Right,

		Max,
	};

	public enum Chara_CommandType
	{
		In = 0,
		Out,
		Damage,
		DeadEnemy,
		DeadZako,
		DeadFriend,
		Shake_V,
		Shake_H,
		Shake_Random,
		SlowSlide_L,
		SlowSlide_R,
		FastSlide_L,
		FastSlide_R,
		Fall,
		Hide,
		Show,
		Near,
		SlideTo_L,
		SlideTo_C,
		SlideTo_R,
		OutTo_L,
		OutTo_R,
		InFrom_L,
		InFrom_R,
		JumpIn,
		Tilt,
		Hover,

		Max,
	};

	public enum SP_CommandType
	{
		Select = 0,
		SelectA,
		SelectB,
		SelectLoop,
		SelectEnd,
		Null,
		Auto,
		Empty,
		If,
		EndIf,

		Max,
	};

	public enum Normal_CommandType
	{
		BGM = 0,
		SE,
		BG,
		FadeIn,
		FadeOut,
		MulCharaOut,
		Flash,
		Wait,
		Item,
		ItemBG,
		ItemOut,
		Quake,
		QuakeStart,
		QuakeEnd,
		Issen,
		Slash,
		Claw,
		Atk,
		Blow,
		Steam,
		Bubble,
		PastScene,
		Music,
		Rain,
		Snow,
		DarkAura,
		Fire,
		Smoke,
		Heart,
		BG_Front,
		BG_Hide,

		Max,
	};

	public enum Window_CmmandType
	{
		None = 0,
		Roud,
		TutorialPilica,
		FadeFront,
		Dialog_Fastest,
		Dialog_Faster,
		Dialog_Fast,
		DontClearDialog,

		Max,
	};
	
	public enum Tutorial_CommandType
	{
		SetWindowPosition = 0,
		ExecSeqCommand,
		SetTutorialTitle,
		SetPointer,
		HoldDrama,
		WaitOnTap,
		DisableInputExcept,
		EnableTouchBlock,
		EnableFadeBG,

		Max,
	};

	private enum DataType
	{
		CharacterData = 0,
		QuestData,
		EventItem,

		Max,
	};

	/// <summary>
	/// A value type: the parsers fill its fields one at a time instead of calling the constructor,
	/// and AddEvent stores a copy.
	/// </summary>
	public struct EventItem
	{
		public int _charaID;
		public string _charaNickName;
		public string _dialog;
		public CharaPosType _charaPosType;
		public int _windowType;

		public EventItem(int id, string nickName, string dialog, CharaPosType type, int window)
		{
			_charaID = id;
			_charaNickName = nickName;
			_dialog = dialog;
			_charaPosType = type;
			_windowType = window;
		}
	};

	/// <summary>
	/// A reference type, so the lookups hand callers the live quest and its event list.
	/// </summary>
	public class QuestData
	{
		public string _tag;
		public List<EventItem> _eventList;

		public QuestData(string tag)
		{
			_tag = tag;
			_eventList = new List<EventItem>();
		}

		public void AddEvent(EventItem item)
		{
			_eventList.Add( item );
		}
	};
};
