// アビリティ「デバフ解除時に回復」
public partial class BattleParam
{
	private partial class cAbilityStateCountHealWork
	{
		/// <summary>
		/// Only BattleParam code can reach this, since the enclosing work class is private to it.
		/// </summary>
		internal skillParameter _ability;		//!< アビリティ
		internal eCharaType _Charatype;			//!< 数えるキャラの側
	}
}
