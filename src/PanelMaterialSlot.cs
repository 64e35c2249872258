/*
 * Shows one material slot of a crafting recipe: the required count, the usable category, a gauge
 * value taken from the evolve target weapon, the materials the player has put in, and a fire
 * status panel. Initialize fills the slot from recipe data, and SetNormalMaterial then puts in the
 * chosen materials and fixes the category. OnRemove and RemoveAll clear the slot. The owner object
 * hears about changes only through SendMessage calls (UpdateUseMaterialDataList and
 * OnTapMaterial), so it must handle those names. UpdateNum keeps the count label in step,
 * switching between the two labels in _labelNum once the requirement is met.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelMaterialSlot : MonoBehaviour
{
	public UILabel _labelTitle;	// タイトル
	public UILabel[] _labelNum;	// 素材の個数（2種類）
	public UILabel _labelCategory;	// 素材のカテゴリ
	public UILabel _labelGauge;		// 強化・進化先のゲージ値
	public GameObject _nullFireStatus;	// 炎色反応を入れる場所
	public GameObject[] _nullNormalMaterialItem;	// 通常素材を入れる場所
	public UIButton _button;	// ボタン
	public UITweener _tweener;	// アニメーション
	public UnityEngine.GameObject _nullMessage;		// テキストを入れる場所（データに記載してないのを設置します）


	private GameObject _owner;
	private int	 _index;	// 何番目に表示されているか
	/// <summary>
	/// Set from required_num only when recipe data is given. A null Initialize keeps the old value.
	/// </summary>
	private int  _needNum;	// 必要な数
	private PanelFireStatus _panelFireStatus;	// 炎色反応
	private List<NormalMaterialItem> _itemList;		// 生成したオブジェクトのリスト
	private int _category;			// 指定カテゴリ　0...指定なし　1以上...指定あり
	/// <summary>
	/// Set from the category of the first material passed to SetNormalMaterial, and set back to 0
	/// when the slot is emptied.
	/// </summary>
	private int _fixCategory;				// 確定カテゴリ　0...未確定　1以上...確定
	/// <summary>
	/// After SetNormalMaterial this is the caller's own list object, not a copy, so clearing it in
	/// RemoveAll also empties the caller's list.
	/// </summary>
	private List<UseMaterialData> _useMaterialDataList;		// 使用する素材のリスト


	public List<UseMaterialData> GetUseMaterialDataList ()
	{
		return _useMaterialDataList;
	}


	public bool IsFulFill ()
	{
		// Adds up use_num over the materials put in. For example, with a need of 5, amounts of 2
		// and 3 give 5 and return true, while 2 and 2 give 4 and return false.
		int num = 0;
		for ( int i=0; i<_useMaterialDataList.Count; i++ ) {
			num += _useMaterialDataList[i].use_num;
		}
		if ( _needNum > num ) {
			return false;	// 素材が埋まってない
		}
		return true;
	}


	//--------------------------------------------------
	//!	アニメーションを最初に戻す
	public void ResetAnimation ()
	{
		// Resets the tweener on the message object, not the _tweener field.
		UITweener tween = _nullMessage.GetComponent<UITweener>();
		tween.ResetForward();
	}




	//--------------------------------------------------
	//!	起動関数
	void Awake ()
	{
		// Both lists must exist before Initialize, because RemoveAll reads _itemList.Count right
		// away.
		_itemList = new List<NormalMaterialItem>();
		_useMaterialDataList = new List<UseMaterialData>();

		// ボタンの色を通常に戻しておく
		_button.defaultColor = Color.white;

		// メッセージウィンドウを初期状態にしておく
		_nullMessage.SetActive( false );
	}
	
	
	
	//--------------------------------------------------
	//!	更新関数
	void Update ()
	{
	}

	
	
	//--------------------------------------------------
	//!	初期化
	public void Initialize ( GameObject owner, int index, WeaponRecipeData recipeData )
	{
		_owner = owner;
		_index = index;
		
		// Runs before the visibility and labels below are set, so the values set here win over
		// what RemoveAll sets. RemoveAll does nothing when no items exist.
		RemoveAll();
		
		if ( recipeData == null ) {
			_nullMessage.SetActive( false );
			// The index starts at 0, so index 0 shows slot number 1.
			_labelTitle.text = "第"+(index+1)+"スロット";
			_labelNum[0].text = "-";
			_labelNum[1].text = "-";
			_labelNum[0].cachedGameObject.SetActive( true );
			_labelNum[1].cachedGameObject.SetActive( false );
			_button.isEnabled = false;
			_labelCategory.text = string.Empty;
			_labelGauge.text = "-";
		} else {
			_nullMessage.SetActive( true );
			// recipeData.materials must have an entry at this index.
			_needNum = recipeData.materials[ index ].required_num;
			int category = recipeData.materials[ index ].usable_category;
			_labelCategory.text = DataManager.weaponRecipe.GetCategoryName( category );
			UpdateNum( 0 );
			// Always shows the first label, even when UpdateNum(0) has just switched to the second
			// one because the need is 0.
			_labelNum[0].cachedGameObject.SetActive( true );
			_labelNum[1].cachedGameObject.SetActive( false );
			_button.isEnabled = true;
			
			weaponEvolve evol = DataManager.weapon.getEvolve( recipeData.evolve_id );
			if ( evol != null ) {
				weaponParameter param = DataManager.weapon.get( evol.evol_dst );
				if ( param != null ) {
					// The slot index picks the gauge: 0 shows the maximum attack, 1 the maximum
					// critical, 2 the maximum guard. Other indexes leave the text as it was.
					switch( index ) {
					case 0:
						_labelGauge.text = param.attackMax.ToString();
						break;
					case 1:
						_labelGauge.text = param.criticalMax.ToString();
						break;
					case 2:
						_labelGauge.text = param.guardMax.ToString();
						break;
					default:
						break;
					}
				}
			}
		}

		// The fire status panel is created from the prefab only once and reused on later
		// Initialize calls.
		if ( _panelFireStatus == null ) {
			GameObject instance = NGUITools.AddChild( _nullFireStatus, Resources.Load( "2D/Prefab/Blacksmith/Panel_FireStatus_1" ) as GameObject );
			_panelFireStatus = instance.GetComponent<PanelFireStatus>();
		}
		if ( recipeData != null ) {
			_panelFireStatus.Initialize( PanelFireStatus.SpriteType.Normal, index, recipeData.materials[ _index ] );
		} else {
			_panelFireStatus.Initialize( PanelFireStatus.SpriteType.Normal, index, null );
		}
		_panelFireStatus.gameObject.SetActive( true );
	}
	
	
	
	//--------------------------------------------------
	//!	削除
	private void RemoveAll ()
	{
		// With no items there is nothing to reset, so the owner is not notified either.
		if ( _itemList.Count == 0 ) {
			return;
		}
		for ( int i=0; i<_itemList.Count; i++ ) {
			NGUITools.Destroy( _itemList[i].gameObject );
		}
		_itemList.Clear();
		_useMaterialDataList.Clear();

		UpdateNum( 0 );
		_fixCategory = 0;
		_labelCategory.color = Color.white;
		if ( _panelFireStatus != null ) _panelFireStatus.setMaterialData( null );




		// メッセージウィンドウを初期状態に戻しておく
		_nullMessage.SetActive( true );

		// Tells the owner to read the slot's material list again after it has been emptied.
		_owner.SendMessage( "UpdateUseMaterialDataList" );
	}
	
	
	
	//--------------------------------------------------
	//!	標準素材を設定する
	public void SetNormalMaterial ( List<UseMaterialData> dataList )
	{
		// 古いデータは削除しておくこと

		for ( int i=0; i<_itemList.Count; i++ ) {
			NGUITools.Destroy( _itemList[i].gameObject );
		}
		_itemList.Clear();

		int num = 0;
		// Stores the given list itself, so later changes the caller makes show up here.
		_useMaterialDataList = dataList;
		for ( int i=0; i<dataList.Count; i++ ) {
			// Each entry needs its own holder, so dataList.Count must not go beyond
			// _nullNormalMaterialItem.Length.
			GameObject instance = NGUITools.AddChild( _nullNormalMaterialItem[i], Resources.Load( "2D/Prefab/Blacksmith/NormalMaterialItem" ) as GameObject );
			NormalMaterialItem item = instance.GetComponent<NormalMaterialItem>();
			item.Initialize( dataList[i].material_id, dataList[i].use_num );
			_itemList.Add( item );
			num += dataList[i].use_num;
		}
		if ( dataList.Count > 0 ) {
			// Only the first material sets the category shown and highlighted in yellow.
			WeaponMaterialData materialData = DataManager.weaponRecipe.GetMaterialData( dataList[0].material_id );
			_fixCategory = materialData.category_id;
			_labelCategory.text = DataManager.weaponRecipe.GetCategoryName( _fixCategory );
			_labelCategory.color = Color.yellow;
			// メッセージウィンドウをブラックにしておく
			_nullMessage.SetActive( false );
		} else {
			_fixCategory = 0;
			_labelCategory.color = Color.white;
			// メッセージウィンドウを初期状態にしておく
			_nullMessage.SetActive( true );
		}
		UpdateNum( num );
		if ( _panelFireStatus != null ) _panelFireStatus.setMaterialData( dataList );
	}
	
	
	
	//--------------------------------------------------
	//!	数の更新
	private void UpdateNum ( int useNum )
	{
		// Both labels get the same text. The first is shown while the count falls short and the
		// second once it is reached. For example, with a need of 3, a count of 2 shows "2/3" on
		// the first label and 3 shows "3/3" on the second.
		_labelNum[0].text = useNum+"/"+_needNum;
		_labelNum[1].text = useNum+"/"+_needNum;
		if ( useNum >= _needNum ) {
			_labelNum[0].cachedGameObject.SetActive( false );
			_labelNum[1].cachedGameObject.SetActive( true );
		} else {
			_labelNum[0].cachedGameObject.SetActive( true );
			_labelNum[1].cachedGameObject.SetActive( false );
		}
	}
	
	
	
	//--------------------------------------------------
	//!	素材をタップした
	public void OnTapMaterial ()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		// Passes the slot index so the owner knows which slot was tapped.
		_owner.SendMessage( "OnTapMaterial", _index );
	}
	
	
	
	//--------------------------------------------------
	//!	素材をはずす
	public void OnRemove ()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		RemoveAll();
	}
}
