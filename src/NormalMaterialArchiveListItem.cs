/*
 * Fills one archive list row for a weapon material. When item_id is not -1 it reads the player's
 * owned count, gets the display name, loads the icon from the data's file path, shows name and
 * count, narrows the name to fit, and fills the bonus labels. The area textures are then hidden in
 * every case.
 */
using UnityEngine;

public class NormalMaterialArchiveListItem : MonoBehaviour
{
	[SerializeField]
	public UILabel _labelName;

	[SerializeField]
    public UILabel _labelNum;

	[SerializeField]
	public UITexture _textureIcon;

	[SerializeField]
	public UILabel[] _labelBonus;

	[SerializeField]
	public UITexture[] _textureArea;

	private GameObject _owner;

	private WeaponMaterialData _weaponMaterialData;

	private readonly float _maxNameWidth = 200f;

	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
	}

	public void Initialize( GameObject owner, WeaponMaterialData data )
	{
		_owner = owner;
		_weaponMaterialData = data;

		// Iconの設定
		int itemID = data.item_id;
		// With item_id -1, the icon, name, count and bonus labels keep their current contents.
		if( itemID != -1 )
		{
            int itemNum = DataManager.user.player.GetItemNum((ItemCode)itemID);

			string temp = string.Empty;
			string itenName = string.Empty;
			ItemTreasureBox.GetIconName (TreasureKind.item, itemID, itemNum, out temp, out itenName);

            Texture2D tex = Resources.Load(data.GetFilePath()) as Texture2D;
            _textureIcon.mainTexture = tex;
			_labelName.text = itenName;
			_labelNum.text = "×" + itemNum;

			// 名前幅の最大値制限
			Vector3 size = _labelName.cachedTransform.localScale;
			Vector2 sizeF = _labelName.font.CalculatePrintedSize( _labelName.text, true, UIFont.SymbolStyle.None );
			// The on-screen width is the printed width times the vertical scale. For example, a y
			// scale of 20 and a printed width of 15 give 300. That is over 200, so x becomes 20 ×
			// 200/300 ≈ 13.3, which squeezes the name to 200 wide without changing its height.
			float width = size.y * sizeF.x;
			if( width > _maxNameWidth )
			{
				size.x = ( size.y ) * ( _maxNameWidth / width );
			}
			else
			{
				size.x = size.y;
			}
			_labelName.cachedTransform.localScale = size;

			// ボーナス設定
			for( int i = 0; i < _labelBonus.Length; i++ )
			{
				// bp_id is read at each bonus label index, so it needs at least as many entries as
				// _labelBonus.
				MaterialBonusParam bonusParam = DataManager.weaponRecipe.GetBonusParam( data.bp_id[i] );
				if( bonusParam != null )
				{
					// The shown name is chosen by the bonus's first grade value.
					_labelBonus[i].text = WeaponInfo._paraNameList[bonusParam.grade[0]];
				}
				else
				{
					_labelBonus[i].text = "-";
				}
			}
		}

		for( int i = 0; i < _textureArea.Length; i++ )
		{
			_textureArea[i].cachedGameObject.SetActive( false );
		}
	}
}
