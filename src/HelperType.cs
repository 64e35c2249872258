/// <summary>
/// Four int helper kinds numbered 0 to 3; Max at 4 equals the number of entries before it.
/// </summary>
public enum HelperType : int
{
	NonFriend,
	Friend,
	SpGuest,
	Teacher,
	Max
}
