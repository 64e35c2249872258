/*
 * Chooses, loads, spawns and limits battle visual effects. Name-selection methods map a
 * character's gender, job, weapon kind, damage type and status flags to a prefab path. The loaders
 * then fetch that path from an asset bundle or from Resources: bullets are cached in
 * _bulletCacheDic, and particle effects and models in _effectHashTable with use counters.
 * SetParticleSystem instantiates and configures a particle effect and records it in one of two
 * linked lists. Update prunes those lists each frame and destroys the oldest normal-priority
 * effects while the total exceeds m_EffectMax. The first instance to wake is reached through the
 * static Get, which getBulletPrefab itself uses for override loads.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

/**
 *	戦闘演出 エフェクトマネージャー
 */
public class BattleEffectManager :MonoBehaviour
{
	//チェイン対応プレハブ名の配列
	static readonly string[] _ShortShotEffectName =
	{
		"Prefab/BtEffect_NM_ArrowVer2S_Nml",
		"Prefab/BtEffect_NM_ArrowVer2M_Nml",
		"Prefab/BtEffect_NM_ArrowVer2L_Nml",
	};
	
	/// <summary>
	/// Cache entry for one prefab loaded by SetParticleSystem or LoadPrefab; the entry can outlive
	/// its prefab, because checkEffectRef nulls _obj but keeps the entry for reuse.
	/// </summary>
	class EffectCacheWork {
		/// <summary>
		/// The loaded prefab, or null after checkEffectRef released it; a null here makes the next
		/// load request fetch the asset again.
		/// </summary>
		public UnityEngine.Object _obj;
		/// <summary>
		/// Uses since the last checkEffectRef call; a fresh load sets it to 1 and each cache hit
		/// adds 1.
		/// </summary>
		public int _ref;
		/// <summary>
		/// True when the prefab came from Resources, false when it came from an asset bundle.
		/// </summary>
		public bool _local;
	}
	
	/// <summary>
	/// Keyed by the prefabName exactly as callers pass it; it is only created in Awake, so the
	/// loaders need Awake to have run first.
	/// </summary>
	private Dictionary<string, EffectCacheWork> _effectHashTable;

	/// <summary>
	/// Normal-priority live effects in creation order; Update destroys from the front of this list
	/// to enforce the cap.
	/// </summary>
	private LinkedList<GameObject> m_EffectList = new LinkedList<GameObject>();
	/// <summary>
	/// High-priority effects and SetPrefabModel objects; Update removes dead entries but never
	/// destroys these to enforce the cap.
	/// </summary>
	private LinkedList<GameObject> m_EffectList_HighPriority = new LinkedList<GameObject>();
	/// <summary>
	/// Cap on the combined count of both lists; only normal-priority objects are destroyed to meet
	/// it.
	/// </summary>
	public int m_EffectMax = 25;

	/// <summary>
	/// Keyed by the effect name without the "Effect/" prefix; a failed load stores null, which
	/// forces a reload on the next request.
	/// </summary>
	private Dictionary<string, GameObject> _bulletCacheDic = new Dictionary<string, GameObject>();

	//シーン上に一つだけ存在する
	private static BattleEffectManager _mgr = null;
	/// <summary>
	/// Returns null before any instance has woken and after OnDestroy has run.
	/// </summary>
	public static BattleEffectManager Get(){ return _mgr; }

	public void Awake()
	{
		// Only the first instance registers itself; a later instance keeps its own tables but is
		// not returned by Get.
		if(_mgr == null){
		  _mgr = this;
		}
		_effectHashTable = new Dictionary<string, EffectCacheWork> ();
	}

	public void OnDestroy()
	{
		// Clears the singleton and drops the tracked lists; tracked GameObjects are not destroyed
		// here.
		_mgr = null;
		m_EffectList = null;
		m_EffectList_HighPriority = null;

		if (_bulletCacheDic != null) {
			_bulletCacheDic.Clear ();
		}
		if (_effectHashTable != null) {
			_effectHashTable.Clear ();
			_effectHashTable = null;
		}

	}

	//-----------------------------------------------------
	//フレーム更新処理
	//
	//-----------------------------------------------------
	public void Update()
	{
		// Combined count before pruning; dead entries found below also count towards the overflow.
		int cnt = m_EffectList.Count + m_EffectList_HighPriority.Count;

		if (cnt > 0) {
			// Number of entries to shed. Example: 20 high + 10 normal with a cap of 25 gives 5; if
			// 2 high entries are dead it drops to 3, so the first 3 live normal effects are
			// destroyed.
			int DestCnt = cnt - m_EffectMax;

			//高優先度のチェック
			LinkedListNode<GameObject> obj = m_EffectList_HighPriority.First;
			LinkedListNode<GameObject> next;
			while( obj != null ) {
				next = obj.Next;
				GameObject go = obj.Value;
				// Unity's overloaded null check also matches destroyed objects; inactive objects
				// are only untracked, not destroyed.
				if(go == null || go.activeInHierarchy == false){
					m_EffectList_HighPriority.Remove(obj);
					// Removing a dead entry already shrinks the total, so it reduces the number
					// that still must be destroyed.
					DestCnt--;
				}
				obj = next;
			}

			//通常のチェック
			obj = m_EffectList.First;
			while( obj != null ) {
				next = obj.Next;
				GameObject go = obj.Value;
				// Dead or inactive normal entries are untracked first, and they also reduce the
				// remaining overflow.
				if(go == null || go.activeInHierarchy == false){
					m_EffectList.Remove(obj);
					DestCnt--;
				}
				else if (DestCnt > 0) {
					// Destroy is deferred to the end of the frame, but the node is unlinked now so
					// it is not counted again.
					Destroy(go);
					m_EffectList.Remove(obj);
					DestCnt--;
				}
				obj = next;
			}

		}
	}

	/**
	 *	ローカル／アセットバンドルの参照カウンタを減らす
	 */
	internal void checkEffectRef(){
		// Meant to be called repeatedly: an entry loaded or used since the previous call survives,
		// otherwise its prefab is released. Example: after a load (_ref 1), the first call resets
		// it to 0; with no use before the second call, _obj becomes null.
		foreach(EffectCacheWork cashe in _effectHashTable.Values)
		{
			if (cashe._obj != null && cashe._ref == 0) {
				cashe._obj = null;
			}
			// Every counter restarts at zero, so each call judges only the uses since the last
			// call.
			cashe._ref = 0;
		}
	}

	/**
	 *	プレハブの一時保存しているものを消す
	 */
	internal void clearEffectRef()
	{
		// Removes every entry, so any later request reloads from a bundle or from Resources.
		_effectHashTable.Clear();
	}

	/// <summary>
	/// num must be 0 to 3, the length of the name table. The result lists the largest variant
	/// first: num 2 gives [M, S]. The instances are not tracked by Update, so the caller owns them.
	/// </summary>
	internal GameObject[] getBulletPrefab_ShortShot(int num)
	{
		GameObject[] obj_arry = new GameObject[num];

		int idx = 0;
		for(int i = num-1; i >= 0; i--){
			// Walking the index downward is what puts the larger variants first in the result.
			string name = _ShortShotEffectName[i];
			GameObject src_prefab = ResourcesLoadBullet(name);

			obj_arry[idx++] = (GameObject)Instantiate(src_prefab);
		}

		return obj_arry;
	}



	/**
	 *	通常射撃発射物のプレハブを取得
	 */
	internal GameObject getBulletPrefab( BattleParam chara_param, WeaponKind wkind, eDamageType damageType )
	{
		// Branch order decides the prefab: gender groups are checked first, then the wizard job,
		// then gun or rifle, and anything else falls back to the arrow.
		GameObject	prefab = null;
		// Status bit mask; in most branches the first set flag in the order BLIND, SLOW, POISON,
		// ICE, FIRE wins, so BLIND plus FIRE picks the BLIND variant.
		int			flag = chara_param.effectFlag;
		string		name = null;

		GENDER_TYPE gender = chara_param.genderType;
		if( gender == GENDER_TYPE.Gel
		 || gender == GENDER_TYPE.Butterfly )
		{
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_EN_AtkPoison_a";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_EN_AtkGreen_a";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON )  ){
				name = "Prefab/BtEffect_EN_AtkPurple_a";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE )  ){
				name = "Prefab/BtEffect_NM_Magic_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_NM_Magic_Fire";
			}else{
				// With no flag set, these genders use the same prefab as the BLIND case.
				name = "Prefab/BtEffect_EN_AtkPoison_a";
			}
		}
		else if( gender == GENDER_TYPE.Crab 
			  || gender == GENDER_TYPE.Frog )
		{
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Bubble1_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Bubble1_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_SP_Bubble1_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_Bubble1_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_SP_Bubble1_Fire";
			}else{
				name = "Prefab/BtEffect_SP_Bubble1_Nml";
			}
		}
		else if( gender == GENDER_TYPE.Bird )
		{
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE )  ){
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Fire";
			}else{
				name = "Prefab/BtEffect_SP_Tatumaki2_SS_Nml";
			}
		}
		else if( gender == GENDER_TYPE.Giantbird )
		{
			// For this gender, a critical hit picks the large L variants and every other damage
			// type picks the small S variants.
			if (damageType == eDamageType.Critical) {
				if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Dark";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Slow";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Poison";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Ice";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Fire"; 
				}else{
					name = "Prefab/BtEffect_SP_Tatumaki2_L_Nml";
				}
			}else{
				if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Dark";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Slow";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Poison";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Ice";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Fire";
				}else{
					name = "Prefab/BtEffect_SP_Tatumaki2_S_Nml";
				}
			}
		}
		else if( gender == GENDER_TYPE.Clione
			  || gender == GENDER_TYPE.Dangan
			  || gender == GENDER_TYPE.Bat
			)
		{
			// Same split: critical uses the L2 sound-wave prefabs and any other damage type uses
			// the S2 ones.
			if (damageType == eDamageType.Critical) {
				if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
					name = "Prefab/BtEffect_SP_SoundWave_L2_Dark";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
					name = "Prefab/BtEffect_SP_SoundWave_L2_Slow";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
					name = "Prefab/BtEffect_SP_SoundWave_L2_Poison";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
					name = "Prefab/BtEffect_SP_SoundWave_L2_Ice";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
					name = "Prefab/BtEffect_SP_SoundWave_L2_Fire";
				}else{
					name = "Prefab/BtEffect_SP_SoundWave_L2";
				}
			}else{
				if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
					name = "Prefab/BtEffect_SP_SoundWave_S2_Dark";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
					name = "Prefab/BtEffect_SP_SoundWave_S2_Slow";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
					name = "Prefab/BtEffect_SP_SoundWave_S2_Poison";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
					name = "Prefab/BtEffect_SP_SoundWave_S2_Ice";
				}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
					name = "Prefab/BtEffect_SP_SoundWave_S2_Fire";
				}else{
					name = "Prefab/BtEffect_SP_SoundWave_S2";
				}
			}
		}
		//弾
		else if( gender == GENDER_TYPE.Metal )
		{
			// This gender always uses one bullet prefab, whatever the status flags.
			name = "Prefab/BE_Ballet_Club_Gun_a";
		}
		else if( chara_param.jobType == JOB_TYPE.WIZARD )
		{
			// The wizard order differs from the other branches: ICE, then FIRE, then BLIND; SLOW
			// and POISON fall through to the plain prefab.
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_NM_Magic_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_NM_Magic_Fire";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BE_Magic_Ball_a_Dark";
			}else{
				name = "Prefab/BtEffect_NM_Magic_Nml";
			}
		}
		else if( wkind == WeaponKind.GUN
			  || wkind == WeaponKind.RIFLE
		) {
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_NM_Gun_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_NM_Gun_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON )  ){
				name = "Prefab/BtEffect_NM_Gun_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_NM_Gun_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_NM_Gun_Fire";
			}else{
				name = "Prefab/BtEffect_NM_Gun_Nml";
			}
		}
		else
		{	//デフォルト（弓系）
			// Reached by any weapon kind other than gun or rifle when no earlier gender or job
			// branch matched.
			name = "Prefab/BtEffect_NM_Arrow_Nml";
		}

		// 弾種別Prefabが登録されている
		CharaBehavior	charaBehavior = chara_param.myCharaBehavior;
		// A per-character override takes precedence; it is loaded through the singleton's
		// bundle-or-Resources lookup and is not stored in _bulletCacheDic.
		if( charaBehavior != null )
		{
			string	overrideBulletName = charaBehavior._charaStatus.GetOverrideBulletName();
			if( string.IsNullOrEmpty( overrideBulletName ) == false )
			{
				prefab = Get().ResourcesLoadEffect( overrideBulletName );
			}
		}
		// ローカルEffectDataから弾を探す
		if(prefab == null && name != null ){
			// Runs when there is no behavior, no override name, or the override failed to load, so
			// a broken override falls back to the computed name.
			prefab = ResourcesLoadBullet( name );
		}

		return prefab;
	}
	
	private GameObject ResourcesLoadBullet(string effectName)
	{
		GameObject prefab = null;
		
		// Cached prefabs are reused; the Resources lookup happens only on a miss or after the
		// cached asset was unloaded.
		if( _bulletCacheDic.ContainsKey( effectName ) ) {
			prefab = _bulletCacheDic[effectName];
			
			if( prefab == null ) {
				// プレハブが破棄されている場合はキャッシュリストから削除して再度ロード
				_bulletCacheDic.Remove(effectName);
			}
		}
		
		if( prefab == null  ) {
			// 指定されたPrefabの読み込み(Resources下に保存)
			prefab = Resources.Load<GameObject>("Effect/" + effectName);
			// The result is stored even when null; the null branch above then removes it and
			// retries the load on the next call.
			_bulletCacheDic[effectName] = prefab;
		}
		
		return prefab;
	}
	
	/**
	 *	追撃射撃発射物のプレハブ名を取得
	 */
	internal string getBulletName_ShootNormal( BattleParam chara_param  )
	{
		int			flag = chara_param.effectFlag;
		// ALL is used when the weapon ID has no table entry, and it matches none of the weapon
		// branches below.
		WeaponKind	wkind = WeaponKind.ALL;

		weaponParameter weaponPara = DataManager.weapon.get( chara_param.weaponID );
		if( weaponPara != null ){
			wkind = weaponPara.type;
		}

		// Every branch below assigns a name, so this initial value is only a placeholder.
		string name	= "Prefab/BtEffect_SP_ArrowHardNml_b";
		
		GENDER_TYPE gender = chara_param.genderType;
		if( gender == GENDER_TYPE.Kraken )
		{
			name = "Prefab/BtEffect_SP_ikasumi";
			// Here ICE is checked before POISON; any other flag keeps the plain ink prefab.
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) )
			{
				name = "Prefab/BtEffect_SP_ikasumi_Ice";
			}
			else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) )
			{
				name = "Prefab/BtEffect_SP_ikasumi_Poison";
			}
		}
		else if( gender == GENDER_TYPE.Giantbird )
		{
			// This gender always uses the large variants here, whatever the damage type.
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Fire"; 
			}else{
				name = "Prefab/BtEffect_SP_Tatumaki2_L_Nml";
			}
		}
		else if( wkind == WeaponKind.GUN
			  || wkind == WeaponKind.RIFLE
			  || gender == GENDER_TYPE.Metal
			)
		{
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Gun_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Gun_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON )  ){
				name = "Prefab/BtEffect_SP_Gun_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_Gun_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_SP_Gun_Fire";
			}else{
				name = "Prefab/BtEffect_SP_Gun_Nml";
			}
		}
		else if( wkind == WeaponKind.FIST )
		{
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_Sp_Hadou_tama_Dark";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_Sp_Hadou_tama_Slow";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_Sp_Hadou_tama_Poison";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_Sp_Hadou_tama_Ice";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_Sp_Hadou_tama_Fire";
			}else{
				name = "Prefab/BtEffect_Sp_Hadou_tama_Nml";
			}
		}
		else if( chara_param.jobType == JOB_TYPE.WIZARD )
		{
			// Only ICE and FIRE change the lance; any other flag keeps this default.
			name = "Prefab/BtEffect_SP_MgLance_Ene_a";
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_MgLance_Ice_a";
			}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
				name = "Prefab/BtEffect_SP_MgLance_Fire_a";
			}
		}
		else
		{	//デフォルト（弓系）
			name = "Prefab/BtEffect_SP_ArrowHardNml_b";

			// The default arrow reacts only to ICE, then FIRE; other flags keep the plain arrow.
			if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) )
			{
				name = "Prefab/BtEffect_SP_ArrowHardIce_b";
			}
			else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  )
			{
				name = "Prefab/BtEffect_SP_ArrowHardFire_b";
			}
		}
		return name;
	}


	/**
	 *	魔法魔方陣発射物のプレハブ名を取得
	 */
	internal static GameObject getBullet_MAGIC_CIRCLE( BattleParam chara_param )
	{
		// Loads straight from Resources without a cache or bundle lookup; it returns null if the
		// path is missing.
		GameObject	prefab	= null;
		string		name	= "Prefab/BtEffect_NM_Magic_Cutter_Nml";
		
		int flag = chara_param.effectFlag;
		if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ){
			name = "Prefab/BtEffect_NM_Magic_Cutter_Dark";
		}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ){
			name = "Prefab/BtEffect_NM_Magic_Cutter_Slow";
		}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ){
			name = "Prefab/BtEffect_NM_Magic_Cutter_Poison";
		}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ){
			name = "Prefab/BtEffect_NM_Magic_Cutter_Ice";
		}else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE )  ){
			name = "Prefab/BtEffect_NM_Magic_Cutter_Fire";
		}else{
			name = "Prefab/BtEffect_NM_Magic_Cutter_Nml";
		}
		
		prefab = Resources.Load<GameObject>("Effect/" + name);

		return prefab;
	}
	
	
	/**
	 *	拡散弾発射物のプレハブ名を取得
	 */
	internal static string getBombEffect_SPREAD( int bomb_type, int effect_flag )
	{
		string name = null;
		
		// Type 0 selects the Bomb1 family and any other value selects Bomb2.
		if(bomb_type == 0){
			name = "Prefab/BtEffect_SP_Bomb1_Nml";
			
			if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Bomb1_Dark";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Bomb1_Slow";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_SP_Bomb1_Poison";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_Bomb1_Ice";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.FIRE ) ){
				name = "Prefab/BtEffect_SP_Bomb1_Fire";
			}else{
				name = "Prefab/BtEffect_SP_Bomb1_Nml";
			}
		}else{
			
			if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.BLIND ) ){
				name = "Prefab/BtEffect_SP_Bomb2_Dark";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.SLOW ) ){
				name = "Prefab/BtEffect_SP_Bomb2_Slow";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.POISON ) ){
				name = "Prefab/BtEffect_SP_Bomb2_Poison";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.ICE ) ){
				name = "Prefab/BtEffect_SP_Bomb2_Ice";
			}else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.FIRE ) ){
				name = "Prefab/BtEffect_SP_Bomb2_Fire";
			}else{
				name = "Prefab/BtEffect_SP_Bomb2_Nml";
			}
		}
		
		return name;
	}





	/** カスタムパーティクルのパスを設定
	 *
	 */
	internal Transform SetParticleSystem(string prefabName, Vector3 position, Vector3 scale)
	{
		// The overloads only fill in defaults: normal priority, facing forward, start time 0,
		// lifetime control on, and UV flip on.
		return SetParticleSystem(false, prefabName, position, scale, true, 0.0f, true, true);
	}

	/** カスタムパーティクルのパスを設定
	 *
	 */
	internal Transform SetParticleSystem(string prefabName, Vector3 position, Vector3 scale, bool bDirForward)
	{
		return SetParticleSystem (false, prefabName, position, scale, bDirForward, 0.0f, true, true);
	}

	/** カスタムパーティクルのパスを設定
	 *
	 */

	internal Transform SetParticleSystem(bool bHighPriority, string prefabName, Vector3 position, Vector3 scale)
	{
		return SetParticleSystem( bHighPriority, prefabName, position, scale, true, 0.0f, true, true );
	}

	internal Transform SetParticleSystem (bool bHighPriority, string prefabName, Vector3 position, Vector3 scale, bool bDirForward) 
	{
		return SetParticleSystem(bHighPriority, prefabName, position, scale, bDirForward, 0.0f, true, true);
	}

	internal Transform SetParticleSystem (bool bHighPriority, string prefabName, Vector3 position, Vector3 scale, float start_time) 
	{
		return SetParticleSystem(bHighPriority, prefabName, position, scale, true, start_time, true, true);
	}

	internal Transform SetParticleSystem (bool bHighPriority, string prefabName, Vector3 position, Vector3 scale, bool bDirForward, bool bSetTime) 
	{
		return SetParticleSystem (bHighPriority, prefabName, position, scale, bDirForward, 0.0f, bSetTime, true);
	}

	/// <summary>
	/// This overload takes start_time before the direction flag, unlike the full overload it
	/// forwards to.
	/// </summary>
	internal Transform SetParticleSystem (bool bHighPriority, string prefabName, Vector3 position, Vector3 scale, float start_time, bool bDirForward, bool bSetTime) 
	{
		return SetParticleSystem (bHighPriority, prefabName, position, scale, bDirForward, start_time, bSetTime, true);
	}

	/// <summary>
	/// Returns the spawned root Transform, or null if no prefab is found. The prefab comes from
	/// _effectHashTable or, failing that, from a bundle or Resources. The new object is positioned,
	/// optionally flipped, and its particle systems are fast-forwarded and played; it is then
	/// parented and tracked for Update's cap.
	/// </summary>
	internal Transform SetParticleSystem (bool bHighPriority, string prefabName, Vector3 position, Vector3 scale, bool bDirForward, float start_time, bool bSetTime, bool bChangeUV) 
	{
		UnityEngine.Object prefab = null;
		bool pool_flag = false;

		EffectCacheWork work = null;
		if (_effectHashTable.ContainsKey (prefabName)) {
			work = _effectHashTable[prefabName];
			// An entry whose prefab was released by checkEffectRef is reloaded, and the existing
			// entry object is reused.
			if(work == null || work._obj == null){
				pool_flag = true;
			}else{
				prefab = work._obj;
				work._ref++;
			}
		} else {
			pool_flag = true;
		}

		if (pool_flag) {
			bool download_flag = false;
			bool localefect_flag = true;
			string path = "Effect/" + prefabName;
			// Only the last path segment is used for bundle lookups: "Prefab/BtEffect_NM_Gun_Nml"
			// becomes "BtEffect_NM_Gun_Nml", so two paths with the same file name resolve to the
			// same bundle asset.
			string file_name = Path.GetFileNameWithoutExtension(path);
			BattleManager bm = BattleManager.Get();

			if(bm != null)
			{
				// The bundle is preferred when the battle manager flags the name or the server
				// lists the file; otherwise Resources is used.
				download_flag = bm.isAssetBundleLoadEffect( file_name ) || DataManager.file.isServerFileExists("BattleEffect", file_name);
	
			} else {
				download_flag = DataManager.file.isServerFileExists("BattleEffect", file_name);
			}

			
			if( download_flag )
			{
				localefect_flag = false;
				// The "as GameObject" cast turns a non-GameObject asset into null, which is then
				// handled as not found.
				prefab = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), file_name, "Bundle/BattleEffect") as GameObject;
			} else {
				localefect_flag = true;
				prefab = Resources.Load(path);
			}
			
			if(prefab != null)
			{
				if(work == null){
					work = new EffectCacheWork();
					_effectHashTable[prefabName] = work;
				}
				
				work._obj = prefab;
				// Counts this first use, so a fresh load survives the next checkEffectRef call.
				work._ref = 1;
				work._local = localefect_flag;
			}
		}
		
		if(prefab == null)
		{
			// The condition is already false here, so this only reports the missing path; the
			// caller receives null.
			DebugUtils.Assert(prefab != null, "Effect Data not found : 「" + "Effect/" + prefabName + "」");
			return null;
		}

		//生成
		GameObject obj = (UnityEngine.Object)Instantiate(prefab) as GameObject;

		UnityEngine.ParticleSystem[] partilceArry = obj.GetComponentsInChildren<UnityEngine.ParticleSystem>();

		Transform emitter = obj.transform;
		emitter.position = position;
		emitter.localScale = scale;

		//後ろ向きの場合は反転
		if(!bDirForward){
			// A 180-degree turn about the Y axis makes the effect face backward.
			emitter.Rotate(new Vector3(0.0f, 180.0f, 0.0f));
		}

		if(partilceArry != null) {
			//パーティクルの再生を開始する時間(Start TimeがぴったりだとenableにならないのでEpsilonを使用)
			float start_time_dest = Mathf.Epsilon;
			if(start_time > 0.0f) {
				start_time_dest = start_time;
			}

			bool ret_sys = false;
			// Starts at 1 second, so the lifetime is at least 1. Example: durations 0.5 and 2.0
			// give 3.0, which is the longest duration plus 1.
			float max_life_time = 1.0f;
			BattleEffectParticleLifeCtrl work_life = null;

			if(bSetTime && partilceArry != null && partilceArry.Length > 0) {
				ret_sys = true;

				// The lifetime component is added only when timing is requested and at least one
				// particle system exists; it receives the computed lifetime and the first system.
				work_life = obj.AddComponent<BattleEffectParticleLifeCtrl>();
			}

			//後ろ向き時にUVを変える
			bool change_uv = false;
			if(!bDirForward && bChangeUV){
				change_uv = true;
			}

			//パーティクル共通の設定
			foreach (UnityEngine.ParticleSystem particle in partilceArry) {
				//シャドー
				UnityEngine.Renderer renderer = particle.GetComponent<UnityEngine.Renderer>();
				if (renderer != null)
				{
					if( change_uv ){
						// Accessing renderer.material gives this renderer its own material
						// instance, so the vertical texture flip does not touch the shared asset.
						Material mat = renderer.material;
						if (mat.HasProperty("_MainTex")) {
							mat.SetTextureScale ("_MainTex", new Vector2(1, -1));
						}
					}

					// Turns off shadows, light probes and reflection probes on every particle
					// renderer.
					renderer.shadowCastingMode	= UnityEngine.Rendering.ShadowCastingMode.Off;
					renderer.receiveShadows		= false;
					renderer.useLightProbes		= false;
					renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
				}

				//寿命の計算
				if(ret_sys){
					float prticle_time = particle.duration + 1.0f;
					if(prticle_time > max_life_time)
					{
						max_life_time = prticle_time;
					}
				}

				// Advances each system to the start time and then continues playback from there,
				// so a positive start_time shows the effect already in progress.
				particle.Simulate(start_time_dest);
				particle.Play( true );
			}

			if(ret_sys && work_life != null){
				work_life._LifeTime = max_life_time;
				work_life._particle = partilceArry[0];
			}
		}

		BattleManager battle_mgr = BattleManager.Get ();
		if (battle_mgr != null) {
			//エフェクト用グループの下につける
			emitter.parent = battle_mgr.Group_Effect;
		}

		if (bHighPriority) {
			// High-priority effects are exempt from the cap that Update enforces.
			m_EffectList_HighPriority.AddLast (obj);
		} else {
			m_EffectList.AddLast (obj);
		}

		return emitter;
	}

	/** 椅子等のプレハブの表示
	 *
	 */

	internal Transform SetPrefabModel(string prefabName, string local_path, string bundle_path)
	{
		// The model is not positioned or parented here, and it is always tracked as high priority
		// so the cap never destroys it.
		GameObject prefab = LoadPrefab (prefabName, local_path, bundle_path);
		
		GameObject obj = (UnityEngine.Object)Instantiate(prefab) as GameObject;
		
		Transform disp_obj = obj.transform;
		
		m_EffectList_HighPriority.AddLast (obj);
		
		return disp_obj;
	}


	//流用用
	internal GameObject LoadPrefab(string prefabName, string local_path, string bundle_path)
	{
		// Shares _effectHashTable with SetParticleSystem, keyed only by prefabName, so the same
		// name under different local paths shares one entry.
		UnityEngine.Object prefab = null;
		bool pool_flag = false;
		EffectCacheWork work = null;
		if (_effectHashTable.ContainsKey (prefabName)) {
			work = _effectHashTable[prefabName];
			if(work == null || work._obj == null){
				pool_flag = true;
			}else{
				prefab = work._obj;
				work._ref++;
			}
		} else {
			pool_flag = true;
		}
		
		if (pool_flag) {
			bool download_flag = false;
			bool localefect_flag = true;

			string path = string.Empty;
			string file_name = string.Empty;
			// With a local path, the bundle is used only if flagged or listed on the server; with
			// no local path, loading is bundle-only.
			if(!string.IsNullOrEmpty(local_path)){
				path = local_path + "/" + prefabName;
				file_name = Path.GetFileNameWithoutExtension(path);
				
				BattleManager bm = BattleManager.Get();
				if(bm != null)
				{
					download_flag = bm.isAssetBundleLoadEffect( file_name ) || DataManager.file.isServerFileExists( bundle_path, file_name );
					
				} else {
					download_flag = DataManager.file.isServerFileExists( bundle_path, file_name );
				}
			}else{
				//ローカルなし、アセットバンドルのみ
				download_flag = true;
				file_name = Path.GetFileNameWithoutExtension(prefabName);
			}
			if( download_flag )
			{
				// The bundle folder is built from the caller's bundle_path rather than the fixed
				// BattleEffect folder.
				string abundle_path = "Bundle/" + bundle_path;
				localefect_flag = false;
				prefab = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), file_name, abundle_path) as GameObject;
			} else {
				localefect_flag = true;
				prefab = Resources.Load(path);
			}
			
			if(prefab != null)
			{
				if(work == null){
					work = new EffectCacheWork();
					_effectHashTable[prefabName] = work;
				}
				
				work._obj = prefab;
				work._ref = 1;
				work._local = localefect_flag;
			}
		}
		
		if(prefab == null)
		{
			// Reports the missing prefab and returns null; the entry is not created, so the next
			// call tries again.
			DebugUtils.Assert(prefab != null, "Effect Data not found : 「" + local_path + "/" + prefabName + "」");
			return null;
		}
		
		return prefab as GameObject;
	}

	//メニュー用
	internal GameObject CreateEffectObject(string prefabName)
	{
		// Uses the same bundle-or-Resources choice as SetParticleSystem, but with no cache and no
		// tracking; the caller owns the instance, and any exception is logged and gives null.
		try {
			string file_name = Path.GetFileNameWithoutExtension(prefabName);
		
			BattleManager bm = BattleManager.Get();
			bool download_flag = (bm != null && bm.isAssetBundleLoadEffect( file_name )) || DataManager.file.isServerFileExists("BattleEffect", file_name);
			UnityEngine.Object prefab = null;

			if(download_flag){
				prefab = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), file_name, "Bundle/BattleEffect" );
			}else{
				prefab = Resources.Load("Effect/" + prefabName);
			}
			
			if(prefab == null){
				return null;
			}
			
			return (UnityEngine.Object)Instantiate(prefab) as GameObject;
		}  catch(System.Exception e) {
			DebugUtils.LogError("CreateEffectObject " + prefabName+" Exception " + e.ToString() + "..");
		}

		return null;
	}

	/// <summary>
	/// Same lookup as CreateEffectObject, but it returns the prefab itself without instantiating
	/// it; nothing is cached, so every call performs a new lookup.
	/// </summary>
	internal GameObject ResourcesLoadEffect(string prefabName)
	{
		try 
		{
			string file_name = Path.GetFileNameWithoutExtension(prefabName);
		
			bool download_flag = false;
			BattleManager bm = BattleManager.Get();
			if(bm != null){
				download_flag = bm.isAssetBundleLoadEffect( file_name ) || DataManager.file.isServerFileExists("BattleEffect", file_name);
			}else{
				download_flag = DataManager.file.isServerFileExists("BattleEffect", file_name);
			}
			UnityEngine.Object prefab = null;

			if(download_flag){
				prefab = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), file_name, "Bundle/BattleEffect" );
			}else{
				prefab = Resources.Load("Effect/" + prefabName);
			}
			
			if(prefab == null){
				return null;
			}
			
			// A loaded asset that is not a GameObject yields null.
			return prefab as GameObject;
		}  catch(System.Exception e) {
			DebugUtils.LogError("ResourcesLoadEffect " + prefabName+" Exception " + e.ToString() + "..");
		}
		
		return null;
	}

	/**
	 *	弾名の差し替えをチェック
	 */
	public static string CheckOverrideEffectName( string defName, string overrideName )
	{
		// Example: defName "Prefab/A" with overrideName "B" gives "Prefab/B"; a null or empty
		// override returns defName unchanged.
		if( string.IsNullOrEmpty( overrideName ) ) {
			return defName;
		}
		
		return "Prefab/" + overrideName;
	}
}
