/*
 * Shows the bonus fires that a set of crafting materials would give. Awake routes a camera into a
 * render texture shown by a UI texture, and Initialize picks a base sprite bundle and offsets the
 * 3D root by slot. Base sprites come from AssetBundleManager: they are applied at once when
 * already loaded, or later by the LoadAssetBundle coroutine, which polls until each texture
 * appears. setMaterialData rebuilds everything from a material list: it sums weight and grade per
 * bonus parameter into _bonusWeightList, then places one to three bonus items and fire effects.
 * Each fire is sized by its weight and tinted and decorated by its grade against the slot's grade
 * borders. Those borders come from _weaponRecipeSlotData, which only Initialize sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 炎の表示
/// </summary>
public class PanelFireStatus : MonoBehaviour
{
    /// <summary>
    /// Chooses the base sprite bundle and 3D height in Initialize; Max has no case there, so it
    /// leaves the bundle name and root position as they were.
    /// </summary>
    public enum SpriteType
    {
        Normal = 0,
        Mini,
        Max,
    }

    /// <summary>
    /// Indexes _assetBundleName, _assetBundlePath and _AssetBundleTexture in parallel; Max equals
    /// the single entry those arrays hold.
    /// </summary>
    enum AssetBundleType
    {
        FireStatusBase = 0,
        Max,
    }

    /************************************************************/
    /// <summary>3Dベース</summary>
    public GameObject			_null3D				= null;
    /// <summary>3Dカメラ</summary>
    public Camera				_camera				= null;
    /// <summary>描画テクスチャ</summary>
    public UITexture            _targetTexture      = null;

    /// <summary>炎ボード親</summary>
    public GameObject[]         _nullBonusItem      = null;
    /// <summary>プラスエフェクト親</summary>
    public GameObject           _nullPlusEffect     = null;

    /// <summary>炎配列</summary>
    private List<GameObject>    _fireList           = null;
    /// <summary>プラスエフェクトリスト</summary>
    private List<GameObject>    _plusList           = null;
    /// <summary>描画テクスチャ</summary>
    private RenderTexture       _renderTexture      = null;
    /// <summary>確率アイテムリスト</summary>
    private List<WeaponBonusItem>	_bonusItemList	= null;
    /// <summary>炎ウェイトリスト</summary>
    private List<BonusWeight>	_bonusWeightList	= null;


    /// <summary>自バトルスロット位置</summary>
    private int							_slot                   = 0;
    /// <summary>武器レシピスロット情報</summary>
    private WeaponRecipeSlotData		_weaponRecipeSlotData   = null;

    /// <summary>スプライトのテクスチャ</summary>
	public UITexture[]          _AssetBundleTexture	= null;
    /// <summary>アセットバンドル準備完了</summary>
    private bool _assetBundleReady = false;

    /// <summary>スプライト用アセットバンド名</summary>
	private string[] _assetBundleName = { "create_fire_base_02" };
    /// <summary>パス</summary>
    private string[] _assetBundlePath = { "Bundle/Blacksmith" };
    /****************************************/
    //Awake.

    /****************************************/
    /// <summary>
    /// 生成時に１回呼ばれる
    /// </summary>
    private void Awake()
	{
		_fireList			= new List<GameObject>();
		_plusList			= new List<GameObject>();
		_bonusItemList		= new List<WeaponBonusItem>();
		_bonusWeightList	= new List<BonusWeight>();

		// Creates a 256 by 256 ARGB32 target with depth argument 8; the camera draws into it and
		// the UI texture displays it, so the 3D fire effects appear inside the 2D panel.
		_renderTexture = new RenderTexture( 256, 256, 8, RenderTextureFormat.ARGB32 );
		_camera.targetTexture = _renderTexture;

		_targetTexture.mainTexture = _renderTexture;
	}

	/******************************/
	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
	}

	//=============================================.
	//.
	//=============================================.
	/// <summary>
    /// 初期化
    /// </summary>
	public void Initialize( SpriteType type, int index, WeaponRecipeSlotData data )
	{
		// Slot index and recipe slot data are kept for later; the grade borders in the data decide
		// fire brightness and plus effects in setMaterialData.
		_slot						= index;
		_weaponRecipeSlotData		= data;

        switch (type)
        {   // アセットバンドル登録
            case SpriteType.Normal:
                _assetBundleName[(int)AssetBundleType.FireStatusBase] = "create_fire_base_01";
                // Each slot gets its own 1000-unit column, e.g. index 2 puts the root at x 2000;
                // Normal and Mini use different heights, 2000 and 3000, so the two kinds are
                // placed apart as well.
                _null3D.transform.localPosition = new Vector3( index * 1000, 2000, 0 );
                break;

            case SpriteType.Mini:
                _assetBundleName[(int)AssetBundleType.FireStatusBase] = "create_fire_base_02";
                _null3D.transform.localPosition = new Vector3( index * 1000, 3000, 0 );
                break;
        }   // アセットバンドル登録

        RequestAssetBundle();               // アセットバンドル読み込みリクエスト

    }

    private void RequestAssetBundle()
    {
        // Cleared before the scan; only LoadAssetBundle sets it back to true, once every texture
        // is present.
        _assetBundleReady                   = false;    // 解放

        AssetBundleManager bundleManager    = AssetBundleManager.Get();

        for (int i = 0; i < _assetBundleName.Length; i++)
        {   // テクスチャリクエスト

            // A texture the manager already holds is applied at once; otherwise a high-priority
            // load is queued and the UI texture stays hidden until the coroutine fills it.
            Texture2D tex = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;

            if (tex == null)
            {   // テクスチャリクエスト

                AssetBundleManager.Get().LoadRequest(
                    typeof(Texture2D),                          // タイプ
                    _assetBundlePath[i],                        // パス
                    _assetBundleName[i],                        // アセットバンド名
                    AssetBundleManager.ePriority.High,          // プライオリティ
                    false, true );

                // This disabled state is the marker LoadAssetBundle uses to tell which entries
                // still need waiting for.
                _AssetBundleTexture[i].enabled = false;         // レンダリング無効化
                _AssetBundleTexture[i].gameObject.SetActive( false );  // 非アクティブ化

            } else {    // テクスチャがある

                _AssetBundleTexture[i].mainTexture = tex;
                _AssetBundleTexture[i].enabled = true;          // レンダリング有効化
                _AssetBundleTexture[i].MarkAsChangedLite();     // データの変更を反映
                _AssetBundleTexture[i].gameObject.SetActive( true );   // アクティブ化
            }
        }   // テクスチャリクエスト

        // Started by name so OnDestroy can stop it with the same string; a second Initialize
        // starts another instance alongside any still running.
        StartCoroutine( "LoadAssetBundle" );
    }

    private IEnumerator LoadAssetBundle()
    {
        AssetBundleManager  bundleManager   = AssetBundleManager.Get();

        Texture2D           tex             = null;

        // テクスチャ取得
        for (int i = 0; i < _assetBundleName.Length; i++)
        {   // テクスチャ取得

            // Entries enabled in RequestAssetBundle already have their texture and are skipped.
            if (_AssetBundleTexture[i].enabled == true)
            {
                continue;
            }

            tex = null;

            // Polls once per frame until the manager returns the texture; while it is missing this
            // loop keeps waiting and _assetBundleReady stays false.
            while (tex == null)
            {   // テクスチャ取得

                tex = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;

                yield return null;
            }   // テクスチャ取得

            _AssetBundleTexture[i].mainTexture = tex;
            _AssetBundleTexture[i].enabled = true;          // レンダリング有効化
            _AssetBundleTexture[i].MarkAsChangedLite();     // データの変更を反映
            _AssetBundleTexture[i].gameObject.SetActive( true );   // アクティブ化

        }   // テクスチャ取得

        // 全テクスチャ取得完了
        _assetBundleReady = true;

        yield return null;
    }

    private void OnDestroy()
    {
        // Stops every coroutine started under this name, so none of them touches the UI textures
        // after destruction.
        StopCoroutine( "LoadAssetBundle" );
    }

    //=============================================.
    //.
    //=============================================.
    /// <summary>
    /// 使用素材データ設定
    /// </summary>
	public void setMaterialData( List<UseMaterialData> dataList )
	{
		// Everything built by a previous call (bonus items, weights, fires and plus effects) is
		// destroyed first, so each call rebuilds from scratch.
		for( int slop = 0 ; slop < _bonusItemList.Count ; ++slop )
		{
			NGUITools.Destroy( _bonusItemList[ slop ].gameObject );
		}

		_bonusItemList.Clear();
		_bonusWeightList.Clear();

		for( int slop = 0; slop < _fireList.Count; ++slop )
		{
			NGUITools.Destroy( _fireList[ slop ].gameObject );
		}

		_fireList.Clear();

		for( int slop = 0 ; slop < _plusList.Count ; ++slop )
		{
			NGUITools.Destroy( _plusList[ slop ].gameObject );
		}

		_plusList.Clear();

		// A null list leaves the panel empty after the clean-up above.
		if( dataList == null )
		{   // データがない
			return;
		}

		for( int slop = 0 ; slop < dataList.Count ; ++slop )
		{	// データ数分回す
			// Weights and grades are summed per bonus parameter across all materials, each scaled
			// by the use count; e.g. bp_id 5 with weight 10 used 3 times gives 30, and another
			// material adding bp_id 5 with weight 4 used twice raises it to 34.
			WeaponMaterialData	data = DataManager.weaponRecipe.GetMaterialData( dataList[ slop ].material_id );

			for( int loop = 0 ; loop < data.bp_id.Length ; ++loop )
			{	// ボーナスパラメータ数分回す
				int		bp_id = data.bp_id[ loop ];

				// Zero or negative ids mark unused bonus entries on the material.
				if( bp_id <= 0 )
				{	// 未セット
					continue;
				}

				// The linear lookup keeps each bp_id at most once in _bonusWeightList, in order of
				// first appearance.
				int		waitIndex = GetBonusWaitIndex( bp_id );

				if( waitIndex == -1 )
				{	// 未登録
					BonusWeight	weight	= new BonusWeight();

					weight.bp_id	= bp_id;
					weight.bp_wait	+= data.bp_weight[ loop ] * dataList[ slop ].use_num;
					weight.grade	+= data.grade[ loop ] * dataList[ slop ].use_num;

					_bonusWeightList.Add( weight );
				}
				else
				{	// 登録済
					_bonusWeightList[ waitIndex ].bp_id		= bp_id;
					_bonusWeightList[ waitIndex ].bp_wait	+= data.bp_weight[ loop ] * dataList[ slop ].use_num;
					_bonusWeightList[ waitIndex ].grade		+= data.grade[ loop ] * dataList[ slop ].use_num;
				}
			}	// ボーナスパラメータ数分回す
		}	// 使用素材データ数分回す

		// One bonus goes to holder 0, two go to holders 1 and 2, and three fill the holders in
		// order; zero or more than three bonuses create no items.
		if( _bonusWeightList.Count == 1 )
		{	// 1つのみ
			GameObject	parts	= NGUITools.AddChild( _nullBonusItem[ 0 ], Resources.Load( "2D/Prefab/Blacksmith/WeaponBonusItem" ) as GameObject );
			WeaponBonusItem	weaponBonusItem		= parts.GetComponent<WeaponBonusItem>();

			weaponBonusItem.Initialize( _bonusWeightList[ 0 ].bp_id );

			_bonusItemList.Add( weaponBonusItem );
		}
		else if( _bonusWeightList.Count == 2 )
		{	// 2つのみ
			GameObject		parts				= NGUITools.AddChild( _nullBonusItem[ 1 ], Resources.Load( "2D/Prefab/Blacksmith/WeaponBonusItem" ) as GameObject );
			WeaponBonusItem	weaponBonusItem		= parts.GetComponent<WeaponBonusItem>();

			weaponBonusItem.Initialize( _bonusWeightList[ 0 ].bp_id );

			_bonusItemList.Add( weaponBonusItem );

			GameObject		parts2				= NGUITools.AddChild( _nullBonusItem[ 2 ], Resources.Load( "2D/Prefab/Blacksmith/WeaponBonusItem" ) as GameObject );
			WeaponBonusItem	weaponBonusItem2	= parts2.GetComponent<WeaponBonusItem>();

			weaponBonusItem2.Initialize( _bonusWeightList[ 1 ].bp_id );

			_bonusItemList.Add( weaponBonusItem2 );
		}
		else if( _bonusWeightList.Count == 3 )
		{	// 3つ
			for( int loop = 0 ; loop < _nullBonusItem.Length ; ++loop )
			{
				GameObject		parts			= NGUITools.AddChild( _nullBonusItem[ loop ], Resources.Load( "2D/Prefab/Blacksmith/WeaponBonusItem" ) as GameObject );
				WeaponBonusItem	weaponBonusItem	= parts.GetComponent<WeaponBonusItem>();

				weaponBonusItem.Initialize( _bonusWeightList[ loop ].bp_id );

				_bonusItemList.Add( weaponBonusItem );
			}
		}
		else
		{	// それ以外
		}

		// Each bonus parameter's color value picks one of these three fire prefabs by index, 0 to
		// 2.
		string[]	objName = new string[] { "UE_FireSymbol_red_a", "UE_FireSymbol_green_a", "UE_FireSymbol_blue_a" };

		switch( _bonusWeightList.Count )
		{	// 炎の数で分岐
			// A single fire is drawn at a fixed scale of 80 in the centre, with a full-size plus
			// effect below it and shortMode off.
			case 1:
				MaterialBonusParam	param0	= DataManager.weaponRecipe.GetBonusParam( _bonusWeightList[ 0 ].bp_id );

				GameObject		fire0	= NGUITools.AddChild( _null3D, Resources.Load( "Effect/Prefab/" + objName[ param0.color ] ) as GameObject );
				fire0.transform.localScale = new Vector3( 80, 80, 1 );
				fire0.transform.localPosition = new Vector3( 0, 0, 0 );;

				_fireList.Add( fire0 );

				SetPlusEffect( new Vector3( 0, -35, 0 ), 1.0f, _bonusWeightList[ 0 ], false );

				FireModel		fireModel0	= fire0.GetComponent<FireModel>();
				SetFireBrightness( fireModel0, _bonusWeightList[ 0 ] );
				break;

			case 2:
				int		totalWait2		= 0;
				int		totalMaxWait2	= 0;
				float	scale2			= 0.0f;

				for( int loop = 0 ; loop < _bonusWeightList.Count ; ++loop )
				{
					totalWait2 += _bonusWeightList[ loop ].bp_wait;

					if( totalMaxWait2 < _bonusWeightList[ loop ].bp_wait )
					{
						totalMaxWait2 = _bonusWeightList[ loop ].bp_wait;
					}
				}

				// ================================
				scale2 = Mathf.Max( 0.1f, Mathf.Min( 1.0f, (float)_bonusWeightList[ 0 ].bp_wait / totalMaxWait2 ) );
				// Scale is this bonus weight over the largest one, clamped to 0.1..1, and fire
				// size is 50 times the scale with a floor of 0.4; e.g. weights 30 and 60 give the
				// left fire scale 0.5 and size 25 and the right one 1.0 and 50, while a weight of
				// 3 gives scale 0.1 but size 20.
				float	fluctuation0	= ( 50 * Mathf.Max( 0.4f, Mathf.Min( 1.0f, scale2 ) ) );

				MaterialBonusParam	paramLeft	= DataManager.weaponRecipe.GetBonusParam( _bonusWeightList[ 0 ].bp_id );

				GameObject		fireLeft	= NGUITools.AddChild( _null3D, Resources.Load( "Effect/Prefab/" + objName[ paramLeft.color ] ) as GameObject );
				fireLeft.transform.localScale = new Vector3( fluctuation0, fluctuation0, 1 );
				fireLeft.transform.localPosition = new Vector3( -40, -5, 0 );

				_fireList.Add( fireLeft );

				// The plus effect sits nearer the centre than the fire and drops further for
				// larger fires: scale 0.5 puts it at (-28, -13.5).
				SetPlusEffect( new Vector3( -28, -5 - ( 17 * scale2 ), 0 ), scale2, _bonusWeightList[ 0 ], true );

				FireModel		fireModelLeft	= fireLeft.GetComponent<FireModel>();
				SetFireBrightness( fireModelLeft, _bonusWeightList[ 0 ] );

				// ================================
				scale2 = Mathf.Max( 0.1f, Mathf.Min( 1.0f, (float)_bonusWeightList[ 1 ].bp_wait / totalMaxWait2 ) );
				float	fluctuation1	= ( 50 * Mathf.Max( 0.4f, Mathf.Min( 1.0f, scale2 ) ) );

				MaterialBonusParam	paramRight	= DataManager.weaponRecipe.GetBonusParam( _bonusWeightList[ 1 ].bp_id );

				GameObject		fireRight	= NGUITools.AddChild( _null3D, Resources.Load( "Effect/Prefab/" + objName[ paramRight.color ] ) as GameObject );
				fireRight.transform.localScale = new Vector3( fluctuation1, fluctuation1, 1 );
				fireRight.transform.localPosition = new Vector3( 40, -5, 0 );

				_fireList.Add( fireRight );

				SetPlusEffect( new Vector3( 28, -5 - ( 17 * scale2 ), 0 ), scale2, _bonusWeightList[ 1 ], true );

				FireModel		fireModelRight	= fireRight.GetComponent<FireModel>();
				SetFireBrightness( fireModelRight, _bonusWeightList[ 1 ] );

				break;

			case 3:
				int		totalWait3		= 0;
				int		totalMaxWait3	= 0;

				// Finds the largest weight, used as the denominator of each fire's scale below.
				for( int loop = 0 ; loop < _bonusWeightList.Count ; ++loop )
				{
					totalWait3 += _bonusWeightList[ loop ].bp_wait;

					if( totalMaxWait3 < _bonusWeightList[ loop ].bp_wait )
					{
						totalMaxWait3 = _bonusWeightList[ loop ].bp_wait;
					}
				}

				for( int loop = 0 ; loop < _bonusWeightList.Count ; ++loop )
				{
					// Same scaling as the two-fire case: weight over the largest, clamped to
					// 0.1..1, and fire size 50 times max(0.4, scale).
					float	scale		= Mathf.Max( 0.1f, Mathf.Min( 1.0f, (float)_bonusWeightList[ loop ].bp_wait / totalMaxWait3 ) );
					float	fluctuation	= ( 50 * Mathf.Max( 0.4f, Mathf.Min( 1.0f, scale ) ) );

					MaterialBonusParam	param	= DataManager.weaponRecipe.GetBonusParam( _bonusWeightList[ loop ].bp_id );

					GameObject		fire	= NGUITools.AddChild( _null3D, Resources.Load( "Effect/Prefab/" + objName[ param.color ] ) as GameObject );
					fire.transform.localScale = new Vector3( fluctuation, fluctuation, 1 );

					Vector3		firePos;
					Vector3		plusPos;

					// Triangle layout in list order: the first bonus on top at (0, 42), the second
					// bottom-left and the third bottom-right, each plus effect moved down by 17
					// times its scale.
					if( loop == 0 )
					{	// 1つ目
						firePos = new Vector3( 0, 42, 0 );
						plusPos = new Vector3( 0, 25 - ( 17 * scale ), 0 );
					}
					else if( loop == 1 )
					{	// 2つ目
						firePos = new Vector3( -40, -18, 0 );
						plusPos = new Vector3( -28, -18 - ( 17 * scale ), 0 );
					}
					else
					{	// 3つ目
						firePos = new Vector3( 40, -18, 0 );
						plusPos = new Vector3( 28, -18 - ( 17 * scale ), 0 );
					}
					fire.transform.localPosition = firePos;

					_fireList.Add( fire );

					SetPlusEffect( plusPos, scale, _bonusWeightList[ loop ], true );

					FireModel		fireModel	= fire.GetComponent<FireModel>();
					SetFireBrightness( fireModel, _bonusWeightList[ loop ] );
				}
				break;

            default:
                break;
        }
	}	// 素材データ更新

	/******************************/
	/// <summary>
	/// 炎の明るさ設定
	/// </summary>
	void SetFireBrightness( FireModel model, BonusWeight weight )
	{
		// Brightness is grade over the upper border plus 0.1, capped at 1; e.g. grade 50 with
		// border 100 gives 0.6, and a grade of 90 or more reaches full white.
		float	bright = Mathf.Min( 1.0f, ( ( float )weight.grade / _weaponRecipeSlotData.grade_border[ 1 ] ) + 0.1f );

		model.SetColor( new Color( bright, bright, bright, 1 ) );
	}

	/******************************/
	/// <summary>
	/// プラスエフェクト設定
	/// </summary>
	void SetPlusEffect( Vector3 pos, float scale, BonusWeight weight, bool shortMode )
	{
		// A plus effect appears only when the grade exceeds the lower border; it is Double when
		// the grade also exceeds the upper border, otherwise Single.
		if( weight.grade > _weaponRecipeSlotData.grade_border[ 0 ] )
		{	// プラスエフェクト出す
			MaterialBonusParam	bonus	= DataManager.weaponRecipe.GetBonusParam( weight.bp_id );

			GameObject			parts	= null;

			// The bonus color picks the plus prefab matching the fire colors, 0 to 2.
			switch( bonus.color )
			{
				case 0:
					parts = NGUITools.AddChild( _nullPlusEffect, Resources.Load( "2D/Prefab/Blacksmith/Eff_Create_Plus_01" ) as GameObject );
					break;

				case 1:
					parts = NGUITools.AddChild( _nullPlusEffect, Resources.Load( "2D/Prefab/Blacksmith/Eff_Create_Plus_02" ) as GameObject );
					break;

				case 2:
					parts = NGUITools.AddChild( _nullPlusEffect, Resources.Load( "2D/Prefab/Blacksmith/Eff_Create_Plus_03" ) as GameObject );
					break;

				default:
					break;
			}

			CreatePlus			creatPlus	= parts.GetComponent<CreatePlus>();
			creatPlus.Initialize( ( weight.grade > _weaponRecipeSlotData.grade_border[ 1 ])? CreatePlus.PlusType.Double : CreatePlus.PlusType.Single, scale, shortMode );
			parts.transform.localPosition	= pos;

			// Kept in _plusList so the next setMaterialData destroys it.
			_plusList.Add( parts );
		}	// プラスエフェクト出す
	}

	/******************************/
	/// <summary>
	/// 確率アイテムのインデックス取得
	/// </summary>
	int GetBonusWaitIndex( int bp_id )
	{
		// Returns the index of the entry with this bp_id, or -1 when no entry has it.
		for( int idx = 0 ; idx < _bonusWeightList.Count ; ++idx )
		{
			if( _bonusWeightList[ idx ].bp_id == bp_id )
			{	// あったー
				return idx;
			}
		}

		// みつからなかったー
		return -1;
	}
}
