/// <summary>
/// Three int-backed modes, numbered 0 to 2 in declaration order.
/// </summary>
public enum FRIENDREQ_MODE : int
{
	ENCOUNT,
	SEARCH,
	INVITE
}
