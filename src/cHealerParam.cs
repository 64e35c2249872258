// ヒーラー回復パラメータ
public partial class BattleParam
{
	//! ヒーラー回復パラメータ(sHealerParam の値を持つ)
	private class cHealerParam
	{
		internal sHealerParam _param;
	}
}
