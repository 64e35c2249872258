/// <summary>
/// Describes a cover event with two half-open time windows: the distribution window (dist_start to
/// dist_end) drives isOpen, and the event window (event_start to event_end) drives isPlayable.
/// </summary>
public class CoverEvent
{
	public int	cover_id;
	public int	area_id;
	public int	dist_start;
	public int	dist_end;
	public int	event_start;
	public int	event_end;
	public string name;
	public float	normal_fever;
	public float	great_fever;
	public string bgm;
	public int[]	sp_cards;

    public bool isOpen
	{
		get
		{
			int now = DataManager.getServerTime();
			return (dist_start <= now && now < dist_end);
		}
	}
	
	public bool isPlayable
	{
		get
		{
			int now = DataManager.getServerTime();
			return (event_start <= now && now < event_end);
		}
	}
}
