/// <summary>
/// kGuard is -1, which makes kCounter follow as 0.
/// </summary>
public enum eGuardType : int
{
	kGuard = -1,
	kCounter
}
