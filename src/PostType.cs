/// <summary>
/// Four int states, from None at 0 through NotPost at 3.
/// </summary>
public enum PostType : int
{
	None,
	Wait,
	Post,
	NotPost
}
