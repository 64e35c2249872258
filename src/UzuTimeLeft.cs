/*
 * Shows the time remaining until EndTime, counted from the server time, refreshed about every 0.9
 * seconds.
 */
using UnityEngine;

public class UzuTimeLeft : MonoBehaviour 
{
	public int StartTime { get; set; }
	public int EndTime { get; set; }
	
	public UILabel _txt;

	/// <summary>
	/// Starts negative so the first Update refreshes the label straight away.
	/// </summary>
	private float _timer = -1.0f;

	public void Update()
	{
		_timer -= Time.deltaTime;
		if (_timer <= 0.0f) {
			_timer = 0.9f;
			exec ();
		} 
	}
	public void exec()
    {
        System.DateTime start = DataManager.getDateTime(DataManager.getServerTime());
        System.DateTime end = DataManager.getDateTime(EndTime);
		System.TimeSpan diff = end - start;

		// Only the largest non-zero unit is shown: 1 day 5 hours shows "1日". A negative or zero
		// difference shows 0 seconds.
		if (diff.Days > 0)
		{
			_txt.text = "残り: " + diff.Days + "日";
		}
		else if (diff.Hours > 0)
		{
			_txt.text = "残り: " + diff.Hours + "時間";
		}
		else if (diff.Minutes > 0)
		{
			_txt.text = "残り: " + diff.Minutes + "分";
		}
		else if (diff.Seconds > 0)
		{
			_txt.text = "残り: " + diff.Seconds + "秒";
		}
		else
		{
			_txt.text = "残り: 0秒";
		}
	}
}
