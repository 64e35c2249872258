/*
 * Configures a support-ability row for a character by toggling its GameObject and naming its
 * button after the second skill id, formatted as a four-digit ability key.
 */
using UnityEngine;

public class SupportAbilityController : MonoBehaviour
{
	public UILabel _labelAbilityName;

	public UILabel _labelAtk;

	public UILabel _labelHP;

	public GameObject _goButton;

	public void Init(bool bEnable, charaParameter chara)
	{
		bEnable = false;
		base.gameObject.SetActive(bEnable);
		if (!bEnable)
		{
			return;
		}
		int[] skillid = chara.skillid;
		skillParameter skillParameter = DataManager.skill.get(skillid[1]);
		string name = "1_" + string.Format("Ability_{0:D4}_", skillParameter.skillid) + "T";
		this._goButton.name = name;
	}
}
