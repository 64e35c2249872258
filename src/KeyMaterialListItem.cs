using UnityEngine;

/// <summary>
/// 武器作成のキー素材一覧の１行（キー素材のアイコンと名前、作れる武器、所持数/必要数）.
/// 押されると親に OnTapKey、情報ボタンで OnTapKeyInfo をレシピ付きで送る.
/// </summary>
public class KeyMaterialListItem : MonoBehaviour
{
	public UITexture _keyIcon;
	public UILabel _txtKeyName;
	public UILabel _txtWeaponName;
	public UILabel _txtKeyNum;
	public UISprite _rarityStar;
	public UISprite _weaponIcon;

	private GameObject _parent;
	private WeaponRecipeData _recipeData;

	public void Initialize(GameObject parent, WeaponRecipeData data)
	{
		_parent = parent;
		_recipeData = data;
		_txtKeyName.text = data.GetKeyMaterialName();
		_txtWeaponName.text = data.GetWeaponName();
		_rarityStar.spriteName = "main_gui_star_0" + Mathf.Clamp(data.GetWeaponRarity(), 1, 6);
		_weaponIcon.spriteName = string.Format("com_WeaponIconSmall_{0:D2}", (int)data.GetWeaponKind());
		_txtKeyNum.text = GetKeyNum(data) + "/" + data.required_num_key;
		_keyIcon.mainTexture = Resources.Load(data.GetKeyMaterialFilePath()) as Texture2D;
	}

	/// <summary>
	/// キー素材の所持数
	/// </summary>
	public static int GetKeyNum(WeaponRecipeData data)
	{
		WeaponMaterialData material = DataManager.weaponRecipe.GetMaterialData(data.key_material_id);
		if (material == null || material.item_id == -1) {
			return 0;
		}
		return DataManager.user.player.GetItemNum((ItemCode)material.item_id);
	}

	private void OnTap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parent.SendMessage("OnTapKey", _recipeData, SendMessageOptions.DontRequireReceiver);
	}

	private void OnTapInfo()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parent.SendMessage("OnTapKeyInfo", _recipeData, SendMessageOptions.DontRequireReceiver);
	}
}
