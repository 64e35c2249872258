using UnityEngine;

/// <summary>
/// キー素材図鑑の１行（キー素材のアイコンと名前、作れる武器とレア度、所持数）.
/// </summary>
public class KeyMaterialArchiveListItem : MonoBehaviour
{
	public UITexture _keyIcon;
	public UILabel _txtKeyName;
	public UILabel _txtWeaponName;
	public UILabel _txtKeyNum;
	public UISprite _rarityStar;

	public void Initialize(GameObject parent, WeaponRecipeData data)
	{
		_txtKeyName.text = data.GetKeyMaterialName();
		_txtWeaponName.text = data.GetWeaponName();
		_rarityStar.spriteName = "main_gui_star_0" + Mathf.Clamp(data.GetWeaponRarity(), 1, 6);
		_txtKeyNum.text = "所持数：" + KeyMaterialListItem.GetKeyNum(data);
		_keyIcon.mainTexture = Resources.Load(data.GetKeyMaterialFilePath()) as Texture2D;
	}
}
