/// <summary>
/// Holds total war event settings, plus an open check against server time.
/// </summary>
public class TotalWarInfo
{
	public int totalwar_id;
	public int event_start;
	public int close;
	public int event_end;
	public int event_days;
	public int token_cnt_per_request;
	public string banner_image;
	public int[] start_cnt;
	public int close_interval;
	public int first_border_ap;
	public int rest_border_ap;
	
	public bool isOpen()
	{
		int now = DataManager.getServerTime();
		// Both bounds are exclusive, and the window ends at close rather than at event_end.
		return( event_start < now && now < close );
	}        
}
