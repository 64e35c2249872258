/*
 * Lists recipe materials one category at a time under a UIGrid, with one tab button per category.
 * Initialize gives the tabs their category names and opens category 1. Each tab handler rebuilds
 * the list for its own category.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelNormalMaterialArchive : MonoBehaviour
{
	public UIGrid _grid;
	public UIImageButton[] _buttonCategory;
	public UILabel[] _labelCategory;


	private List<NormalMaterialArchiveListItem> _itemList;	// 生成したアイテムのリスト




	//--------------------------------------------------
	//!	起動関数
	void Awake ()
	{
		_itemList = new List<NormalMaterialArchiveListItem>();
	}
	
	
	
	//--------------------------------------------------
	//!	更新関数
	void Update ()
	{
	}
	
	
	
	//--------------------------------------------------
	//!	初期化
	public void Initialize ()
	{
		// Tab label i gets the name of category i+1, because categories start at 1.
		for ( int i=0; i<_labelCategory.Length; i++ ) {
			_labelCategory[i].text = DataManager.weaponRecipe.GetCategoryName( i+1 );
		}
		
		SetCategory( 1 );
	}
	
	
	
	//--------------------------------------------------
	//!	カテゴリ設定
	private void SetCategory ( int category )
	{
		// 古いデータ削除
		for ( int i=0; i<_itemList.Count; i++ ) {
			// Old entries are destroyed so that switching categories does not pile up list items.
			NGUITools.Destroy( _itemList[i].gameObject );
		}
		_itemList.Clear();

		// 素材リスト取得
		for ( int i=0; i<DataManager.weaponRecipe.material.Length; i++ ) {
			WeaponMaterialData materialData = DataManager.weaponRecipe.material[i];
			int itemID = materialData.item_id;
			// Skips materials that have no item (item_id -1) or whose item cannot be found in the
			// item data.
			if ( itemID == -1 || DataManager.item.find( itemID ) == null ) {
				continue;
			}
			if ( materialData.category_id != category ) {
				continue;	// どのカテゴリーに属しているかを見る
			}

			// アイテム情報
			GameObject instance = NGUITools.AddChild( _grid.gameObject, Resources.Load( "2D/Prefab/Blacksmith/NormalMaterialArchiveListItem" ) as GameObject );
			NormalMaterialArchiveListItem item = instance.GetComponent<NormalMaterialArchiveListItem>();
			// Pads the item id to three digits, so item 7 is named
			// "007_NormalMaterialArchiveListItem".
			instance.name = String.Format( "{0:D3}_NormalMaterialArchiveListItem", itemID );
			item.Initialize( gameObject, materialData );

			_itemList.Add( item );
		}

		// Lays out the grid again after its children have been replaced.
		_grid.Reposition();
		
		for ( int i=0; i<_buttonCategory.Length; i++ ) {
			_buttonCategory[i].isEnabled = true;
		}
		// Disables the tab of the current category so it cannot be tapped again. Category 1 maps
		// to button 0, so category must be between 1 and _buttonCategory.Length.
		_buttonCategory[ category-1 ].isEnabled = false;
	}
	
	
	
	//--------------------------------------------------
	//!	カテゴリ（武器素材）をタップされた
	public void OnTapCategory1 ()
	{
		SetCategory( 1 );
	}
	
	
	
	//--------------------------------------------------
	//!	カテゴリ（鉱石）をタップされた
	public void OnTapCategory2 ()
	{
		SetCategory( 2 );
	}
	
	
	
	//--------------------------------------------------
	//!	カテゴリ（炎）をタップされた
	public void OnTapCategory3 ()
	{
		SetCategory( 3 );
	}
	
	
	
	//--------------------------------------------------
	//!	カテゴリ（宝石）をタップされた
	public void OnTapCategory4 ()
	{
		SetCategory( 4 );
	}
}
