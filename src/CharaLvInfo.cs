
/// <summary>
/// Plain data holder for a character's level and cap, attack, HP, experience rate, weapon and
/// option values, plus three weapon parameter slots.
/// </summary>
public class CharaLvInfo
{
	public int lv;
	public int maxlv;
	public int atk;
	public int hp;
	public float expRate = 0.0f;
	public int weaponid = 0 ;
	public int weaponlv;
	public int attackOpt = 0;		// 攻撃オプション
	public int criticalOpt = 0;		// クリティカルオプション
	public int guardOpt = 0;		// 防御オプション

    public WeaponParamType[] weaponParam = new WeaponParamType[3];
}
