/*
 * Each setter writes one value straight into its own label; lane and odds are integers shown as
 * plain decimal text, so odds 12 shows as "12".
 */
using UnityEngine;

//! カジノレースの走者1人分のオッズ表示(レーン、名前、オッズ、評価、予想、顔)
public class OddsPanel : MonoBehaviour
{
	public UITexture _texture;			//!< 走者の顔
	public UILabel _laneLabel;
	public UILabel _nameLabel;
	public UILabel _oddsLabel;
	public UILabel _reviewLabel;
	public UILabel _forecastLabel;

	public void setLane(int lane)
	{
		_laneLabel.text = lane.ToString();
	}

	public void setName(string name)
	{
		_nameLabel.text = name;
	}

	public void setOdds(int odds)
	{
		_oddsLabel.text = odds.ToString();
	}

	public void setReview(string review)
	{
		_reviewLabel.text = review;
	}

	public void setForecast(string forecast)
	{
		_forecastLabel.text = forecast;
	}
}
