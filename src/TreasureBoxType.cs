/// <summary>
/// Five int box kinds, numbered 0 to 4 in declaration order.
/// </summary>
public enum TreasureBoxType : int
{
	box,
	stone,
	card,
	event_point,
	item
}
