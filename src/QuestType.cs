/// <summary>
/// None is -1, so Chara starts at 0 and Max lands at 8.
/// </summary>
public enum QuestType : int
{
	None = -1,
	Chara,
	Campaign,
	Main,
	Other,
	Free,
	Sub,
	Event,
	Side,
	Max
}
