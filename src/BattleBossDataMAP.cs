/// <summary>
/// Runtime form of one boss attack pattern. BattleBossPattern_J holds the plain parsed values, and
/// its ToObject writes them through this class's properties. Values live in MemShuffle.ParamS_int,
/// ParamS_float or ParamS_string wrappers that are read and written through Value. The optional
/// wrappers stay null until a non-zero or non-empty value arrives, and a null one reads as 0, 0f or
/// string.Empty. makeListBattleBossSkill later resolves the seven skill id slots into
/// BattleBossSkill objects through DataManager.bossparameter and caches the list for
/// getListBattleBossSkill.
/// </summary>
public class BattleBossPattern
{
	/// <summary>
	/// patternid, hpstart, hpend and priority are created with a wrapper that no setter clears, so
	/// their properties read and write Value without null checks.
	/// </summary>
	private MemShuffle.ParamS_int _patternid = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _hpstart = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _hpend = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _skillid0 = null;
	private MemShuffle.ParamS_int _skillid1 = null;
	private MemShuffle.ParamS_int _skillid2 = null;
	private MemShuffle.ParamS_int _skillid3 = null;
	private MemShuffle.ParamS_int _skillid4 = null;
	private MemShuffle.ParamS_int _skillid5 = null;
	private MemShuffle.ParamS_int _skillid6 = null;
	private MemShuffle.ParamS_int _priority = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _limit = null;
	private MemShuffle.ParamS_int _bgf = null;
	private MemShuffle.ParamS_int _mns = null;
	private MemShuffle.ParamS_int _mne = null;
	private MemShuffle.ParamS_int _chainstart = null;
	private MemShuffle.ParamS_int _chainend = null;
	private MemShuffle.ParamS_int _skill_cost = null;
	/// <summary>
	/// These three string wrappers are public fields, so outside code can assign them directly,
	/// including null. The properties read null as string.Empty.
	/// </summary>
	public MemShuffle.ParamS_string _skillname = null;
	public MemShuffle.ParamS_string _skilltext = null;
	public MemShuffle.ParamS_string _skillInfo =null;
	private MemShuffle.ParamS_int _voiceId = null;
	private MemShuffle.ParamS_int _flag = null;
	private MemShuffle.ParamS_float _positionPlayer = null;
	private MemShuffle.ParamS_float _positionEnemy = null;

	/// <summary>
	/// Sort and search key used by daBattleBossParameter's comparer and binary search.
	/// </summary>
	internal int patternid{
		get{return _patternid.Value;}
		set{_patternid.Value = value;}
	}
	internal int hpstart{
		get{return _hpstart.Value;}
		set{_hpstart.Value = value;}
	}
	internal int hpend{
		get{return _hpend.Value;}
		set{_hpend.Value = value;}
	}
	/// <summary>
	/// Rule shared by the optional properties: assigning 0 discards the wrapper, so a stored 0 and
	/// a never-set slot read the same. A non-zero value updates the existing wrapper or creates
	/// one. Example: skillid0 = 5 creates a wrapper reading 5; skillid0 = 0 sets it back to null,
	/// and the getter returns 0.
	/// </summary>
	internal int skillid0{
		get{return _skillid0 != null ? (int)_skillid0.Value : 0;}
		set{
			if(value == 0)	_skillid0 = null;
			else if(_skillid0 != null)_skillid0.Value = value;
			else if(_skillid0 == null)_skillid0 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid1{
		get{return _skillid1 != null ? (int)_skillid1.Value : 0;}
		set{
			if(value == 0)	_skillid1 = null;
			else if(_skillid1 != null)_skillid1.Value = value;
			else if(_skillid1 == null)_skillid1 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid2{
		get{return _skillid2 != null ? (int)_skillid2.Value : 0;}
		set{
			if(value == 0)	_skillid2 = null;
			else if(_skillid2 != null)_skillid2.Value = value;
			else if(_skillid2 == null)_skillid2 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid3{
		get{return _skillid3 != null ? (int)_skillid3.Value : 0;}
		set{
			if(value == 0)	_skillid3 = null;
			else if(_skillid3 != null)_skillid3.Value = value;
			else if(_skillid3 == null)_skillid3 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid4{
		get{return _skillid4 != null ? (int)_skillid4.Value : 0;}
		set{
			if(value == 0)	_skillid4 = null;
			else if(_skillid4 != null)_skillid4.Value = value;
			else if(_skillid4 == null)_skillid4 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid5{
		get{return _skillid5 != null ? (int)_skillid5.Value : 0;}
		set{
			if(value == 0)	_skillid5 = null;
			else if(_skillid5 != null)_skillid5.Value = value;
			else if(_skillid5 == null)_skillid5 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int skillid6{
		get{return _skillid6 != null ? (int)_skillid6.Value : 0;}
		set{
			if(value == 0)	_skillid6 = null;
			else if(_skillid6 != null)_skillid6.Value = value;
			else if(_skillid6 == null)_skillid6 = new MemShuffle.ParamS_int(value);
		}
	}
	internal int priority{
		get{return _priority.Value;}
		set{_priority.Value = value;}
	}
	internal int limit{
		get{return _limit != null ? (int)_limit.Value : 0;}
		set{
			if(value == 0)	_limit = null;
			else if(_limit != null)_limit.Value = value;
			else if(_limit == null)_limit = new MemShuffle.ParamS_int(value);
		}
	}
	internal int bgf{
		get{return _bgf != null ? (int)_bgf.Value : 0;}
		set{
			if(value == 0)	_bgf = null;
			else if(_bgf != null)_bgf.Value = value;
			else if(_bgf == null)_bgf = new MemShuffle.ParamS_int(value);
		}
	}
	internal int mns{
		get{return _mns != null ? (int)_mns.Value : 0;}
		set{
			if(value == 0)	_mns = null;
			else if(_mns != null)_mns.Value = value;
			else if(_mns == null)_mns = new MemShuffle.ParamS_int(value);
		}
	}
	internal int mne{
		get{return _mne != null ? (int)_mne.Value : 0;}
		set{
			if(value == 0)	_mne = null;
			else if(_mne != null)_mne.Value = value;
			else if(_mne == null)_mne = new MemShuffle.ParamS_int(value);
		}
	}
	/// <summary>
	/// chs and che are stored in the _chainstart and _chainend wrappers; BattleBossPattern_J fills
	/// them from fields with the same short names.
	/// </summary>
	internal int chs{
		get{return _chainstart != null ? (int)_chainstart.Value : 0;}
		set{
			if(value == 0)	_chainstart = null;
			else if(_chainstart != null)_chainstart.Value = value;
			else if(_chainstart == null)_chainstart = new MemShuffle.ParamS_int(value);
		}
	}
	internal int che{
		get{return _chainend != null ? (int)_chainend.Value : 0;}
		set{
			if(value == 0)	_chainend = null;
			else if(_chainend != null)_chainend.Value = value;
			else if(_chainend == null)_chainend = new MemShuffle.ParamS_int(value);
		}
	}
	/// <summary>
	/// Filled from BattleBossPattern_J.scost.
	/// </summary>
	internal int skillcost{
		get{return _skill_cost != null ? (int)_skill_cost.Value : 0;}
		set{
			if(value == 0)	_skill_cost = null;
			else if(_skill_cost != null)_skill_cost.Value = value;
			else if(_skill_cost == null)_skill_cost = new MemShuffle.ParamS_int(value);
		}
	}
	internal string skillname{
		get{return _skillname != null ? (string)_skillname.Value : string.Empty;}
		set{
			// Null and empty strings both clear the wrapper, and the getter then returns
			// string.Empty.
			if(string.IsNullOrEmpty(value))	_skillname = null;
			else if(_skillname != null)_skillname.Value = value;
			else if(_skillname == null)_skillname = new MemShuffle.ParamS_string(value);
		}
	}
	internal string skilltext{
		get{return _skilltext != null ? (string)_skilltext.Value : string.Empty;}
		set{
			if(string.IsNullOrEmpty(value))	_skilltext = null;
			else if(_skilltext != null)_skilltext.Value = value;
			else if(_skilltext == null)_skilltext = new MemShuffle.ParamS_string(value);
		}
	}
	internal string skillinfo{
		get{return _skillInfo != null ? (string)_skillInfo.Value : string.Empty;}
		set{
			if(string.IsNullOrEmpty(value))	_skillInfo = null;
			else if(_skillInfo != null)_skillInfo.Value = value;
			else if(_skillInfo == null)_skillInfo = new MemShuffle.ParamS_string(value);
		}
	}
	internal int voiceId{
		get{return _voiceId != null ? (int)_voiceId.Value : 0;}
		set{
			if(value == 0)	_voiceId = null;
			else if(_voiceId != null)_voiceId.Value = value;
			else if(_voiceId == null)_voiceId = new MemShuffle.ParamS_int(value);
		}
	}
	internal int flag{
		get{return _flag != null ? (int)_flag.Value : 0;}
		set{
			if(value == 0)	_flag = null;
			else if(_flag != null)_flag.Value = value;
			else if(_flag == null)_flag = new MemShuffle.ParamS_int(value);
		}
	}
	/// <summary>
	/// The float slots compare against 0, which also matches -0f, so either value clears the
	/// wrapper.
	/// </summary>
	internal float posp{
		get{return _positionPlayer != null ? (float)_positionPlayer.Value : 0f;}
		set{
			if(value == 0)	_positionPlayer = null;
			else if(_positionPlayer != null)_positionPlayer.Value = value;
			else if(_positionPlayer == null)_positionPlayer = new MemShuffle.ParamS_float(value);
		}
	}
	internal float pose{
		get{return _positionEnemy != null ? (float)_positionEnemy.Value : 0f;}
		set{
			if(value == 0)	_positionEnemy = null;
			else if(_positionEnemy != null)_positionEnemy.Value = value;
			else if(_positionEnemy == null)_positionEnemy = new MemShuffle.ParamS_float(value);
		}
	}

	/// <summary>
	/// Cache built by makeListBattleBossSkill; it is null until that method has run.
	/// </summary>
	private System.Collections.Generic.List<BattleBossSkill> _listBattleBossSkill = null;

	/// <summary>
	/// Returns null before makeListBattleBossSkill is called, and the same list instance on each
	/// call after that.
	/// </summary>
	internal System.Collections.Generic.List<BattleBossSkill> getListBattleBossSkill()
	{
		return _listBattleBossSkill;
	}


	/// <summary>
	/// Builds the skill list once. Later calls return at once, so changes to skillid0 to skillid6
	/// after the first call are not reflected. Slots are read in order 0 to 6, zero slots are
	/// skipped, and ids that getBosSkill cannot find are dropped without notice. A repeated id adds
	/// the same skill twice. Example: slots 10, 0, 12, 0, 0, 0, 0 with 12 unknown yield a one-item
	/// list holding skill 10.
	/// </summary>
	internal void makeListBattleBossSkill()
	{
		if(_listBattleBossSkill!=null)return;
		_listBattleBossSkill = new System.Collections.Generic.List<BattleBossSkill> ();
		int[] list = {skillid0,skillid1,skillid2,skillid3,skillid4,skillid5,skillid6};
		foreach(int item in list)
		{
			if(item != 0)
			{
				// This lookup is a binary search, so the boss skill table must already be sorted
				// by SortList for ids to be found.
				BattleBossSkill info = DataManager.bossparameter.getBosSkill((int)item);
				if(info != null)
				{
					_listBattleBossSkill.Add (info);
				}
			}
		}
	}
}

/// <summary>
/// Plain public fields holding one pattern as parsed. Several names are shorter than the runtime
/// properties they feed: scost, sname, stext, sinfo and voice.
/// </summary>
public class BattleBossPattern_J
{
	public int	patternid;
	public int	hpstart;
	public int	hpend;
	public int	skillid0;
	public int	skillid1;
	public int	skillid2;
	public int	skillid3;
	public int	skillid4;
	public int	skillid5;
	public int	skillid6;
	public int	priority;
	public int	limit;
	public int	bgf;
	public int mns;
	public int mne;
	public int chs;
	public int che;
	public int scost;
	public string sname;
	public string stext;
	public string sinfo;
	public int voice;
	public int flag;
	public float posp;
	public float pose;

	/// <summary>
	/// Copies each field through the target's property setters, so zero numbers and null or empty
	/// strings leave the matching optional wrapper null. The target's cached skill list is not
	/// touched, so a list built earlier keeps its old skills.
	/// </summary>
	public void ToObject(BattleBossPattern obj)
	{
		obj.patternid = patternid;
		obj.hpstart = hpstart;
		obj.hpend = hpend;
		obj.skillid0 = skillid0;
		obj.skillid1 = skillid1;
		obj.skillid2 = skillid2;
		obj.skillid3 = skillid3;
		obj.skillid4 = skillid4;
		obj.skillid5 = skillid5;
		obj.skillid6 = skillid6;
		obj.priority = priority;
		obj.limit = limit;
		obj.bgf = bgf;
		obj.mns = mns;
		obj.mne = mne;
		obj.chs = chs;
		obj.che = che;
		obj.skillcost = scost;
		obj.skillname = sname;
		obj.skilltext = stext;
		obj.skillinfo = sinfo;
		obj.voiceId = voice;
		obj.flag = flag;
		obj.posp = posp;
		obj.pose = pose;
	}
}
