/// <summary>
/// 押し続け情報.
/// </summary>
public class PressRpeatData
{

	/// <summary>
	/// 更新タイミング.
	/// </summary>
	public float _timing;
	
	/// <summary>
	/// 更新数量.
	/// </summary>
	public int _rate;
	
	/// <summary>
	/// 更新加速を始める基準回数.
	/// </summary>
	public int _startCnt;

}
