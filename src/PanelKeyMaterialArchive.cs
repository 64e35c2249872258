/*
 * Lists the key materials of weapon recipes for one weapon category at a time. SetCategory
 * rebuilds the grid: it destroys the current list items and walks every recipe. It keeps a recipe
 * only when its key material, item, evolve and resulting weapon data all exist and the weapon type
 * matches, then creates a list item for it and repositions the grid. The nine tap handlers each
 * switch to one category, and the current category's button is disabled while the others are
 * enabled. Initialize shows swords first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キーマテリアル図鑑パネル.
/// </summary>
public class PanelKeyMaterialArchive : MonoBehaviour
{
	/// <summary>リスト親.</summary>
	public UIGrid			_grid				= null;
	/// <summary>カテゴリボタン.</summary>
	public UIImageButton[]	_buttonCategory		= null;

	private List<KeyMaterialArchiveListItem>		_itemList			= null;

	/******************************/
	//Awake.
	void Awake()
	{
		// Created in Awake so SetCategory can clear it even on its first call.
		_itemList			= new List<KeyMaterialArchiveListItem>();
	}

	/******************************/
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
	}

	//=============================================.
	//.
	//=============================================.
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		// とりあえず剣
		SetCategory( WeaponKind.SWORD );
	}

	//=============================================.
	//.
	//=============================================.
	/// <summary>
	/// カテゴリ切り替え.
	/// </summary>
	private void SetCategory( WeaponKind category )
	{
		for( int i = 0 ; i < _itemList.Count ; i++ )
		{
			NGUITools.Destroy( _itemList[ i ].gameObject );
		}

		_itemList.Clear();

		// Recipes are read by index from 0 to recipe.Length - 1; a missing link anywhere in the
		// chain below skips that recipe rather than stopping the loop.
		for( int i = 0 ; i < DataManager.weaponRecipe.recipe.Length ; i++ )
		{
			WeaponRecipeData		recipeData		= DataManager.weaponRecipe.GetWeaponRecipeData( i );

			WeaponMaterialData		keyMaterialData	= DataManager.weaponRecipe.GetMaterialData( recipeData.key_material_id );

			if( keyMaterialData == null )
			{	// キーマテリアルデータ無い
				continue;
			}

			int		item_id		= keyMaterialData.item_id;

			// An item_id of -1 marks a material that is not a key material.
			if( item_id == -1 )
			{	// キーマテリアルでない
				continue;
			}

			ItemDesc	n2dItem		= DataManager.item.find( item_id );

			if( n2dItem == null )
			{	// アイテムデータ無い
				continue;
			}

			weaponEvolve	weaponEvolveData	= DataManager.weapon.getEvolve( recipeData.evolve_id );

			if( weaponEvolveData == null )
			{	// 進化データ無い
				continue;
			}

			// The type comes from the evolution's destination weapon, evol_dst, so a recipe is
			// grouped by the weapon it produces.
			weaponParameter	weaponParamData		= DataManager.weapon.get( weaponEvolveData.evol_dst );

			if( weaponParamData == null )
			{	// 武器データ無い
				continue;
			}

			if( weaponParamData.type != category )
			{	// カテゴリが違う
				continue;
			}

			GameObject		parts	= NGUITools.AddChild( _grid.gameObject, Resources.Load( "2D/Prefab/Blacksmith/KeyMaterialArchiveListItem" ) as GameObject );

			// The evolve_id is zero-padded to three digits, e.g. 7 gives
			// "007_KeyMaterialArchiveListItem", so names up to 999 compare in numeric order as
			// strings.
			parts.name = string.Format( "{0:D3}_KeyMaterialArchiveListItem" , recipeData.evolve_id );

			KeyMaterialArchiveListItem		archiveListItem	= parts.GetComponent<KeyMaterialArchiveListItem>();

			archiveListItem.Initialize( gameObject, recipeData );

			_itemList.Add( archiveListItem );
		}

		// Lays out the new children once all of them have been added.
		_grid.Reposition();

		for( int i = 0 ; i < _buttonCategory.Length ; i++ )
		{
			_buttonCategory[ i ].isEnabled = true;
		}

		// Button order is fixed, index 0 for SWORD through index 8 for RIFLE; the current
		// category's button is disabled so it cannot be tapped again.
		switch( category )
		{
			case WeaponKind.SWORD:	_buttonCategory[ 0 ].isEnabled = false;	break;
			case WeaponKind.AXE:	_buttonCategory[ 1 ].isEnabled = false;	break;
			case WeaponKind.MACE:	_buttonCategory[ 2 ].isEnabled = false;	break;
			case WeaponKind.BOW:	_buttonCategory[ 3 ].isEnabled = false;	break;
			case WeaponKind.EVIL:	_buttonCategory[ 4 ].isEnabled = false;	break;
			case WeaponKind.HOLY:	_buttonCategory[ 5 ].isEnabled = false;	break;
			case WeaponKind.FIST:	_buttonCategory[ 6 ].isEnabled = false;	break;
			case WeaponKind.GUN:	_buttonCategory[ 7 ].isEnabled = false;	break;
			case WeaponKind.RIFLE:	_buttonCategory[ 8 ].isEnabled = false;	break;
		}
	}	// カテゴリ切り替え

	/******************************/
	/// <summary>
	/// カテゴリ1タップ.
	/// </summary>
	public void OnTapCategory1()
	{
		SetCategory( WeaponKind.SWORD );
	}

	/******************************/
	/// <summary>
	/// カテゴリ2タップ.
	/// </summary>
	public void OnTapCategory2()
	{
		SetCategory( WeaponKind.AXE );
	}

	/******************************/
	/// <summary>
	/// カテゴリ3タップ.
	/// </summary>
	public void OnTapCategory3()
	{
		SetCategory( WeaponKind.MACE );
	}

	/******************************/
	/// <summary>
	/// カテゴリ4タップ.
	/// </summary>
	public void OnTapCategory4()
	{
		SetCategory( WeaponKind.BOW );
	}

	/******************************/
	/// <summary>
	/// カテゴリ5タップ.
	/// </summary>
	public void OnTapCategory5()
	{
		SetCategory( WeaponKind.EVIL );
	}

	/******************************/
	/// <summary>
	/// カテゴリ6タップ.
	/// </summary>
	public void OnTapCategory6()
	{
		SetCategory( WeaponKind.HOLY );
	}

	/******************************/
	/// <summary>
	/// カテゴリ7タップ.
	/// </summary>
	public void OnTapCategory7()
	{
		SetCategory( WeaponKind.FIST );
	}

	/******************************/
	/// <summary>
	/// カテゴリ8タップ.
	/// </summary>
	public void OnTapCategory8()
	{
		SetCategory( WeaponKind.GUN );
	}

	/******************************/
	/// <summary>
	/// カテゴリ9タップ.
	/// </summary>
	public void OnTapCategory9()
	{
		SetCategory( WeaponKind.RIFLE );
	}
}
