// アビリティ「ガードボーナスアップのシールド」
public partial class BattleParam
{
	//! アビリティ「ガードボーナスアップのシールド」の対象情報ワーク
	private class cAbilityGuardUpWork
	{
	}

	//! アビリティ「ガードボーナスアップのシールド」の強化状態
	private struct sAbilityGuardUpPowerUpData
	{
	}
}
