// アビリティ「被弾時にパワーが上がり、通常攻撃時にリセット」
public partial class BattleParam
{
	//! アビリティ「被弾時にパワーが上がり、通常攻撃時にリセット」の対象情報ワーク
	private class cAbilityHitNormalPlusWork
	{
	}

	//! アビリティ「被弾時にパワーが上がり、通常攻撃時にリセット」の強化状態
	private struct sAbilityHitNormalPlusPowerUpData
	{
	}
}
