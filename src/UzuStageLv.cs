/// <summary>
/// StageLv_Invalid is 0, so StageLv_01 through StageLv_10 equal 1 through 10, and Max is 11.
/// </summary>
public enum UzuStageLv : int
{
	StageLv_Invalid,
	StageLv_01,
	StageLv_02,
	StageLv_03,
	StageLv_04,
	StageLv_05,
	StageLv_06,
	StageLv_07,
	StageLv_08,
	StageLv_09,
	StageLv_10,
	Max
}
