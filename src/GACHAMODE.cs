/// <summary>
/// Six int modes numbered 0 to 5; the three tutorial values are 3 to 5.
/// </summary>
public enum GACHAMODE : int
{
	NORMAL,
	STONE,
	PREMIUM,
	TUTORIAL_1,
	TUTORIAL_2,
	TUTORIAL_3
}
