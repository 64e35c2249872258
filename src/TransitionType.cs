/// <summary>
/// Three int transitions: None at 0, Fade at 1 and FadeWait at 2.
/// </summary>
public enum TransitionType : int
{
	None,
	Fade,
	FadeWait
}
