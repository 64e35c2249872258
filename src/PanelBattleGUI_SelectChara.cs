/*
 * Holds a character and a face texture for a selectable battle button; Select passes that
 * character to the assigned callback and does nothing if none is set.
 */
using UnityEngine;

public class PanelBattleGUI_SelectChara : MonoBehaviour
{
	public void Select()
	{
		if (this._lamdaCallback != null)
		{
			this._lamdaCallback(this._selectChara);
		}
	}

	public void setTexture(Texture2D tex)
	{
		this._uiTexture.mainTexture = tex;
	}

	public PanelBattleGUI_SelectChara.lamda_callback_func _lamdaCallback;

	public CharaBehavior _selectChara;

	public UITexture _uiTexture;

	public StatusGage _statusGage;

	public delegate void lamda_callback_func(CharaBehavior select_chara);
}
