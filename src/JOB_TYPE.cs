/// <summary>
/// Six int job kinds numbered 0 to 5, with MAX at 6.
/// </summary>
public enum JOB_TYPE : int
{
	WARRIOR,
	ARCHERY,
	WIZARD,
	HEALER,
	SHIELD,
	ALMIGHTY,
	MAX
}
