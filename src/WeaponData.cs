/// <summary>
/// Plain weapon stat record plus weapon BP types. WeaponBP keeps three WeaponParamType ids in
/// MemShuffle.ParamS_int wrappers, which default to 1, 2 and 3.
/// </summary>
public class WeaponData
{
	public int weaponid;
	public int weaponlv;
	public int weaponAttack;
	public int weaponCritical;
	public int weaponGuard;
}

public class WeaponBP_J
{
	public int[] bp_id = null;
}

public class WeaponBP
{
	MemShuffle.ParamS_int bp_id0 = new MemShuffle.ParamS_int(1);
	MemShuffle.ParamS_int bp_id1 = new MemShuffle.ParamS_int(2);
	MemShuffle.ParamS_int bp_id2 = new MemShuffle.ParamS_int(3);

	/// <summary>
	/// Stored as an int in the wrapper and cast back to WeaponParamType on read.
	/// </summary>
	public WeaponParamType bpID0 {
		get { return (WeaponParamType)bp_id0.Value; }
		set { bp_id0.Value = (int)value; }
	}

	public WeaponParamType bpID1 {
		get { return (WeaponParamType)bp_id1.Value; }
		set { bp_id1.Value = (int)value; }
	}

	public WeaponParamType bpID2 {
		get { return (WeaponParamType)bp_id2.Value; }
		set { bp_id2.Value = (int)value; }
	}
}
