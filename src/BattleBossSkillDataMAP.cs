/// <summary>
/// Runtime form of one boss skill. BattleBossSkill_J holds the parsed values, and its ToObject
/// writes them through this class's properties, also assembling two 64-bit flag words from 32-bit
/// halves. Values sit in MemShuffle wrappers read through Value. Some wrappers are set to null by a
/// zero or empty assignment: the ten float parameters, chargemotion, charge and str0 to str5. These
/// then read as 0f or string.Empty, while the other wrappers are kept. daBattleBossParameter keeps
/// these objects sorted by skillid for lookups.
/// </summary>
public class BattleBossSkill
{
	/// <summary>
	/// Sort and search key compared by daBattleBossParameter.
	/// </summary>
	private MemShuffle.ParamS_int _skillid = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _skillid0 = new MemShuffle.ParamS_int(0);
	/// <summary>
	/// Optional parameters start without a wrapper and read as 0f until a non-zero value is
	/// assigned.
	/// </summary>
	private MemShuffle.ParamS_float _skillparam0 = null;
	private MemShuffle.ParamS_float _skillparam1 = null;
	private MemShuffle.ParamS_float _skillparam2 = null;
	private MemShuffle.ParamS_float _skillparam3 = null;
	private MemShuffle.ParamS_float _skillparam4 = null;
	private MemShuffle.ParamS_float _skillparam5 = null;
	private MemShuffle.ParamS_float _skillparam6 = null;
	private MemShuffle.ParamS_float _skillparam7 = null;
	private MemShuffle.ParamS_float _skillparam8 = null;
	private MemShuffle.ParamS_float _skillparam9 = null;
	private MemShuffle.ParamS_long _skillflag = new MemShuffle.ParamS_long(0L);
	private MemShuffle.ParamS_long _skillflag1 = new MemShuffle.ParamS_long(0L);
	private MemShuffle.ParamS_string _spmotname = new MemShuffle.ParamS_string(string.Empty);
	/// <summary>
	/// Starts with an empty-string wrapper, but the chargemotion setter replaces it with null when
	/// given an empty value.
	/// </summary>
	private MemShuffle.ParamS_string _chargemotion = new MemShuffle.ParamS_string(string.Empty);
	/// <summary>
	/// Starts wrapped at 0f. Assigning 0 through charge drops the wrapper, and the getter's null
	/// check covers that case.
	/// </summary>
	private MemShuffle.ParamS_float _charge = new MemShuffle.ParamS_float(0f);
	private MemShuffle.ParamS_float _atkspeed = new MemShuffle.ParamS_float(0f);
	private MemShuffle.ParamS_int _iparam0 = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _iparam1 = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_string _str0 = null;
	private MemShuffle.ParamS_string _str1 = null;
	private MemShuffle.ParamS_string _str2 = null;
	private MemShuffle.ParamS_string _str3 = null;
	private MemShuffle.ParamS_string _str4 = null;
	private MemShuffle.ParamS_string _str5 = null;


	internal int skillid{
		get{return _skillid.Value;}
		set{_skillid.Value = value;}
	}
	internal int skillid0{
		get{return _skillid0.Value;}
		set{_skillid0.Value = value;}
	}
	/// <summary>
	/// Assigning 0 (or -0f) clears the wrapper; any other value updates it or creates one, so 0 and
	/// absent read the same. Example: skillparam0 = 1.5f creates a wrapper; skillparam0 = 0
	/// discards it, and the getter returns 0f.
	/// </summary>
	internal float skillparam0{
		get{return _skillparam0 != null ? (float)_skillparam0.Value : 0f;}
		set{
			if(value == 0)	_skillparam0 = null;
			else if(_skillparam0 != null)_skillparam0.Value = value;
			else if(_skillparam0 == null)_skillparam0 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam1{
		get{return _skillparam1 != null ? (float)_skillparam1.Value : 0f;}
		set{
			if(value == 0)	_skillparam1 = null;
			else if(_skillparam1 != null)_skillparam1.Value = value;
			else if(_skillparam1 == null)_skillparam1 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam2{
		get{return _skillparam2 != null ? (float)_skillparam2.Value : 0f;}
		set{
			if(value == 0)	_skillparam2 = null;
			else if(_skillparam2 != null)_skillparam2.Value = value;
			else if(_skillparam2 == null)_skillparam2 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam3{
		get{return _skillparam3 != null ? (float)_skillparam3.Value : 0f;}
		set{
			if(value == 0)	_skillparam3 = null;
			else if(_skillparam3 != null)_skillparam3.Value = value;
			else if(_skillparam3 == null)_skillparam3 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam4{
		get{return _skillparam4 != null ? (float)_skillparam4.Value : 0f;}
		set{
			if(value == 0)	_skillparam4 = null;
			else if(_skillparam4 != null)_skillparam4.Value = value;
			else if(_skillparam4 == null)_skillparam4 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam5{
		get{return _skillparam5 != null ? (float)_skillparam5.Value : 0f;}
		set{
			if(value == 0)	_skillparam5 = null;
			else if(_skillparam5 != null)_skillparam5.Value = value;
			else if(_skillparam5 == null)_skillparam5 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam6{
		get{return _skillparam6 != null ? (float)_skillparam6.Value : 0f;}
		set{
			if(value == 0)	_skillparam6 = null;
			else if(_skillparam6 != null)_skillparam6.Value = value;
			else if(_skillparam6 == null)_skillparam6 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam7{
		get{return _skillparam7 != null ? (float)_skillparam7.Value : 0f;}
		set{
			if(value == 0)	_skillparam7 = null;
			else if(_skillparam7 != null)_skillparam7.Value = value;
			else if(_skillparam7 == null)_skillparam7 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam8{
		get{return _skillparam8 != null ? (float)_skillparam8.Value : 0f;}
		set{
			if(value == 0)	_skillparam8 = null;
			else if(_skillparam8 != null)_skillparam8.Value = value;
			else if(_skillparam8 == null)_skillparam8 = new MemShuffle.ParamS_float(value);
		}
	}
	internal float skillparam9{
		get{return _skillparam9 != null ? (float)_skillparam9.Value : 0f;}
		set{
			if(value == 0)	_skillparam9 = null;
			else if(_skillparam9 != null)_skillparam9.Value = value;
			else if(_skillparam9 == null)_skillparam9 = new MemShuffle.ParamS_float(value);
		}
	}
	/// <summary>
	/// In the ToObject shown, these are set from 64-bit values assembled from two 32-bit halves.
	/// </summary>
	internal long skillflag{
		get{return _skillflag.Value;}
		set{_skillflag.Value = value;}
	}
	internal long skillflag1{
		get{return _skillflag1.Value;}
		set{_skillflag1.Value = value;}
	}
	/// <summary>
	/// Unlike chargemotion and str0 to str5, this setter has no null or empty check and stores the
	/// value as given.
	/// </summary>
	internal string spmotname{
		get{return _spmotname.Value;}
		set{_spmotname.Value = value;}
	}
	/// <summary>
	/// Null or empty clears the wrapper, and the getter then returns string.Empty.
	/// </summary>
	internal string chargemotion{
		get{return _chargemotion != null ? (string)_chargemotion.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_chargemotion = null;
			else if(_chargemotion != null)_chargemotion.Value = value;
			else if(_chargemotion == null)_chargemotion = new MemShuffle.ParamS_string(value);
		}
	}
	public float charge{
		get{return _charge != null ? (float)_charge.Value : 0f;}
		set{
			if(value == 0)	_charge = null;
			else if(_charge != null)_charge.Value = value;
			else if(_charge == null)_charge = new MemShuffle.ParamS_float(value);
		}
	}
	/// <summary>
	/// atkspeed, iparam0 and iparam1 keep their wrapper, so 0 is stored as a real value rather than
	/// cleared.
	/// </summary>
	public float atkspeed{
		get{return _atkspeed.Value;}
		set{_atkspeed.Value = value;}
	}
	public int iparam0{
		get{return _iparam0.Value;}
		set{_iparam0.Value = value;}
	}
	public int iparam1{
		get{return _iparam1.Value;}
		set{_iparam1.Value = value;}
	}
	/// <summary>
	/// str0 to str5 follow the chargemotion rule: null or empty drops the wrapper and reads back as
	/// string.Empty.
	/// </summary>
	public string str0{
		get{return _str0 != null ? (string)_str0.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str0 = null;
			else if(_str0 != null)_str0.Value = value;
			else if(_str0 == null)_str0 = new MemShuffle.ParamS_string(value);
		}
	}
	public string str1{
		get{return _str1 != null ? (string)_str1.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str1 = null;
			else if(_str1 != null)_str1.Value = value;
			else if(_str1 == null)_str1 = new MemShuffle.ParamS_string(value);
		}
	}
	public string str2{
		get{return _str2 != null ? (string)_str2.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str2 = null;
			else if(_str2 != null)_str2.Value = value;
			else if(_str2 == null)_str2 = new MemShuffle.ParamS_string(value);
		}
	}
	public string str3{
		get{return _str3 != null ? (string)_str3.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str3 = null;
			else if(_str3 != null)_str3.Value = value;
			else if(_str3 == null)_str3 = new MemShuffle.ParamS_string(value);
		}
	}
	public string str4{
		get{return _str4 != null ? (string)_str4.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str4 = null;
			else if(_str4 != null)_str4.Value = value;
			else if(_str4 == null)_str4 = new MemShuffle.ParamS_string(value);
		}
	}
	public string str5{
		get{return _str5 != null ? (string)_str5.Value : string.Empty;}
		set{
			if(value == null || value.Length == 0)	_str5 = null;
			else if(_str5 != null)_str5.Value = value;
			else if(_str5 == null)_str5 = new MemShuffle.ParamS_string(value);
		}
	}
}

/// <summary>
/// Plain public fields holding one skill as parsed. Each flag word also has two int halves:
/// skillflag0_0/skillflag0_1 and skillflag1_0/skillflag1_1.
/// </summary>
public class BattleBossSkill_J
{
	public int		skillid;
	public int		skillid0;
	public float 	skillparam0;
	public float	skillparam1;
	public float	skillparam2;
	public float	skillparam3;
	public float	skillparam4;
	public float	skillparam5;
	public float	skillparam6;
	public float	skillparam7;
	public float	skillparam8;
	public float	skillparam9;
	public long		skillflag;
	public long		skillflag1;
	public int		skillflag0_0;
	public int		skillflag0_1;
	public int		skillflag1_0;
	public int		skillflag1_1;
	/// <summary>
	/// String fields default to string.Empty rather than null. The chargemotion and str0 to str5
	/// setters treat that as clearing, while spmotname stores it as it is.
	/// </summary>
	public string	spmotname = string.Empty;
	public string	chargemotion = string.Empty;
	public float 	charge;
	public float 	atkspeed;
	public int 		iparam0;
	public int 		iparam1;
	public string 	str0 = string.Empty;
	public string 	str1 = string.Empty;
	public string 	str2 = string.Empty;
	public string 	str3 = string.Empty;
	public string 	str4 = string.Empty;
	public string 	str5 = string.Empty;

	/// <summary>
	/// Copies each value into the target through its setters, then builds the flag words. This
	/// object's own skillflag and skillflag1 fields are overwritten from their halves before being
	/// copied, so values parsed directly into those two fields have no effect.
	/// </summary>
	public void ToObject(BattleBossSkill obj)
	{
		obj.skillid = skillid;
		obj.skillid0 = skillid0;
		obj.skillparam0 = skillparam0;
		obj.skillparam1 = skillparam1;
		obj.skillparam2 = skillparam2;
		obj.skillparam3 = skillparam3;
		obj.skillparam4 = skillparam4;
		obj.skillparam5 = skillparam5;
		obj.skillparam6 = skillparam6;
		obj.skillparam7 = skillparam7;
		obj.skillparam8 = skillparam8;
		obj.skillparam9 = skillparam9;
		obj.spmotname = spmotname;
		obj.chargemotion = chargemotion;
		obj.charge = charge;
		obj.atkspeed = atkspeed;
		obj.iparam0 = iparam0;
		obj.iparam1 = iparam1;
		obj.str0 = str0;
		obj.str1 = str1;
		obj.str2 = str2;
		obj.str3 = str3;
		obj.str4 = str4;
		obj.str5 = str5;

		// The low half is masked with 0xFFFFFFFFL so a negative int does not sign-extend into the
		// upper bits, and the high half is shifted into bits 32 to 63. The two ranges do not
		// overlap, so the addition acts like a bitwise OR. Example: skillflag0_0 = -1 and
		// skillflag0_1 = 1 give 0xFFFFFFFF + 0x100000000 = 0x1FFFFFFFF.
		skillflag = ((int)skillflag0_0 & 0xFFFFFFFFL) + ((long)skillflag0_1<<32);
		skillflag1 = ((int)skillflag1_0 & 0xFFFFFFFFL) + ((long)skillflag1_1<<32);
		// Assigned after the halves are combined, so the target receives the assembled words.
		obj.skillflag = skillflag;
		obj.skillflag1 = skillflag1;
	}
}
