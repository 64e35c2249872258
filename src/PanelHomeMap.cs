/*
 * Shows the home map for one world. CreateMap picks the world's background texture, either from an
 * in-memory cache or by asking the asset bundle manager and polling for it in LoadMapTexture, and
 * then rebuilds one area icon per open area of that world. _isMapReady stays false until the
 * texture is on screen, so callers can poll IsMapReady before showing the map. Each area icon
 * carries its area ID in its object name, and SelectArea parses it back out to pass the choice to
 * the home panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelHomeMap : MonoBehaviour {
	
	// Use this for initialization
	private void Awake () {
		// -1 matches no world, so the first CreateMap call always builds the map.
		_curWorldId = -1;
		_curAreaList = new List<daAreaInfo>();
		_areaIconList = new List<AreaIcon>();
		_mapTexList = new List<Texture2D>();

		_nextIcon = null;
		_nextMainAreaID = -1;

		_isMapReady = false;
	}
	private void OnDestroy ()
	{
		StopCoroutine("LoadMapTexture");
	}

	public void CreateMap( int worldID ) {		
		// When the same world is asked for again, the texture and icons are left as they are, so
		// refreshing icons for that world needs a direct InitAreaIcons call.
		if( _curWorldId == worldID ) {
			return;
		}
		
		_curWorldId = worldID;
		_isMapReady = false;

		// For example, worldID 3 gives "HomeMAP_03". This name is both the bundle asset name and
		// the cache key that GetMapTexIdx compares.
		_mapTexName = String.Format("HomeMAP_{0:D2}", worldID);
		int texIndex = GetMapTexIdx( _mapTexName );
		if( texIndex < 0 ) {
			AssetBundleManager.Get().LoadRequest( typeof(Texture2D), "Bundle/HomeSelect", _mapTexName );
			// The map stays hidden until the coroutine assigns the loaded texture, so the previous
			// world's map is not shown in the meantime.
			_mapTex.enabled = false;
			// Started by its string name so that OnDestroy can stop it by the same name.
			StartCoroutine( "LoadMapTexture" );
		} else {
			_mapTex.mainTexture = _mapTexList[texIndex];
			_mapTex.enabled = true;
			_mapTex.MarkAsChangedLite();

			_isMapReady = true;
		}
				
		// エリアアイコンを作成
		InitAreaIcons();
	}
	
	public void InitAreaIcons() {
		// 現在のマップのエリア情報を読み込む
		_curAreaList.Clear();
		daAreaInfo[] areaInfos = DataManager.map.getAreas();

		if( _nextIcon != null ) {
			_nextIcon.SetActive( false );
			NGUITools.Destroy( _nextIcon );
			_nextIcon = null;
			_nextMainAreaID = -1;
		}

		// 開催中のみを取得
		for( int i = 0; i < areaInfos.Length; i++ ) {
			// Keeps only areas of this world whose open value is not negative.
			if( areaInfos[i].worldId == _curWorldId &&
			    areaInfos[i].open >= 0 ) {
				_curAreaList.Add( areaInfos[i] );
			}
		}
		
		QuestDigest nextMainQuest = DataManager.quest.nextMainQuest;			
		if( nextMainQuest != null ) {
			_nextMainAreaID = nextMainQuest.area_id;
		}

		// エリアアイコンを配置
		for( int i = 0; i < _areaIconList.Count; i++ ) {
			// Old icons are destroyed before new ones are built, so switching worlds leaves none
			// behind.
			_areaIconList[i].Destroy();
		}
		_areaIconList.Clear ();

		GameObject areaIconObj = null;
		AreaIcon areaIcon = null;
		GameObject areaIconRes = Resources.Load<GameObject>( "2D/Prefab/Map/AreaIcon" );
		for ( int i = 0; i < _curAreaList.Count; i++ ) {
			areaIconObj = NGUITools.AddChild( _nullAreaIcon, areaIconRes );
			// For example, area 12 becomes "AreaIcon_0012". SelectArea relies on the digits after
			// the underscore.
			areaIconObj.name = String.Format("AreaIcon_{0:D4}", _curAreaList[i].areaId);	// Icon_0000
			areaIcon = areaIconObj.GetComponent<AreaIcon>();
			areaIcon.Initialize( this.gameObject, _curAreaList[i] ); 
			_areaIconList.Add( areaIcon );
			
			// Marks the icon of the area that holds the next main quest.
			if( _curAreaList[i].areaId == _nextMainAreaID ) {
				// NEXT アイコンを取得
				areaIcon.SetNextIcon();
			}
		}		
	}
	
	public bool IsMapReady() {
		return _isMapReady;
	}

	// Update is called once per frame
	private void Update () 
	{
	
	}
	
	/// <summary>
	/// Searches the loaded textures by name in order and returns -1 when none is cached.
	/// </summary>
	private int GetMapTexIdx( string name )
	{
		for( int i = 0; i < _mapTexList.Count; i++ ) {
			if( _mapTexList[i].name == name ) {
				return i;
			}
		}
		
		return -1;
	}
	
	private void SelectArea( GameObject obj ) 
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		string objNameStr = obj.name;	// AreaIcon_0000
		// Takes the text after the last underscore, so "AreaIcon_0012" gives "0012" and then 12.
		// If parsing fails, TryParse leaves areaId at 0.
		string idStr = objNameStr.Substring( objNameStr.LastIndexOf('_') + 1 );
		int areaId = 0;
		Int32.TryParse( idStr, out areaId );

		_panelHome.SelectArea( areaId );
	}
	
	
	private IEnumerator LoadMapTexture()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		Texture2D content = null;
		// Polls once per frame until the bundle manager returns the texture. There is no timeout,
		// so a load that never completes keeps the coroutine running until OnDestroy stops it.
		while( content == null ) {
			content = bundleManager.GetObject( typeof(Texture2D), _mapTexName, null ) as Texture2D;
			yield return null;
		}

		_mapTex.mainTexture = content;
		_mapTex.enabled = true;
		_mapTex.MarkAsChangedLite();
		
		_isMapReady = true;
		yield return null;
		
		// Cached after it is displayed, so a later CreateMap for this world uses it straight away.
		_mapTexList.Add( content );
		yield return null;
	}
	
	// public ------------------------------------------------
	public PanelHome    _panelHome;
	public UITexture    _mapTex;
	public GameObject	_nullAreaIcon;
	
	// private --------------------------------------------------
	private int				_curWorldId;
	private List<daAreaInfo>	_curAreaList;
	private List<AreaIcon>	_areaIconList;
	private List<Texture2D>	_mapTexList;
	private string _mapTexName;
	private GameObject	_nextIcon;
	private int			_nextMainAreaID;	// 次に行うメインクエストのエリアID
	private bool		_isMapReady;		// マップ表示を開始していいかどうか
}
