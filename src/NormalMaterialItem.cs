/*
 * Fills a material icon cell. It shows the count as "×" followed by num, and loads the icon
 * texture through the material data looked up by itemID.
 */
using UnityEngine;

public class NormalMaterialItem : MonoBehaviour
{
	public UITexture _texture;
	public UILabel _label;

	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
	}

	public void Initialize( int itemID, int num )
	{
		_label.text = "×" + num;
		
		string temp = string.Empty;
		string itenName = string.Empty;
		ItemTreasureBox.GetIconName(TreasureKind.item, itemID, 0, out temp, out itenName);
		
		WeaponMaterialData itemData = DataManager.weaponRecipe.GetMaterialData(itemID);
		Texture2D tex = Resources.Load(itemData.GetFilePath() ) as Texture2D;
		_texture.mainTexture = tex;
	}
}
