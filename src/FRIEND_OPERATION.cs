/// <summary>
/// Four int-backed operations, numbered 0 through 3 in declaration order.
/// </summary>
public enum FRIEND_OPERATION : int
{
	ACCEPT,
	RELEASE,
	OFFER,
	REMOVE_OFFER
}
