/// <summary>
/// Two int kinds: Place at 0 and Route at 1.
/// </summary>
public enum QuestKind : int
{
	Place,
	Route
}
