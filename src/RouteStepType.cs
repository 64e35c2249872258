/// <summary>
/// None is -1, which puts Chapter, Battle and Treasure at 0, 1 and 2.
/// </summary>
public enum RouteStepType : int
{
	None = -1,
	Chapter,
	Battle,
	Treasure
}
