/*
 * Holds weapon master data: per-weapon parameters, evolution entries and reinforcement entries,
 * kept in arrays on daWeapon. daWeapon acts as its own id comparer, so SortList must run before
 * get, getEvolve and getReinforce, which binary-search those arrays. The recipe types describe a
 * key material plus up to three material slots. WeaponRecipeData resolves names, rarity, weapon
 * kind and icon paths through the DataManager.weapon and DataManager.weaponRecipe lookups, and
 * daWeaponRecipe scans its own arrays linearly, returning the first match.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//--------------------------
// 武器
//--------------------------

public class weaponParameter {
	//データマネージャにもたせる
	public int id;						//id
	public WeaponKind type;				//武器種別(WEAPON.~~　WeaponKindで定義されている)
	public int attackMax;					//攻撃力
	public int criticalMax;				//クリティカル
	public int guardMax;
	public int skill;

    public string name = string.Empty;
    public int rank = 1;
	public string model = string.Empty;
	public int type_atk = 1;			// タップアップレアリティ
	public int type_cri = 2;			// クリティカルアップレアリティ
	public int type_grd = 3;			// ガードアップレアリティ
	public JOB_TYPE equip_type = JOB_TYPE.ALMIGHTY;			// 装備可能同属性

    public weaponParameter() {
	}

	public int GetWeaponTypeIconID() {
		int index = (int)type;
		// Entries from FIST onward sit two places further down than their icon index, so 2 is
		// subtracted; values below FIST are used as they are.
		if ( (int)type >= (int)WeaponKind.FIST ) {
			index -= 2;
		}

		return index;
	}
};

public class weaponEvolve {
	// 武器の進化リスト
	public int evol_dst;
	public int id;
	public string name;				//武器の名称
	public string profile = string.Empty;		//武器の説明用データ
	public int rank_limit	= 1;		//武器のランク限界値
	public int rarity;				//武器のレア度
	public int ring	= -1;			//リングに も つけれ る か
	public int[] usable;			//使用可能素材

	public int GetRarityIndex() {
		return CardInfo.GetRarityIndex(this.rarity);
	}

	/// <summary>
	/// True only when the first usable entry equals 9999; a null or empty usable array gives false.
	/// </summary>
	public bool IsAlchemyMaterial() {
		bool ret = false;
		if (usable != null && usable.Length > 0) {
			ret = usable[0] == 9999;
		}
		return ret;
	}
}

//強化用
public class weaponReinforce {
	public int id;
	public string name;
	public string profile;
	public int rank_limit;
	public int rarity;
	public float success_rate;
	public WeaponKind type;
	public int ring = -1;
	public int GetRarityIndex() {
		return CardInfo.GetRarityIndex(this.rarity);
	}
};

/// <summary>
/// The same instance is passed as comparer to Array.Sort and Array.BinarySearch, so sorting and
/// searching agree on id order.
/// </summary>
public class daWeapon : IComparer<weaponParameter>, IComparer<weaponEvolve>, IComparer<weaponReinforce> {
	public weaponParameter[] weaponlist;
	public weaponEvolve[] evolve;
	public weaponReinforce[] reinforce;

	/// <summary>
	/// These are reused probe objects: each lookup writes the wanted id into one and searches with
	/// it, and the lock keeps concurrent lookups from overwriting each other's id.
	/// </summary>
	private weaponParameter _SearchObject_weaponlist = new weaponParameter();		// ソート用比較検索オブジェクト
	private weaponEvolve _SearchObject_evolve = new weaponEvolve();					// ソート用比較検索オブジェクト
	private weaponReinforce _SearchObject_reinforce = new weaponReinforce();		// ソート用比較検索オブジェクト

	// idでソートするときの大小判定
	int IComparer<weaponParameter>.Compare(
		weaponParameter x,
		weaponParameter y)
	{
		return x.id.CompareTo(y.id);
	}
	int IComparer<weaponEvolve>.Compare(
		weaponEvolve x,
		weaponEvolve y)
	{
		return x.id.CompareTo(y.id);
	}
	int IComparer<weaponReinforce>.Compare(
		weaponReinforce x,
		weaponReinforce y)
	{
		return x.id.CompareTo(y.id);
	}

	public void clear() {
		weaponlist = null;
		evolve = null;
		reinforce = null;
	}
		
	public weaponParameter get(
			int id					//[in]武器ID
	) {
		// Returns null for a negative id, a null list, or an id that is not found.
		if( id < 0 ) {
			return null;
		}
		if( weaponlist == null ) {
			return null;
		}

		lock( _SearchObject_weaponlist ) {
			// 二分法で探す
			_SearchObject_weaponlist.id = id;
			// BinarySearch returns a negative value when nothing matches, and its result is only
			// meaningful once SortList has ordered weaponlist by id; if ids repeat, any one of the
			// matches may be returned.
			int index = Array.BinarySearch(weaponlist, _SearchObject_weaponlist, this);
			if( 0 <= index ) {
				return weaponlist[index];
			}
		}
		return null;
	}

	/**
	 * @param id
		進化先ステータスID
	 * @return
	 * 進化リストを取得
	 */
	public weaponEvolve getEvolve(
			int id					//[in]武器ID
	) {
		// Unlike get, there is no negative-id check here; a negative id simply finds nothing.
		if( evolve == null ) {
			return null;
		}

		lock( _SearchObject_evolve ) {
			// 二分法で探す
			_SearchObject_evolve.id = id;
			int index = Array.BinarySearch(evolve, _SearchObject_evolve, this);
			if( 0 <= index ) {
				return evolve[index];
			}
		}
		return null;
	}

	public weaponReinforce getReinforce(
			int id					//[in]武器ID
	) {
		if( reinforce == null ) {
			return null;
		}

		lock( _SearchObject_reinforce ) {
			// 二分法で探す
			_SearchObject_reinforce.id = id;
			int index = Array.BinarySearch(reinforce, _SearchObject_reinforce, this);
			if( 0 <= index ) {
				return reinforce[index];
			}
		}
		return null;
	}

	/// <summary>
	/// All three arrays must be non-null here, since Array.Sort throws on a null array; call this
	/// after loading and before any lookup.
	/// </summary>
	public void SortList() {
		Array.Sort(weaponlist, this);
		Array.Sort(evolve, this);
		Array.Sort(reinforce, this);
	}
};

#region コードレス錬金
public class UseMaterialData
{
	public int material_id;
	public int use_num;
	public int slot;

	public UseMaterialData() {
		this.material_id = 0;
		this.use_num = 0;
		this.slot = 0;
	}
}

public class WeaponMaterialData
{
	public int material_id;
	public int item_id;
	public int category_id;

	public int bp_num;
	public int[] bp_id;
	public int[] bp_weight;
	public int[] grade;

	public WeaponMaterialData() {
	}

	public string GetFilePath()
	{
		WeaponRecipeData data = DataManager.weaponRecipe.GetWeaponRecipeDataByMaterialID(this.material_id);
		if (data != null)
		{
			return data.GetKeyMaterialFilePath();
		}
		else {
			// Fallback when no recipe uses this material: for example, material_id 5012 gives
			// "item_2d_icon_00012".
			string path = string.Format("item_2d_icon_{0:D5}", material_id - 5000);
			return "2D/Texture/Blacksmith/" + path;
		}
	}
};

public class MaterialBonusParam
{
	public int bp_id;
	public int color;
	public int[] grade;

	public MaterialBonusParam() {

	}
}

public class MaterialCategory
{
	public int category_id;
	public string name;

	public MaterialCategory() {
		this.category_id = 0;
		name = string.Empty;
	}
}

public class WeaponRecipeSlotData
{
	private const int GRADE_BORDER_MAX = 2;

	public int required_num;	// 必要数
	public int usable_category;	// 使用可能カテゴリ
	public int[] grade_border;	// グレード境界値

	public WeaponRecipeSlotData() {
		this.usable_category	= 0;
		this.required_num		= 0;
		// Always two entries; SetData writes indexes 0 and 1.
		this.grade_border		= new int[GRADE_BORDER_MAX];
	}

	public void SetData(int category, int num, int border_p, int border_pp) {
		this.usable_category	= category;
		this.required_num		= num;
		this.grade_border[0]	= border_p;
		this.grade_border[1]	= border_pp;
	}
}

public class WeaponRecipeData
{
	public int key_material_id;	// キー素材
	public int evolve_id;
	public int required_num_key;	// キー素材必要数

	public WeaponRecipeSlotData[] materials;

	public WeaponRecipeData() {
		key_material_id = -1;
		evolve_id = 0;
		this.required_num_key = 0;
		// Three slots that stay null until SetSlotData fills them; an index outside 0 to 2 throws.
		materials	= new WeaponRecipeSlotData[3];
	}

	public void SetSlotData(int index, int category, int num, int border_p, int border_pp) {
		if (materials[index] == null) {
			materials[index] = new WeaponRecipeSlotData();
		}
		materials[index].SetData(category, num, border_p, border_pp);
	}

	// 武器名称の取得
	public string GetKeyMaterialName() {
		// Expects the key material to exist in the material table, since the result is used
		// without a null check.
		WeaponMaterialData material = DataManager.weaponRecipe.GetMaterialData(this.key_material_id);
		return DataManager.item.GetName(material.item_id);
	}

	public string GetWeaponName() {
		weaponEvolve data = DataManager.weapon.getEvolve(this.evolve_id);
		if (data != null) {
			return data.name;
		}
		else {
			return string.Empty;
		}
	}

	public int GetWeaponRarity() {
		weaponEvolve data = DataManager.weapon.getEvolve(this.evolve_id);
		if (data != null) {
			return data.rarity;
		}
		else {
			return 0;
		}
	}

	/// <summary>
	/// The kind comes from the weapon that the evolution entry points to through evol_dst; SWORD is
	/// returned when either lookup fails.
	/// </summary>
	public WeaponKind GetWeaponKind() {
		weaponEvolve evolve = DataManager.weapon.getEvolve(this.evolve_id);
		if (evolve != null) {
			weaponParameter param = DataManager.weapon.get(evolve.evol_dst);
			if (param != null) {
				return param.type;
			}
		}
		return WeaponKind.SWORD;
	}

	public string GetKeyMaterialFilePath() {
		weaponEvolve evolve = DataManager.weapon.getEvolve(this.evolve_id);
		if (evolve != null) {
			weaponParameter param = DataManager.weapon.get(evolve.evol_dst);
			if (param != null) {
				// Indexed by the WeaponKind integer value; kinds marked 0 have no icon of their
				// own.
				int[] weapon_type = {
					1,	// WeaponKind.SWORD
					2,	// WeaponKind.CLAW
					3,	// WeaponKind.JUTE
					4,	// WeaponKind.WHEEL
					5,	// WeaponKind.BOW
					6,	// WeaponKind.GUN
					0,	// WeaponKind.OSMANTHUS (未定義)
					0,	// WeaponKind.MAX (未定義)
					7,	// WeaponKind.ARROW
					8,	// WeaponKind.SCROLL
					9,	// WeaponKind.RING
					0,	// WeaponKind.SHIELD (未定義)
				};
				// With CLAW, mapped to 2 by the table, and rarity 3, this gives
				// "item_2d_icon_02002".
				string path = string.Format("item_2d_icon_0{0}00{1}", weapon_type[(int)param.type], evolve.rarity-1);
				return "2D/Texture/Blacksmith/" + path;
			}
		}
		return string.Empty;
	}
}

public class daWeaponRecipe
{
	public WeaponRecipeData[] recipe;
	public MaterialCategory[] category;
	public MaterialBonusParam[] bonus_param;
	public WeaponMaterialData[] material;

	public daWeaponRecipe() {
	}

	/// <summary>
	/// Clears the shared DataManager.weaponRecipe instance rather than this object.
	/// </summary>
	public void clearMaster() {
		DataManager.weaponRecipe.recipe = null;
		DataManager.weaponRecipe.category = null;
		DataManager.weaponRecipe.bonus_param = null;
		DataManager.weaponRecipe.material = null;
	}

	public int GetWeaponRecipeNum() {
		return this.recipe.Length;
	}

	public int GetKeyMaterialID(int index) {
		// Out-of-range indexes return -1 instead of throwing; recipe must be non-null.
		if (index < 0 || this.recipe.Length <= index) {
			return -1;
		}

		return this.recipe[index].key_material_id;
	}

	public WeaponRecipeData GetWeaponRecipeData(int index) {
		if (index < 0 || this.recipe.Length <= index) {
			return null;
		}

		return this.recipe[index];
	}

	public WeaponRecipeData GetWeaponRecipeDataByMaterialID(int material_id) {
		// Linear scan that returns the first recipe whose key material matches, or null if none
		// does.
		for (int i = 0; i < this.recipe.Length; i++) {
			if (this.recipe[i].key_material_id == material_id) {
				return this.recipe[i];
			}
		}
		return null;
	}

	public string GetCategoryName(int categoryID) {
		// 指定のカテゴリのnameを取る
		for (int i = 0; i < this.category.Length; i++) {
			if (this.category[i].category_id == categoryID) {
				return this.category[i].name;
			}
		}

		// このパスにこないはず
		return string.Empty;
	}

	public MaterialBonusParam GetBonusParam(int bonusID) {
		for (int i = 0; i < this.bonus_param.Length; i++) {
			if (this.bonus_param[i].bp_id == bonusID) {
				return this.bonus_param[i];
			}
		}

		// このパスにこないはず
		return null;
	}

	public WeaponMaterialData GetMaterialData(int materialID) {
		for (int i = 0; i < this.material.Length; i++) {
			if (this.material[i].material_id == materialID) {
				return this.material[i];
			}
		}

		// このパスにこないはず(keyも無い場合)
		return null;
	}

	public WeaponMaterialData GetMaterialDataByItemID(int item_id) {
		for (int i = 0; i < this.material.Length; i++) {
			if (this.material[i].item_id == item_id) {
				return this.material[i];
			}
		}

		// このパスにこないはず
		return null;
	}

	/// <summary>
	/// Returns the index within the first grade array that contains param_id, scanning bonus params
	/// in order; for example, grade {10,11,12} with param_id 12 gives 2. A miss returns 0, the same
	/// as a match at index 0.
	/// </summary>
	public int GetBonusGrade(int param_id) {

		for (int i = 0; i < this.bonus_param.Length; i++) {
			for (int j = 0; j < this.bonus_param[i].grade.Length; j++) {

				if (this.bonus_param[i].grade[j] == param_id) {
					return j;
				}

			}
		}

		return 0;
	}
}
#endregion
