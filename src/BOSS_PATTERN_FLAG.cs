/// <summary>
/// ボスAI条件フラグ
/// </summary>
public enum BOSS_PATTERN_FLAG
{
	/// <summary>
	/// Values run from 0 in declaration order, and each flag is followed by its negation.
	/// </summary>
	CHANGE_FORM,
	NON_CHANGE_FORM,
	SSKILL_FULL,
	NON_SSKILL_FULL,
}
