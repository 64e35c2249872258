/*
 * Shows the blacksmith character texture and a weapon status panel. RequestAssetBundle puts cached
 * textures up at once and requests any that are missing, using a disabled UITexture to mark a slot
 * as pending. The coroutine then polls only the pending slots. The PanelWeaponStatus is created on
 * first use, and the animation queries are passed through to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//再生オブジェクトを作る
public class PanelCreateDirection : MonoBehaviour {
	
	public GameObject _nullWeaponStatus;

	private enum AssetBundleType{
		Chara = 0,
		Max,
	}
	
	private PanelWeaponStatus _panelWeaponStatus;


	public UITexture[] _AssetBundleTexture; 
	private string[] _assetBundleName = new string[]{
		"cha_2d_whole_00096_blacksmith",
	};
	private string[] _assetBundlePath = new string[]{
		"Bundle/Blacksmith",
	};
	private bool _assetBundleReady = false;

	public bool IsAnimationEnd(){
		if (_panelWeaponStatus != null) {
			return _panelWeaponStatus.IsAnimationEnd();
		}
		// With no status panel yet, the animation counts as finished.
		return true;
	}
	public void SkipAnimation(){
		if (_panelWeaponStatus != null) {
			_panelWeaponStatus.SkipAnimation();
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Initialize() {
		RequestAssetBundle ();
	}
	
	public void InitWeaponStatus(CardInfo cardInfo) {
		
		// Created once and reused; later calls initialize the same panel again with the new card.
		if (_panelWeaponStatus == null) {
			var child = NGUITools.AddChild (_nullWeaponStatus, Resources.Load ("2D/Prefab/Blacksmith/Panel_WeaponStatus") as GameObject);
			_panelWeaponStatus = child.GetComponent<PanelWeaponStatus> ();
		}
		_panelWeaponStatus.gameObject.SetActive (true);
		
		_panelWeaponStatus.Initialize (cardInfo);
	}

	/// <summary>
	/// アセットバンドルをリクエスト
	/// </summary>
	private void RequestAssetBundle()
	{
		_assetBundleReady = false;

		AssetBundleManager bundleManager = AssetBundleManager.Get();
		for(int i=0;i<_assetBundleName.Length;i++){

			//キャッシュの中になければ、検索コマンドを発行
			Texture2D resource = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;
			// A cache miss is requested and hidden; a hit is applied straight away.
			if(resource == null){
				//古いバンドルの先読みリクエストをする
				AssetBundleManager.Get().LoadRequest (typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i],AssetBundleManager.ePriority.High,false,true);
				//リクエスト中はオフる。
				_AssetBundleTexture[i].enabled = false;
				_AssetBundleTexture[i].cachedGameObject.SetActive(false);

			}else{

				_AssetBundleTexture[i].mainTexture = resource;
				_AssetBundleTexture[i].enabled = true;
				_AssetBundleTexture[i].MarkAsChangedLite();
				_AssetBundleTexture[i].cachedGameObject.SetActive(true);
			}
		}
		StartCoroutine ("LoadAssetBundle");
	}
	
	/// <summary>
	/// アセットバンドル作成完了を待つ
	/// </summary>
	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		Texture2D tex = null;
		//生成完了を監視
		for(int i=0;i<_assetBundleName.Length;i++){
			// Slots already filled from cache are skipped.
			if(_AssetBundleTexture[i].enabled == true){
				continue;
			}
			tex = null;
			//呼出が確定できるまで取得コマンドを発行
			while (tex == null) 
			{
				// Polled once per frame with no time limit until the texture arrives.
				tex  = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;
				//通信時間の為、1フレームずらす
				yield return 0;
			}
			_AssetBundleTexture[i].mainTexture = tex;
			_AssetBundleTexture[i].enabled = true;
			_AssetBundleTexture[i].MarkAsChangedLite();
			_AssetBundleTexture[i].cachedGameObject.SetActive(true);
		}
		
		//通信可能フラグを立てる
		_assetBundleReady = true;
		yield return null;
	}

	void OnDestroy()
    {
		//コルーチンが止まってない
		StopCoroutine ("LoadAssetBundle");
	}
}
