// アビリティ「通常攻撃時に攻撃Upのシールド」
public partial class BattleParam
{
	//! アビリティ「通常攻撃時に攻撃Upのシールド」の対象情報ワーク
	private class cAbilityHitNormalWork
	{
	}

	//! アビリティ「通常攻撃時に攻撃Upのシールド」の強化状態
	private struct sAbilityHitNormalPowerUpData
	{
	}
}
