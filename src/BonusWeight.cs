//--------------------------------------------------------------------------------
//	@ボーナス補正クラス（★待機時間★）
//--------------------------------------------------------------------------------
public class BonusWeight
{
	//--------------------------------------------------------------------------------
	//	@public変数
	//--------------------------------------------------------------------------------
	public int	bp_id;
	public int	bp_wait;
	public int	grade;

	/// <summary>
	/// Takes no arguments and sets bp_id, bp_wait and grade to zero, so callers must assign every
	/// field after construction before the instance carries real values.
	/// </summary>
	public BonusWeight ()
	{
		bp_id		= 0;
		bp_wait		= 0;
		grade		= 0;
	}
}
