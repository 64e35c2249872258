/*
 * Runs the weapon-crafting menu panel. Initialize creates one material slot per _nullSlot anchor.
 * Picking a key material through SetKeyMaterial sets the recipe and reinitializes the slots, and
 * each slot is then filled through the normal-material panel. After every slot change,
 * UpdateUseMaterialDataList rebuilds one flat list of chosen materials and enables the create
 * button only when every slot is fulfilled. Tapping create shows a confirmation dialog, then sends
 * the key material id and the lists of slots 0–2 to the server. _currentType decides which
 * sub-panel is visible, and _disableInput makes every tap handler return early while a dialog,
 * panel or transition is pending.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------------------------------------
//	@武器生成メニューパネル
//--------------------------------------------------------------------------------
public class PanelCreateWeapon : MonoBehaviour 
{
	//--------------------------------------------------------------------------------
	//	@エディタ
	//--------------------------------------------------------------------------------
	public GameObject _nullKeyMaterial;				// キー素材挿入先
	/// <summary>
	/// Initialize spawns one PanelMaterialSlot under each anchor, and CreateWeapon reads slots 0, 1
	/// and 2, so at least three anchors are needed.
	/// </summary>
	public GameObject[] _nullSlot;					// 素材選択スロット
	public GameObject _nullRootMenu;				// ルートメニュー
	public GameObject _nullSelectKeyMaterial;		// キー素材セレクト
	public GameObject _nullSelectNormalMaterial;	// 通常素材セレクト
	public GameObject _nullCardInfo;				// カードインフォ挿入先
	public GameObject _nullInactive;				// マテリアル未選択挿入先
	public GameObject _nullKeyMaterialBase;			// キー素材ベース

	//--------------------------------------------------------------------------------
	//	@public変数
	//--------------------------------------------------------------------------------
	
	public UIButton _buttonCreate;

	//--------------------------------------------------------------------------------
	//	@private変数
	//--------------------------------------------------------------------------------

	int _activeSlot = 0;							// ビーコン付きアクティブスロットインデックス
	/// <summary>
	/// Index i holds the slot cloned under _nullSlot[i] and initialized with number i.
	/// </summary>
	List<PanelMaterialSlot> _slotList;				// 素材リスト
	/// <summary>
	/// Every tap handler returns at once while this is true. It is cleared on entering Root, on
	/// dialog cancel and on a failed create.
	/// </summary>
	bool _disableInput = false;						// 入力不可フラグ

	private KeyMaterialListItem _keyMaterialListItem;
	private PanelSelectKeyMaterial _panelSelectKeyMaterial;
	private PanelSelectNormalMaterial _panelSelectNormalMaterial;
	private CharaInfo _charaInfo;

	private WeaponRecipeData _recipeData;					// 武器生成レシピ情報
	/// <summary>
	/// Set by OnTapKeyInfo. When non-null, the CardInfo sequence shows it instead of _recipeData.
	/// Entering Root resets it to null.
	/// </summary>
	private WeaponRecipeData _recipeDataForInfo;			// インフォ表示用レシピ情報
	
	/// <summary>
	/// Rebuilt from scratch by UpdateUseMaterialDataList, so the count getters below reflect slot
	/// contents only as of the last rebuild.
	/// </summary>
	private List<UseMaterialData> _allUseMaterialDataList;	// これまで使用した素材のリスト

	//--------------------------------------------------------------------------------
	//	@プロパティ
	//--------------------------------------------------------------------------------
	public PanelBlacksmith Parent { get{ return _parent; } set { _parent = value; } }

	//--------------------------------------------------------------------------------
	//	@アクセッサー
	//--------------------------------------------------------------------------------
	
	/// <summary>
	/// 使用素材データリストのゲッター
	/// </summary>
	public List<UseMaterialData> GetAllUseMaterialDataList()
	{
		return _allUseMaterialDataList;
	}
	
	
	/// <summary>
	/// マテリアルIDから使用したマテリアルの数を取得
	/// </summary>
	public int GetUseMaterialNum(int material_id)
	{
		// Sums use_num over every entry with this id, whatever the slot. For example, (id 5, 2) in
		// slot 0 and (id 5, 3) in slot 1 give 5. An id with no entries gives 0.
		int num = 0;
		for(int i=0; i<_allUseMaterialDataList.Count; i++)
		{
			UseMaterialData data = _allUseMaterialDataList[i];
			if( data.material_id == material_id )
			{
				num += data.use_num;
			}
		}
		return num;
	}
	
	/// <summary>
	/// マテリアルIDとスロットから使用したマテリアルの数を取得
	/// </summary>
	public int GetUseMaterialNum(int material_id, int slot)
	{
		int num = 0;
		for(int i=0; i<_allUseMaterialDataList.Count; i++)
		{
			UseMaterialData data = _allUseMaterialDataList[i];
			if( data.material_id == material_id &&
				data.slot == slot )
			{
				num += data.use_num;
			}
		}
		return num;
	}
	
	/// <summary>
	/// 指定のスロット以外で使われた　かつ　マテリアルIDに一致する使用数を取得
	/// </summary>
	public int GetUseMaterialNumExceptSlot(int material_id, int slot)
	{
		// Complement of the two-argument overload: with the example above and slot 0, only the
		// slot 1 entry counts, giving 3.
		int num = 0;
		for(int i=0; i<_allUseMaterialDataList.Count; i++)
		{
			UseMaterialData data = _allUseMaterialDataList[i];
			if(data.material_id == material_id &&
			   data.slot != slot)
			{
				num += data.use_num;
			}
		}
		return num;
	}
	
	/// <summary>
	/// スロットで使用中の素材のカテゴリーを取得
	/// </summary>
	public int GetPrimaryCategory(int slot)
	{
		// Only the first entry found for the slot is looked up. A slot with no entries yields 0.
		for(int i=0; i<_allUseMaterialDataList.Count; i++)
		{
			UseMaterialData data = _allUseMaterialDataList[i];
			if(data.slot == slot)
			{
				WeaponMaterialData materialData = DataManager.weaponRecipe.GetMaterialData(data.material_id);
				return materialData.category_id;
			}
		}
		return 0;
	}

	/// <summary>
	/// シーケンス種別
	/// </summary>
	public enum SequenceType
	{
		None,
		Root,				// ルート
		KeyMaterial,		// キー素材一覧表示
		NormalMaterial,		// 通常素材一覧表示
		CardInfo,			// カードインフォ
		Max,
	}

	public GameObject _nullCommonDialog;		// コモンウインドウのベース

	private PanelCommonDialog _commonDialog;

	private GameObject _root3D;

	private SequenceType _currentType;
	/// <summary>
	/// Lets OnClickBack from CardInfo return to the sequence that was active before the info
	/// opened.
	/// </summary>
	private SequenceType _lastType;
	private PanelBlacksmith _parent;


	void Awake () 
	{
		// The lists are created here so the getters and UpdateUseMaterialDataList see empty lists
		// rather than null before Initialize runs.
		_slotList = new List<PanelMaterialSlot>();
		_allUseMaterialDataList = new List<UseMaterialData>();
		_disableInput = false;
		_currentType = SequenceType.None;
		_lastType = SequenceType.None;
		_recipeDataForInfo = null;
	}

	void Update () 
	{
		
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize (GameObject root3D) 
	{
		_root3D = root3D;

		// 素材スロットを作成
		for(int i=0; i<_nullSlot.Length; i++)
		{
			GameObject clone = NGUITools.AddChild(_nullSlot[i], Resources.Load("2D/Prefab/Blacksmith/Panel_MaterialSlot") as GameObject);
			PanelMaterialSlot slot = clone.GetComponent<PanelMaterialSlot>();
			// Slots start without recipe data. SetKeyMaterial later reinitializes them with the
			// chosen recipe.
			slot.Initialize(gameObject, i, null);
			_slotList.Add(slot);
		}

		// シーケンス開始
		ChangeSequence(SequenceType.Root, 0);
		
		// 作成ボタン
		_buttonCreate.defaultColor = Color.white;
		// Stays disabled until UpdateUseMaterialDataList finds every slot fulfilled.
		_buttonCreate.isEnabled = false;
	}

	/// <summary>
	/// キー素材選択シーケンス入るとき
	/// </summary>
	private void InitSelectKeyMaterial()
	{
		// 背景のウインドウ挿入
		if(_panelSelectKeyMaterial == null)
		{
			// Created on first entry and reused afterwards. Later entries only reactivate and
			// reinitialize it.
			GameObject clone = NGUITools.AddChild(_nullSelectKeyMaterial, Resources.Load("2D/Prefab/Blacksmith/Panel_SelectKeyMaterial") as GameObject);
			_panelSelectKeyMaterial = clone.GetComponent<PanelSelectKeyMaterial>();
			_panelSelectKeyMaterial.Parent = this;
		}
		// アクティブに
		_panelSelectKeyMaterial.gameObject.SetActive(true);
		// 初期化処理
		_panelSelectKeyMaterial.Initialize();
	}

	/// <summary>
	/// 通常素材選択シーケンス入るとき
	/// </summary>
	private void InitSelectNormalMaterial(int slot)
	{
		// Remembered so SetNormalMaterial writes the picked materials into this slot.
		_activeSlot = slot;
		
		if(_panelSelectNormalMaterial == null)
		{
			GameObject clone = NGUITools.AddChild(_nullSelectNormalMaterial, Resources.Load("2D/Prefab/Blacksmith/Panel_SelectNormalMaterial") as GameObject);
			_panelSelectNormalMaterial = clone.GetComponent<PanelSelectNormalMaterial>();
		}
		
		if(_panelSelectNormalMaterial != null)
		{
			// Reads _recipeData.materials[slot], so SetKeyMaterial must have set a recipe first.
			_panelSelectNormalMaterial.Initialize(gameObject, _recipeData.materials[slot], slot);
			
			_disableInput = true;
			// Input stays blocked while the panel is open. Whatever the callback reports, the
			// panel is dismissed, the sequence returns to Root and input is re-enabled.
			_panelSelectNormalMaterial.BringIn((bool ret) => {
				
				System.Action del = () => {
					// Unity's overloaded equality reports a destroyed object as null, so the
					// callback does nothing once this panel has been destroyed.
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) {
						return;
					}
					_panelSelectNormalMaterial.Dismiss(true);
					ChangeSequence(SequenceType.Root, 0);
					_disableInput = false;
				};
				del();
				
			});
		}
	}

	/// <summary>
	/// カードインフォ選択シーケンス入るとき
	/// </summary>
	public void InitCardInfo(WeaponRecipeData _weaponRecopeData)
	{
		if(_charaInfo == null)
		{
			GameObject clone = NGUITools.AddChild(_nullCardInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
			clone.name = "UI_Root_CharaInfo";
			// Inactive children are searched too. If no CharaInfo is found, the field stays null
			// and nothing is shown, so the next call instantiates the prefab again.
			CharaInfo[] array = clone.GetComponentsInChildren<CharaInfo>(true);
			if(array != null && array.Length > 0)
			{
				_charaInfo = array[0];
			}
			else
			{
				_charaInfo = null;
				return;
			}
		}

		_charaInfo.Show(_weaponRecopeData);
	}

	/// <summary>
	/// すべてのシーケンスを消す
	/// </summary>
	public void InactiveAll()
	{
		
	}

	/// <summary>
	/// シーケンス変更
	/// </summary>
	public void ChangeSequence( SequenceType type, int param )
	{
		// Re-entering the current sequence is ignored. For example, a Root request while already
		// in Root does not reset _recipeDataForInfo or input.
		if( _currentType == type )
		{
			return;
		}

		_lastType = _currentType;
		_currentType = type;

		InactiveAll();
		switch( type )
		{
		case SequenceType.Root:
			_recipeDataForInfo = null;
			_nullRootMenu.SetActive(true);
			_nullCardInfo.SetActive(false);
			_nullSelectKeyMaterial.SetActive(false);
			
			_disableInput = false;
			break;
			
		case SequenceType.KeyMaterial:
			_nullRootMenu.SetActive(false);
			_nullSelectKeyMaterial.SetActive(true);
			_nullCardInfo.SetActive(false);
			InitSelectKeyMaterial();
			break;
			
		case SequenceType.NormalMaterial:
			// Unlike KeyMaterial, this keeps the root menu visible beneath the selection panel.
			_nullRootMenu.SetActive(true);
			_nullSelectNormalMaterial.SetActive(true);
			_nullCardInfo.SetActive(false);
			InitSelectNormalMaterial(param);
			break;
		case SequenceType.CardInfo:

			// The panel swap happens inside the fade callback, while _currentType is already
			// CardInfo before the callback runs.
			SequenceManager.StartTransition(TransitionType.Fade, () => 
			{
				_nullRootMenu.SetActive(false);
				_nullSelectKeyMaterial.SetActive(false);
				_nullSelectNormalMaterial.SetActive(false);
				_nullCardInfo.SetActive(true);
				if (_recipeDataForInfo == null)
				{
					InitCardInfo(_recipeData);
				}
				else
				{
					InitCardInfo(_recipeDataForInfo);
				}
			});

			break;
		case SequenceType.Max:
			break;
		}
	}


	/// <summary>
	/// キー素材をセットする
	/// </summary>
	public void SetKeyMaterial(WeaponRecipeData data)
	{
		// キー素材クラスを作成
		_recipeData = data;
		
		// The list item is created once and reinitialized for each new recipe.
		if(_keyMaterialListItem == null)
		{
			GameObject clone = NGUITools.AddChild(_nullKeyMaterial, Resources.Load("2D/Prefab/Blacksmith/KeyMaterialListItem") as GameObject);
			_keyMaterialListItem = clone.GetComponent<KeyMaterialListItem>();
		}
		
		_keyMaterialListItem.gameObject.SetActive(true);
		_keyMaterialListItem.Initialize(gameObject, data);
		
		_nullKeyMaterialBase.SetActive (false);
		
		// マテリアルスロットを初期化
		for(int i=0; i<data.materials.Length; i++)
		{
			// data.materials.Length must not exceed _slotList.Count. Slots beyond the recipe's
			// length are not reinitialized.
			_slotList[i].Initialize(gameObject, i, data);
		}
		
		// 素材なしで挿入してあるパネルを終了させる
		_nullInactive.SetActive(false);
	}

	/// <summary>
	/// 選択された通常素材をセットする
	/// </summary>
	public void SetNormalMaterial( List<UseMaterialData> list )
	{
		// セットされた素材をスロットにセット
		_slotList[_activeSlot].SetNormalMaterial(list);
		
		// 使用素材リストを更新する
		UpdateUseMaterialDataList();

		// Every slot restarts its animation, not only the one that changed.
		for (int i = 0; i < _slotList.Count; ++i)
		{
			_slotList[i].ResetAnimation ();
		}
	}

	/// <summary>
	/// 使用素材リストの更新
	/// </summary>
	public void UpdateUseMaterialDataList() 
	{
		// リストを作成しなおす
		_allUseMaterialDataList.Clear();
		
		// Concatenates the slots' lists in slot order. The entries are added by reference, so this
		// list shares its objects with the slots.
		for(int i=0; i<_slotList.Count; i++)
		{
			List<UseMaterialData> list = _slotList[i].GetUseMaterialDataList();
			
			for(int j=0; j<list.Count; j++)
			{
				_allUseMaterialDataList.Add(list[j]);
			}
		}

		// The button is enabled only if every slot reports IsFulFill. With no slots, the flag
		// stays true.
		bool flag = true;
		// 作成ボタン有効化チェック
		for(int i=0; i<_slotList.Count; i++)
		{
			if(!_slotList[i].IsFulFill())
			{
				flag = false;
			}
		}

		if( flag )
		{
			_buttonCreate.isEnabled = true;
		}
		else
		{
			_buttonCreate.isEnabled = false;
		}
	}

	private List<UseMaterialData> GetMaterialList()
	{
		// Merges entries by material_id into new objects, so summing never alters slot data. For
		// example, id 5 ×2 in slot 0 and id 5 ×3 in slot 1 become one id 5 ×5.
		List<UseMaterialData> result = new List<UseMaterialData>();
		
		for(int i=0; i<_allUseMaterialDataList.Count; i++)
		{
			UseMaterialData allData = _allUseMaterialDataList[i];
			int index = GetIndex(result, allData.material_id);
			
			
			if(index == -1)
			{
				UseMaterialData resultData = new UseMaterialData();
				resultData.material_id = allData.material_id;
				resultData.use_num = allData.use_num;
				result.Add(resultData);
			}
			else
			{
				result[index].use_num += allData.use_num;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Linear search that returns the first position holding this id, or -1 if none does.
	/// </summary>
	private int GetIndex(List<UseMaterialData> list, int material_id)
	{
		for(int i=0; i<list.Count; i++ )
		{
			if( list[i].material_id == material_id )
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// パネルコモンダイアログの管理処理
	/// </summary>
	private void CreateCommonDialog()
	{
		// コモンダイアログ
		if(_commonDialog == null)
		{
			// Built only when no dialog exists. The callback sets _commonDialog back to null, so
			// the next create tap builds a fresh dialog listing the current materials.
			GameObject clone = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = clone.GetComponent<PanelCommonDialog>();
			
			
			List<UseMaterialData> list = GetMaterialList();
			string description = string.Empty;
			description += "以下の素材を消費して武器を作成します。\n";
			// The key material always shows a count of 1. Names are padded with full-width spaces
			// to 12 characters, and {0,2} right-aligns the count in two characters so the columns
			// line up.
			description += string.Format("{0} {1}{2}[-]\n", _recipeData.GetKeyMaterialName().PadRight(12,'　'), NGUIFontColorTag.red, string.Format("{0,2}個", 1));
			
			for(int i=0; i<list.Count; i++)
			{
				UseMaterialData data = list[i];
				WeaponMaterialData weaponMaterial = DataManager.weaponRecipe.GetMaterialData(data.material_id);
				
				// Each merged material is listed once with its summed count.
				description += string.Format("{0} {1}{2}[-]\n", DataManager.item.GetName(weaponMaterial.item_id).PadRight(12,'　'), NGUIFontColorTag.red, string.Format("{0,2}個", data.use_num));
			}
			
			string okTex = "OK";
			string cansellTex = "キャンセル";
			_commonDialog.SetCommonDialog
			(
				(bool ret) => {
					System.Action del = () => {
						DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
						if( this == null ) {
							return;
						}
						_commonDialog.Dismiss(true);
						_commonDialog = null;
						// OK starts creation with input still blocked. Cancel only re-enables
						// input.
						if(ret)
						{
							SoundManager.GetSePlayer().PlaySE("SE_FIX");
							CreateWeapon();
						}
						else
						{
							SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
							_disableInput = false;
						}
					};
					del();
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				description,
				true,
				cansellTex.Length > 0
			);
			
			_commonDialog.SetOKButtonTxt(okTex);
			_commonDialog.SetCancelButtonTxt(cansellTex);
		}
	}
	

	/// <summary>
	/// 武器作成処理
	/// </summary>
	void CreateWeapon()
	{
		// プログレスアイコン表示ON
		SequenceManager.ShowProgressIcon(true);
		
		// The progress icon is hidden on every result, even before the destroyed-object check. The
		// server receives each slot's list separately, not the merged list.
		DataManager.accessor.createWeapon
		(
			(DP_RESULT ret) => {
				
				SequenceManager.ShowProgressIcon(false);
				
				System.Action del = () => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) {
						return;
					}
					if(ret == DP_RESULT.OK)
					{
						// Input stays blocked on success because the scene changes.
						SequenceManager.ChangeSequence( "Reward" );
					}
					else
					{
						_disableInput = false;
						string body = string.Empty;
						
						// Known DP_RESULT codes map to specific messages, and both lack codes
						// share one text. Any other code falls through to a network error showing
						// its numeric value.
						if(ret == DP_RESULT.ERR_MATERIAL_NOT_SET)
						{
							body = "素材が正しく選択されていないため、\n作成できません。";
						}
						else
							if(ret == DP_RESULT.ERR_CATEGORY_NOT_SAME)
						{
							body = "同スロットに別カテゴリーの素材が\nセットされているため、\n作成できません。";
						}
						else
							if(ret == DP_RESULT.ERR_UNUSABLE_CATEGORY)
						{
							body = "無効なカテゴリーの素材が\nセットされているため、\n作成できません。";
						}
						else
							if(ret == DP_RESULT.ERR_MATERIAL_NUM_LACK)
						{
							body = "素材数が不足しているため、\n作成できません。";
						}
						else
							if(ret == DP_RESULT.ERR_MATERIAL_ITEM_LACK)
						{
							body = "素材数が不足しているため、\n作成できません。";
						}
						else
						{
							int temp = (int)ret;
							body = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:"+ temp +")";
						}
						SequenceManager.SetErrorWindow(
							(bool res) => {
								System.Action delRes = () => {
									DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
									if( this == null ) {
										return;
									}
								};
								delRes();
							},
							body,
							"OK",
							null
						); 
					}
				};
				del();

			},
			_recipeData.key_material_id, _slotList[0].GetUseMaterialDataList(),  _slotList[1].GetUseMaterialDataList(),  _slotList[2].GetUseMaterialDataList()
		);
	}
	

	/// <summary>
	/// スロットボタン押したとき
	/// </summary>
	public void OnTapMaterial( int slot )
	{
		if(_disableInput)
		{
			return;
		}
		
		// Unlike the other handlers, this plays no touch sound.
		ChangeSequence(SequenceType.NormalMaterial, slot);
	}
	

	/// <summary>
	/// ホームボタン押したとき
	/// </summary>
	public void OnClickMap ()
	{
		if(_disableInput)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		SequenceManager.ChangeSequence("Map");

		// Input stays blocked after the change to the map, so repeated taps cannot start another
		// change.
		_disableInput = true;
	}
	
	
	/// <summary>
	/// 戻るボタン押したとき
	/// </summary>
	public void OnClickBack()
	{
		if(_disableInput)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		switch( _currentType )
		{
		case SequenceType.None:
			break;
		case SequenceType.Root:
			// Leaves this panel for the parent's Menu sequence after a fade, with input left
			// blocked.
			_disableInput = true;
			SequenceManager.StartTransition(TransitionType.Fade, () => 
			{
				_parent.ChangeSequence(PanelBlacksmith.SequenceType.Menu, 0);
			});

			break;
		case SequenceType.KeyMaterial:
			SequenceManager.StartTransition(TransitionType.Fade, () => 
			{
                ChangeSequence(SequenceType.Root, 0);
			});

			break;
		case SequenceType.NormalMaterial:
			// Returns to Root immediately, without a fade.
			ChangeSequence(SequenceType.Root, 0);
			break;

		case SequenceType.CardInfo:
			SequenceManager.StartTransition(TransitionType.Fade, () => 
			{
				// Returns to the sequence active before the card info opened. ChangeSequence then
				// sets _lastType to CardInfo.
				ChangeSequence(_lastType, 0);
			});

			break;
		case SequenceType.Max:
			break;
		}
	}
	
	
	/// <summary>
	/// 作成ボタン押したとき
	/// </summary>
	public void OnTapCreate()
	{
		if(_disableInput)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        // Stays blocked until the dialog's cancel or a failed create clears it.
        _disableInput = true;
		// 作成確認
		CreateCommonDialog();
	}

	/// <summary>
	/// キーマテリアルをタップしたときのコールバック
	/// </summary>
	public void OnTapKey ()
	{
		if(_disableInput)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		SequenceManager.StartTransition(TransitionType.Fade, () => 
		{
			// The sequence changes only once the fade callback runs.
			ChangeSequence(SequenceType.KeyMaterial, 0);
		});
	}

	/// <summary>
	/// キーマテリアルインフォをタップしたときのコールバック
	/// </summary>
	public void OnTapKeyInfo (WeaponRecipeData _weaponRecopeData)
	{
		if(_disableInput)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// Stored before the change so the CardInfo fade callback shows this recipe rather than
		// _recipeData.
		_recipeDataForInfo = _weaponRecopeData;
		
		ChangeSequence(SequenceType.CardInfo, 0);
	}
}
