/*
 * Fills a request target card from a TotalWarTargetInfo. Initialize sets the reward and terrain
 * text, shrinks the reward label to fit, draws the level as digit sprites, picks the normal or
 * rare difficulty icon and starts loading the enemy and reward textures. These load one after
 * another in array order, each polled until the bundle manager returns it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// TotalWar target detail
/// 『依頼対象情報』のメッセージとルックを描く
/// </summary>
public class PanelTotalWarTargetDetail : MonoBehaviour
{
	public UILabel 		_targetInfo;
	public UILabel 		_labelField;
	public UISprite[] 	_targetLevel;
	public UISprite[] 	_targetLevel_ex;
	public UILabel 		_treasureLabel;
	public GameObject[] _nullDifficultyIcon;
	
	private TotalWarTargetInfo _info;
	
	private List<TotalWarTargetInfoItem> _itemList;

	public TotalWarTargetInfo GetInfo(){ return _info; }
	
	// アセットバンドルファイルリストのセット
	enum AssetBundleType
	{
		Target,
		Treasure,
		Max,
	}
	
	string[] _assetBundleName = {
				"TotalWar_RequestChara_02",
				"cha_2d_icon_99500",
			};
			
	string[] _assetBundlePath = {
				"Bundle/TotalWar",
				"Bundle/Card_Icon",
			};
			
	public UITexture[] _AssetBundleTexture;
	private bool _assetBundleReady = false;
	
	// Use this for initialization
	void Awake()
	{
		_itemList = new List<TotalWarTargetInfoItem>();
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	//-----------------------------
	//
	// initialize
	public void Initialize( TotalWarTargetInfo info )
	{
		_info = info;
		
		DestroyItems();

		_treasureLabel.text = info.reward_text;
        _labelField.text = "地形「" + DataManager.battleinfo.GetBgName( info.bg ) + "」";
		
		Vector2 size = _treasureLabel.font.CalculatePrintedSize( _treasureLabel.text, true, UIFont.SymbolStyle.None );
		Vector3 scale = _treasureLabel.cachedTransform.localScale;
		
		float x = scale.y*size.x;		// ラベルの横幅
		// Shrinks only the x scale so the printed width stays within 240; with scale.y 1 and a
		// printed width of 300, x is 300 and scale.x becomes 0.8.
		if( x > 240.0f )
		{
			// 240ピクセル以下になるように元スケールの倍率をかける
			scale.x = scale.y*(240.0f/x);
		}
		else
		{
			// Narrow text gets uniform scale back, undoing any earlier shrink when the panel is
			// initialized again.
			scale.x = scale.y;
		}
		_treasureLabel.cachedTransform.localScale = scale;
		
		//-----------
		
		SetTargetLevel( info.level );
		_targetInfo.text = info.eneset_text;
		
		// アセットバンドルのセット
		_assetBundleName[0] = info.eneset_icon;
		_assetBundleName[1] = info.reward_icon;
		
		_nullDifficultyIcon[0].SetActive( !info.isRare );
		_nullDifficultyIcon[1].SetActive( info.isRare );
		
		// Loads the icon names just set; each Initialize overwrites the names from the previous
		// one.
		RequestAssetBundle();
	}

	//---
	
	void RequestAssetBundle()
	{
		_assetBundleReady = false;
		for(int i=0;i<_assetBundleName.Length;i++)
		{
			AssetBundleManager.Get().LoadRequest(
				typeof(Texture2D),
				_assetBundlePath[i],		 // path
				_assetBundleName[i], 	 // assetBundleName
				AssetBundleManager.ePriority.High,
				false,
                true);
			_AssetBundleTexture[i].gameObject.SetActive(false);
		}
		StartCoroutine("LoadAssetBundle");
	}
	
	// 切り替えて表示する
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		for(int i=0;i<_assetBundleName.Length;i++)
		{
			tex = null;
			// Polls once per frame until the texture is available.
			while(tex == null)
			{
				tex = bundleManager.GetObject(		typeof(Texture2D),
													_assetBundleName[i] ) as Texture2D;
				yield return 0;
			}
			if(tex != null)
			{
				_AssetBundleTexture[i].mainTexture = tex;
				_AssetBundleTexture[i].enabled = true;
				
				_AssetBundleTexture[i].MarkAsChangedLite();
				_AssetBundleTexture[i].gameObject.SetActive(true);
			}
		}
		_assetBundleReady = true;
		yield return 0;
	}

	
	void OnDestroy()
	{
		StopCoroutine("LoadAssetBundle");	
	}
	
	
	// Destroy target infoItem
	public void DestroyItems()
	{
		// Destroys every tracked item and empties the list, so a repeated Initialize starts clean.
		for( int i = 0; i < _itemList.Count; ++i )
		{
			TotalWarTargetInfoItem item = _itemList[i];
			item.DestroyItem();
		}
		_itemList.Clear();
	}
	
	// -----------------
	//
	
	// type is level
	private void SetTargetLevel( int level )
	{
		// 各桁
		for( int i = 0; i < _targetLevel.Length; ++i )
		{
			// Takes digit i from the right: level 57 gives 7 for i 0, 5 for i 1 and 0 for i 2,
			// each mapped to a numbered sprite.
			int no = ( level / ( (int)Mathf.Pow( 10, i ) ) ) % 10;
			string str = "main_gui_TotalWar_num_" + no;
			
			_targetLevel[i].spriteName = str;
			_targetLevel[i].MakePixelPerfect();
				
			_targetLevel_ex[i].spriteName = str;
			_targetLevel_ex[i].MakePixelPerfect();
			
			_targetLevel[i].gameObject.SetActive( true );
			_targetLevel_ex[i].gameObject.SetActive( true );
		}
		
		// Hides leading zeros, which needs at least three sprites in both arrays; levels below 10
		// show one digit and levels below 100 show two.
		if( level < 10 )
		{
			_targetLevel[1].gameObject.SetActive( false );
			_targetLevel_ex[1].gameObject.SetActive( false );
			
		}
		if( level < 100 )
		{
			_targetLevel[2].gameObject.SetActive( false );
			_targetLevel_ex[2].gameObject.SetActive( false );
		}
	}
}
