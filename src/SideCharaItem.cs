/*
 * SetSideCharacter stores the panel and character and fills in the name and job icon; OnClick
 * hands the stored character back to that panel.
 */
using UnityEngine;

/// <summary>
/// 戦闘中の控えキャラクター一覧の１枠. 押されると一覧パネルにそのキャラクターへの交代を頼む.
/// </summary>
public class SideCharaItem : MonoBehaviour
{
	public UILabel _txtName;
	public UISprite _jobIcon;

	private PanelSideCharacter _panel;
	private CharaBehavior _chara;

	public void SetSideCharacter(PanelSideCharacter panel, CharaBehavior chara)
	{
		_panel = panel;
		_chara = chara;
		charaParameter param = chara._param.getCharaParameter();
		// Without a parameter the name is blank and the job icon hidden; jobtype 3, for example,
		// selects sprite main_gui_icon_type_03.
		_txtName.text = (param != null) ? param.name : string.Empty;
		_jobIcon.cachedGameObject.SetActive(param != null);
		if (param != null) {
			_jobIcon.spriteName = string.Format("main_gui_icon_type_{0:D2}", (int)param.jobtype);
		}
	}

	private void OnClick()
	{
		// Clicks do nothing until SetSideCharacter has run.
		if (_panel != null && _chara != null) {
			_panel.SelectCharacter(_chara);
		}
	}
}
