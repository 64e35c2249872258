// アビリティ「デバフ数に応じて攻撃力アップ」
public partial class BattleParam
{
	//! アビリティ「デバフ数に応じて攻撃力アップ」の対象情報ワーク
	private class cAbilityStateCountWork
	{
		//! スキルの param0 で数える側を選ぶ: 0 は自分の側、1 は相手側、それ以外は両方
		internal static eCharaType TargetCharaCountType(eCharaType chara_type, int param0)
		{
			switch (param0) {
			case 0:
				// Returned unchanged, so a chara_type of ALL already counts both sides here.
				return chara_type;
			case 1:
				// PLAYER maps to ENEMY, and every other type, ALL included, maps to PLAYER.
				return (chara_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
			default:
				return eCharaType.ALL;
			}
		}
	}

	//! アビリティ「デバフ数に応じて攻撃力アップ」の強化状態
	private struct sAbilityStateCountPowerUpData
	{
	}
}
