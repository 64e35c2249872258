/*
 * Shows one week's stamp sheet. Initialize places each day's main reward icon and sets the stamps
 * up to a given day. The owning panel then animates today's stamp with UpdateStamp, adds a
 * next-day arrow and may play the sheet flash.
 */
using UnityEngine;

public class PanelLoginBonusList : MonoBehaviour
{
	public GameObject[] _nullLoginBonusItem;
	public GameObject[] _nullNextArrow;

	public GameObject[] _stamp;
	public GameObject[] _stampBase;
	public GameObject[] _stampBase_Off;
	public GameObject[] _stampBase_On;

	public GameObject _animFlash;

	void Awake()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// this_week picks which week's rows supply each slot's first item; next week's sheet starts
	/// with no stamps.
	/// </summary>
	public void Initialize(int index, CardResourceManager texManager, Texture2D dummyIcon, bool this_week)
	{
		for (int i = 0; i < _nullLoginBonusItem.Length; i++)
		{
			ItemDetail mainItem = null;
			if (this_week)
			{
				mainItem = DataManager.session.login_bonus.this_week[i][0];
			}
			else
			{
				mainItem = DataManager.session.login_bonus.next_week[i][0];
			}

			// アイテムのみの表示
			if (mainItem != null)
			{
				GameObject obj = NGUITools.AddChild(_nullLoginBonusItem[i], Resources.Load("2D/Prefab/LoginBonus/LoginBonusItem") as GameObject);
				LoginBonusItem mainItemComponent = obj.GetComponent<LoginBonusItem>();
				mainItemComponent.Initialize(mainItem.type, mainItem.id, mainItem.val, texManager, dummyIcon);
			}
		}

		SetStampAdvance(this_week ? index : 0);
	}

	/// <summary>
	/// Days before day get a stamp and their base switched on, so day 3 stamps slots 0 to 2. The on
	/// and off arrays must be at least as long as _stampBase.
	/// </summary>
	public void SetStampAdvance(int day)
	{
		for (int j = 0; j < _stamp.Length; j++)
		{
			_stamp[j].SetActive((j < day));
		}

		for (int k = 0; k < _stampBase.Length; k++)
		{
			_stampBase_Off[k].SetActive((k >= day));
			_stampBase_On[k].SetActive((k < day));
		}
	}

	public void UpdateStamp(int index)
	{
		// An index past the last slot skips the animations but still plays the sound.
		if (index < _stamp.Length)
		{
			_stamp[index].SetActive(true);
			_stamp[index].GetComponent<Animation>().Play("LoginBonus_Stamp_In");
		}
		if (index < _stampBase.Length)
		{
			_stampBase[index].GetComponent<Animation>().Play("LoginBonus_Sheet_On");
		}

		SoundManager.GetSePlayer().PlaySE("SE_LOGIN_STAMP");
	}

	public void InitNextArrow(int day)
	{
		// Days past the end use the last arrow slot: with seven slots, day 9 goes to slot 6.
		int i = Mathf.Min(_nullNextArrow.Length-1, day);
		GameObject obj = NGUITools.AddChild(_nullNextArrow[i], Resources.Load("2D/Prefab/LoginBonus/NextArrow") as GameObject);
	}

	public void PlayFlash()
	{
		_animFlash.GetComponent<Animation>().Play("LoginBonus_Sheet_Eff");
	}
}
