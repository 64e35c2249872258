/// <summary>
/// 「総合勢力戦」の管理.
/// </summary>
public class daTotalWar
{
	public TotalWarData data;
	public TotalWarTargetData targetdata;

	public TotalWarClientData clientData;

	/// <summary>
	/// Only clientData is created here; data and targetdata stay null until they are assigned.
	/// </summary>
	public daTotalWar()
	{
		this.clientData = new TotalWarClientData();
	}

	/// <summary>
	/// 進行中のデータをクリア
	/// </summary>
	public void ClearProgress()
	{
	}
}
