/// <summary>
/// Nine int treasure kinds, from card at 0 through gold at 8.
/// </summary>
public enum TreasureKind : int
{
	card,
	chara_rf,
	weapon_rf,
	weapon_ev,
	item,
	stone,
	event_point,
	chara_lb,
	gold
}
