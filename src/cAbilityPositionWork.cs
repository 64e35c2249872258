// アビリティ「回復力アップ」
public partial class BattleParam
{
	//! アビリティ「回復力アップ」の対象情報ワーク
	private class cAbilityPositionWork
	{
	}

	//! アビリティ「回復力アップ」の強化状態
	private struct sAbilityPositionPowerUpData
	{
	}
}
