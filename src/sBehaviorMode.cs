/// <summary>
/// Groups a character type, move type, battle type and level with an array of behavior modes.
/// </summary>
public struct sBehaviorMode
{
	public eCharaType _charaType;

	public MOVE_TYPE _moveType;

	public BATTLE_TYPE _battleType;

	public int _level;

	public eBehaviorMode[] _modeArray;
}
