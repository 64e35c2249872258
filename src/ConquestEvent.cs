/// <summary>
/// Describes a subjugation event and when it can be joined. isOpen checks only the server time
/// against the half-open window from event_start to event_end. isPlayable adds an unlock check: the
/// player must be past the border quest in the main story, or must have reached that quest's last
/// chapter on a route. isBefore and isAfter look at each edge of the window separately.
/// </summary>
public class ConquestFullAttackParam {
	public float	atk_up;
	public float	hp_up;
	public bool		mana;
}

public class ConquestEvent
{
    public int subjugation_id;
    public int event_start;
    public int event_end;
    public string name;
    public int close;
    public int border_quest_id;
    public UnityEngine.Vector2 own_base_position;
    public int last_boss_expedition_cnt;
    public bool disable_continue;
    public int day_bg;
    public int night_bg;
    public int suicide_id;
    public int bg;
    public int cmdMax;
    public int recovery_time;
    public ConquestFullAttackParam full_atk_params;
    public bool retry_mana;
	
    /// <summary>
    /// At now == event_end this is false, and isAfter is false as well, because isAfter uses a
    /// strict comparison.
    /// </summary>
    public bool isOpen
	{
		get
		{
			int now = DataManager.getServerTime();
			return (event_start <= now && now < event_end);
		}
	}
		
	/// <summary>
	/// With border episode index 3 step 2, a next main quest at index 3 step 4 counts as cleared,
	/// and one at index 3 step 2 does not.
	/// </summary>
	public bool isPlayable
	{
		get
		{
			int now = DataManager.getServerTime();
			
			// 解禁クエストをクリアしているか
			QuestDigest next = DataManager.quest.nextMainQuest;
			bool is_cleared = false;
			// Having no next main quest counts as having passed the border.
			if( next == null ) {
				is_cleared = true;
			}
			
			// クリアクエストで比較
			if( is_cleared == false ){
				if( next != null ){
					EpisodeDesc next_episode = DataManager.episode.getEpisodeDesc( next.quest_id );
					EpisodeDesc border_episode = DataManager.episode.getEpisodeDesc( border_quest_id );
					if( next_episode == null || border_episode == null ) {
						// If either episode description is missing, the event is not playable,
						// whatever the time is.
						return false;
					}
					if( next_episode.index > border_episode.index ) {
						is_cleared = true;
					}
					else if( next_episode.index == border_episode.index && next_episode.step > border_episode.step ) {
						is_cleared = true;
					}
					
					if( is_cleared == false ) {
						// Fallback when the main story has not passed the border: the border quest
						// itself may count as cleared through a route.
						if( isClearedRouteQuest( border_quest_id ) == true ) {
							is_cleared = true;
						}
					}
				}
			}
			
			return (event_start <= now && now < event_end && is_cleared );
		}
	}
	
	public bool isBefore
	{
		get { 
			// An entry with no valid id counts as both before and after the event.
			if (subjugation_id <= 0) {
				return true;
			}
			// A start time of zero is treated as "not before".
			if (event_start == 0) {
				return false;
			}
			int now = DataManager.getServerTime();
			return now < event_start; 
		}
	}
	public bool isAfter
	{
		get { 
		  	if (subjugation_id <= 0) {
				return true;
			}
			// An end time of zero is treated as "not over yet".
			if (event_end == 0) {
				return false;
			}
			int now = DataManager.getServerTime();
			return event_end < now; 
		}
	}
	/// <summary>
	/// Returns true only when the quest has a digest, that digest is a route quest, and the route
	/// is in its last chapter.
	/// </summary>
	bool isClearedRouteQuest( int quest_id )
	{
		QuestDigest digest = DataManager.quest.findDigest( quest_id );
		if( digest == null ) {
			return false;
		}
		
		return digest.isRouteQuest && digest.isLastChapter();
	}
}
