/*
 * Shows a reward count suffixed with 枚 and shows the icon only for bonus rewards.
 */
using UnityEngine;

/// <summary>
/// ハイ＆ロー報酬表示
/// </summary>
public class HighAndLowRewardItem : MonoBehaviour
{
	public UILabel _labelReward;
	public GameObject _rouletteIcon;
	private GameObject _parent;

	void Awake()
	{
	}
	
	public void Initialize( int reward, bool isBonus )
	{
		_labelReward.text = reward + "枚";

		// Larger amounts get a narrower x scale: 150000 uses 48, 25000 uses 52 and 9999 uses 54.
		if ( reward >= 100000 )
		{
			_labelReward.transform.localScale = new Vector3( 48, 54, 1 );
		}
		else if ( reward >= 10000 )
		{
			_labelReward.transform.localScale = new Vector3( 52, 54, 1 );
		}
		else
		{
			_labelReward.transform.localScale = new Vector3( 54, 54, 1 );
		}
		_rouletteIcon.SetActive(isBonus);
	}
}
