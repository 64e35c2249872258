/*
 * Holds one supporter ability's values, each inside a MemShuffle.ParamS wrapper and exposed
 * through a plain property that reads or writes the wrapper's Value. Most wrappers are created
 * once with a zero or empty default and updated in place. The four abi properties differ: zero is
 * represented by a null wrapper, a nonzero value creates or updates one, and reading a null
 * wrapper gives 0.
 */
using System;

/// <summary>
///  Memory Hack shuffle対策
/// </summary>
public class supAbilityParameter
{
	/// <summary>
	/// _abi0 to _abi2 start null, which reads as 0. _abi3 starts with a wrapper holding 0, and
	/// setting abi3 to 0 also replaces that wrapper with null.
	/// </summary>
	private MemShuffle.ParamS_int _abi0;
	private MemShuffle.ParamS_int _abi1;
	private MemShuffle.ParamS_int _abi2;
	private MemShuffle.ParamS_int _abi3 = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_int _abilityId = new MemShuffle.ParamS_int(0);
	public int ability_id { get {return _abilityId.Value;} set{_abilityId.Value=(value);} }

	private MemShuffle.ParamS_int _ability = new MemShuffle.ParamS_int(0);
	/// <summary>
	/// Stored as the enum's int value and cast back when read.
	/// </summary>
	public SUP_ABILITY_TYPE ability { get {return (SUP_ABILITY_TYPE)_ability.Value;} set{_ability.Value=(int)(value);} }

	private MemShuffle.ParamS_string _name = new MemShuffle.ParamS_string(string.Empty);
	public string name { get {return _name.Value;} set{_name.Value=(value);}  }

	private MemShuffle.ParamS_string _text = new MemShuffle.ParamS_string(string.Empty);
	public string text { get {return _text.Value;} set{_text.Value=(value);}  }

	private MemShuffle.ParamS_int _duplication = new MemShuffle.ParamS_int(0);
	/// <summary>
	/// supAbilityParameter_J.ToObject does not copy this field, so converted entries keep 0.
	/// </summary>
	public int duplication { get {return _duplication.Value;} set{_duplication.Value=(int)(value);} }

	private MemShuffle.ParamS_float _param0 = new MemShuffle.ParamS_float(0f);
	public float param0 { get {return _param0.Value;} set{_param0.Value=(value);}  }

	private MemShuffle.ParamS_float _param1 = new MemShuffle.ParamS_float(0f);
	public float param1 { get {return _param1.Value;} set{_param1.Value=(value);}  }

	private MemShuffle.ParamS_float _param2 = new MemShuffle.ParamS_float(0f);
	public float param2 { get {return _param2.Value;} set{_param2.Value=(value);}  }

	private MemShuffle.ParamS_float _param3 = new MemShuffle.ParamS_float(0f);
	public float param3 { get {return _param3.Value;} set{_param3.Value=(value);}  }

	private MemShuffle.ParamS_float _param4 = new MemShuffle.ParamS_float(0f);
	public float param4 { get {return _param4.Value;} set{_param4.Value=(value);}  }

	private MemShuffle.ParamS_float _param5 = new MemShuffle.ParamS_float(0f);
	public float param5 { get {return _param5.Value;} set{_param5.Value=(value);}  }

	private MemShuffle.ParamS_float _param6 = new MemShuffle.ParamS_float(0f);
	public float param6 { get {return _param6.Value;} set{_param6.Value=(value);}  }

	private MemShuffle.ParamS_int _iParam0 = new MemShuffle.ParamS_int(0);
	public int iParam0 { get {return _iParam0.Value;} set{_iParam0.Value=(value);} }

	private MemShuffle.ParamS_long _flag = new MemShuffle.ParamS_long(0);
	/// <summary>
	/// The incoming long is stored at its full width.
	/// </summary>
	public long flag { get {return _flag.Value;} set {_flag.Value=value;}  }



	public int abi0
	{
		get
		{
			return (_abi0 != null) ? _abi0.Value : 0;
		}
		set
		{
			// Zero drops the wrapper instead of storing 0, and a later nonzero value allocates a
			// new one; e.g. setting 5, then 0, then 7 leaves a fresh wrapper holding 7.
			if (value == 0)
			{
				_abi0 = null;
			}
			else if(_abi0 != null)
			{
				_abi0.Value = value;
			}
			else
			{
				if ( _abi0 == null )
					_abi0 = new MemShuffle.ParamS_int( value );
			}
		}
	}
	public int abi1
	{
		get
		{
			return (_abi1 != null) ? _abi1.Value : 0;
		}
		set
		{
			// Same rules as abi0: zero nulls the wrapper, and a nonzero value updates it or
			// creates one.
			if (value == 0)
			{
				_abi1 = null;
			}
			else if(_abi1 != null)
			{
				_abi1.Value = value;
			}
			else
			{
				if ( _abi1 == null )
					_abi1 = new MemShuffle.ParamS_int( value );
			}
		}
	}
	public int abi2
	{
		get
		{
			return (_abi2 != null) ? _abi2.Value : 0;
		}
		set
		{
			// Same rules as abi0: zero nulls the wrapper, and a nonzero value updates it or
			// creates one.
			if (value == 0)
			{
				_abi2 = null;
			}
			else if(_abi2 != null)
			{
				_abi2.Value = value;
			}
			else
			{
				if ( _abi2 == null )
					_abi2 = new MemShuffle.ParamS_int( value );
			}
		}
	}
	public int abi3
	{
		get
		{
			return (_abi3 != null) ? _abi3.Value : 0;
		}
		set
		{
			// Same rules as abi0, except that the wrapper created at construction is also dropped
			// when 0 is set.
			if(value == 0)
			{
				_abi3 = null;
			}
			else if(_abi3 != null)
			{
				_abi3.Value = value;
			}
			else
			{
				if ( _abi3 == null)
					_abi3 = new MemShuffle.ParamS_int( value );
			}
		}
	}
}
