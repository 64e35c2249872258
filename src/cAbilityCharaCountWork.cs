// アビリティ「同時攻撃キャラが多いとパワーアップ」
public partial class BattleParam
{
	//! アビリティ「同時攻撃キャラが多いとパワーアップ」の対象情報ワーク
	private class cAbilityCharaCountWork
	{
	}

	//! アビリティ「同時攻撃キャラが多いとパワーアップ」の強化状態
	private struct sAbilityCharaCountPowerUpData
	{
	}
}
