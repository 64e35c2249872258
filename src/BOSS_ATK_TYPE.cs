/// <summary>
/// ボスの攻撃の種類
/// </summary>
public enum BOSS_ATK_TYPE
{
	/// <summary>
	/// Normal is -1, so wing_attack01 becomes 0 and Max becomes 6.
	/// </summary>
	Normal = -1,
	wing_attack01,
	tail_attack01,
	breath_attack_depth01,
	breath_attack_width01,
	howling01,
	earthquake_attack01,
	
	Max,
}
