/// <summary>
/// Pairs title and message text with one USER_FLAGS value.
/// </summary>
public struct sFirstDescItem
{
	public string title;

	public string message;

	public USER_FLAGS flag;
}
