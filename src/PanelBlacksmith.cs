/*
 * Runs the blacksmith screen by swapping sub-panels: ChangeSequence destroys the menu,
 * weapon-creation and material-search panels and builds the one for the new state from a prefab
 * under its anchor object. Initialize opens the menu and, the first time, starts a coroutine that
 * polls the asset bundle manager until the character texture arrives. Sub-panels share one tweener
 * that animates the message window. CloseMessage plays it backward, OpenMessage then plays it
 * forward and sends the stored listener its event, and FinishPlay clears the busy flag that
 * sub-panels check before acting on taps. First-visit tips show once per tip type, remembered in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//鍛冶屋制御用クラス

public class PanelBlacksmith : MonoBehaviour 
{
	public GameObject _nullBlacksmithMenu;
	public GameObject _nullCreateWeapon;
	public GameObject _nullSearchMaterial;
	public GameObject _nullMaterialArchive;
	public GameObject _nullButtonBack;
	public GameObject _nullButtonMap;
	public GameObject _nullItems;
	public GameObject _nullCommonDialog;
	public UITweener  _tweener;
	private PanelBlacksmithMenu _PanelBlacksmithMenu;
	private PanelCreateWeapon _PanelCreateWeapon;
	private PanelSearchMaterial _PanelSearchMaterial;
	private PanelMaterialArchive _PanelMaterialArchive;
	private PanelCommonDialog _commonDialog;

	public GameObject _root3D;

	/// <summary>
	/// Values index _texture, and Max gives its length.
	/// </summary>
	public enum AssetBundleType{
		Chara = 0,

		Max,
	}


	/// <summary>
	/// None holds only until the first ChangeSequence; the state is never set to Max.
	/// </summary>
	public enum SequenceType {
		None = 0,
		Menu = 1,
		CreateWeapon = 2,
		SearchMaterial = 3,

		Max,
	}

	private SequenceType _currentType = SequenceType.None;
	/// <summary>
	/// Read by CloseMessage to tell the first opening from later ones.
	/// </summary>
	private SequenceType _lastType = SequenceType.None;
	private GameObject _eventListener;
	private string _eventFunction;

	/// <summary>
	/// Allocated only while null in Initialize, so the bundle request runs once per component.
	/// </summary>
	private Texture2D[] _texture;

	private bool _isPlayTweener;

	public UITexture[] _AssetBundleTexture; 
	/// <summary>
	/// Parallel to _assetBundlePath and to _AssetBundleTexture, which RequestAssetBundle indexes
	/// without a length check.
	/// </summary>
	private string[] _assetBundleName = new string[]{
		"cha_2d_whole_00096_blacksmith",
	};
	private string[] _assetBundlePath = new string[]{
		"Bundle/Blacksmith",
	};
	private bool _assetBundleReady = false;
	
	/// <summary>
	/// Prefix of the key; ShowTips appends the tip number.
	/// </summary>
	public static string _playerPrefs = "BlacksmithFirstIn";

	public Texture2D GetTexture(AssetBundleType type)
    {
		// Null before Initialize, and an entry stays null until the coroutine has loaded it.
		return _texture[(int)type];
	}
	
	public bool isMessagePlay() {
		return _isPlayTweener;
	}

	public void setAllActive(bool active)
    {
		_nullCommonDialog.SetActive(active);
		 _nullItems.SetActive(active);
		_nullBlacksmithMenu.SetActive(active);
	}


	void Awake () 
	{
		_currentType = SequenceType.None;
		_lastType = SequenceType.None;
		_isPlayTweener = false;
	}
	
	void Update () 
	{
	}
	
	public void Initialize() 
	{
		// The sequence is set first, so the menu exists before the textures load.
		ChangeSequence(SequenceType.Menu);
		if( _texture == null){
			_texture = new Texture2D[(int)AssetBundleType.Max];
			RequestAssetBundle ();
		}
		
		// Collapses the message window so that it starts hidden until the tweener opens it.
		_tweener.cachedTransform.localScale = new Vector3 (0f,0f,1f);
	}

    //モード変更
	public void ChangeSequence(SequenceType type, int param = 0)
	{
		// Asking for the current state does nothing, so the panel isn't rebuilt or reset.
		if (_currentType == type) {
			return;
		}

		_lastType = _currentType;
		_currentType = type;

		// The archive panel is not included; it closes through its own callback.
		DestroyAll ();

		switch (type) {
		case SequenceType.Menu:
			InitBlacksmithMenu();
			_nullItems.SetActive(true);
            ShowTips(TipsType.Menu);
			// The back button is hidden on the menu and shown on search; CreateWeapon leaves it as
			// it was.
			_nullButtonBack.SetActive(false);
			break;
		case SequenceType.CreateWeapon:
			InitCreateWeapon();
			_nullItems.SetActive(false);
			break;
		case SequenceType.SearchMaterial:
			InitSearchMaterial();
			_nullItems.SetActive(true);
			_nullButtonBack.SetActive(true);
			break;
		case SequenceType.Max:
			break;
		default:
			break;
		}
	}

	//全て破棄
	private void DestroyAll() {

		if(_PanelBlacksmithMenu != null) {
			Destroy (_PanelBlacksmithMenu.gameObject);
			_PanelBlacksmithMenu = null;
		}

		if(_PanelCreateWeapon != null) {
			Destroy (_PanelCreateWeapon.gameObject);
			_PanelCreateWeapon = null;
		}

		if(_PanelSearchMaterial != null) {
			Destroy (_PanelSearchMaterial.gameObject);
			_PanelSearchMaterial = null;
		}
	}

	/// <summary>
	/// アセットバンドルをリクエスト
	/// </summary>
	private void RequestAssetBundle()
	{
		_assetBundleReady = false;

		for(int i=0;i<_assetBundleName.Length;i++){
			//リソースの先読みリクエストをする
			AssetBundleManager.Get().LoadRequest (typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i],AssetBundleManager.ePriority.High,false,true);
			//リクエスト中はオフる。
			_AssetBundleTexture[i].cachedGameObject.SetActive(false);
		}

		// Started by name so that OnDestroy can stop it by the same name.
		StartCoroutine ("LoadAssetBundle");
	}


	/// <summary>
	/// アセットバンドル作成完了を待つ
	/// </summary>
	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		int loadCount = 0;
		// Textures load one after another, each polled once per frame with no time limit, so a
		// bundle that never arrives keeps this loop running until the object is destroyed.
		while (loadCount < _assetBundleName.Length)
        {
			_texture[loadCount] = null;

			//呼出が確定できるまで取得コマンドを発行
			while (_texture[loadCount] == null) 
			{
				_texture[loadCount]  = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[loadCount]) as Texture2D;
				//通信時間の為、1フレームずらす
				yield return 0;
			}

			// _texture is filled whether or not a UI slot exists for this index.
			if(loadCount < _AssetBundleTexture.Length && _AssetBundleTexture[loadCount] != null){
				_AssetBundleTexture[loadCount].mainTexture = _texture[loadCount];
				_AssetBundleTexture[loadCount].enabled = true;
				_AssetBundleTexture[loadCount].MarkAsChangedLite();
				_AssetBundleTexture[loadCount].cachedGameObject.SetActive(true);
			}
			loadCount++;
		}
		
		//通信可能フラグを立てる
		_assetBundleReady = true;
	}


	void OnDestroy()
    {
		//コルーチンが止まってない
		StopCoroutine ("LoadAssetBundle");
	}

    //チュートリアル
    public void ShowTips(TipsType type)
    {
        // One key per tip, e.g. Menu (0) gives "BlacksmithFirstIn0".
        string _playerPrefsTmp = _playerPrefs + (int)type;

        //確認したことがあるか
        int FirstIn = PlayerPrefs.GetInt(_playerPrefsTmp);
        // An unset key reads as 0, meaning not yet seen; nothing is shown while a dialog is
        // already open.
        if (FirstIn == 0 && _commonDialog == null)
        {
            string title = string.Empty;
            string message = string.Empty;
            switch (type)
            {
                case TipsType.Menu:
                    title += "ギルドからの依頼に挑戦";
                    message += "戦士ギルドからの依頼を受けてみましょう！\n";
                    message += "依頼には有効時間があります。\n";
                    message += "時間内に挑戦しましょう！";
                    break;
                default:
                    break;
            }

            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool res) =>
            {
                // Unity's overloaded null check catches this panel being destroyed while the
                // dialog waited.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }

                if (res)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                    if (_commonDialog != null)
                    {
                        _commonDialog.Dismiss(true);
                        // Clearing the reference makes isCommonDialog false and lets later tips
                        // open.
                        _commonDialog = null;
                    }
                }
            }, PanelCommonDialog.TitleType.CommonBase, title, message, true, false);
            _commonDialog.SetOKButtonTxt("OK");

            // Marked as seen once shown, not when closed.
            PlayerPrefs.SetInt(_playerPrefsTmp, 1);
        }
    }

    //チュートリアル用ダイアログ作成
    private void CreateCommonDialog()
    {
        if (_nullCommonDialog == null)
        {
            // Falls back to a lookup by name when the inspector field is empty.
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }
        if (_commonDialog == null)
        {
            var child = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = child.GetComponent<PanelCommonDialog>();
        }
    }

    public bool isCommonDialog()
    {
        if(_commonDialog != null)
        {
            return true;
        }
        return false;
    }

    //メニュー画面
    private void InitBlacksmithMenu()
    {
        if (_PanelBlacksmithMenu == null)
        {
            var child = NGUITools.AddChild(_nullBlacksmithMenu, Resources.Load("2D/Prefab/Blacksmith/Panel_BlacksmithMenu") as GameObject);
            _PanelBlacksmithMenu = child.GetComponent<PanelBlacksmithMenu>();
            // The menu calls back through Parent for isMessagePlay and ChangeSequence.
            _PanelBlacksmithMenu.Parent = this;
        }
        _PanelBlacksmithMenu.gameObject.SetActive(true);
        _PanelBlacksmithMenu.Initialize();
        _PanelBlacksmithMenu.SetInactiveMessage();
        // The message stays hidden until the closing tween ends, and then OpenMessage sends
        // SetActiveMessage to the menu.
        CloseMessage(true, _PanelBlacksmithMenu.gameObject, "SetActiveMessage");
    }

    //新武器作成
    private void InitCreateWeapon()
    {
        if (_PanelCreateWeapon == null)
        {
            var child = NGUITools.AddChild(_nullCreateWeapon, Resources.Load("2D/Prefab/Blacksmith/Panel_CreateWeapon") as GameObject);
            _PanelCreateWeapon = child.GetComponent<PanelCreateWeapon>();
            _PanelCreateWeapon.Parent = this;
        }
        _PanelCreateWeapon.gameObject.SetActive(true);
        _PanelCreateWeapon.Initialize(_root3D);
    }

    //素材探し
    private void InitSearchMaterial()
    {
        if (_PanelSearchMaterial == null)
        {
            var child = NGUITools.AddChild(_nullSearchMaterial, Resources.Load("2D/Prefab/Blacksmith/Panel_SearchMaterial") as GameObject);
            _PanelSearchMaterial = child.GetComponent<PanelSearchMaterial>();
        }
        _PanelSearchMaterial.gameObject.SetActive(true);
        // This panel gets the owner GameObject rather than a Parent reference.
        _PanelSearchMaterial.Initialize(gameObject);
        CloseMessage(true, _PanelSearchMaterial.gameObject, "SetActiveMessage");
    }

    //素材図鑑
    private void InitMaterialArchive()
    {
        if (_PanelMaterialArchive == null)
        {
            var child = NGUITools.AddChild(_nullMaterialArchive, Resources.Load("2D/Prefab/Blacksmith/Panel_MaterialArchive") as GameObject);
            _PanelMaterialArchive = child.GetComponent<PanelMaterialArchive>();
        }
        if (_PanelMaterialArchive != null)
        {
            _PanelMaterialArchive.Initialize();
            _PanelMaterialArchive.BringIn((ret) => {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }
                _PanelMaterialArchive.Dismiss(true);
                // Cleared so that the next archive button press builds a fresh panel.
                _PanelMaterialArchive = null;
            });
        }
    }

	//メッセージを閉じる
	public void CloseMessage(bool open, GameObject eventListener, string eventFunction) {
		 _eventListener = eventListener;
		_eventFunction = eventFunction;
		// A 0.6-second delay applies only when coming from None, that is, on the first opening.
		_tweener.delay = (_lastType == SequenceType.None) ? 0.6f : 0f;
		_tweener.eventReceiver = gameObject;
		// Chain: backward play ends, then OpenMessage plays forward and ends with FinishPlay.
		_tweener.callWhenFinished = "OpenMessage";
		_tweener.Play (false);
		_isPlayTweener = true;
	}
	
	//メッセージを開く
	public void OpenMessage() {
		_tweener.delay = 0f;
		_tweener.eventReceiver = gameObject;
		_tweener.callWhenFinished = "FinishPlay";
		_tweener.Play (true);

		if(_eventListener != null) {
			// The listener is notified as the opening tween starts, not when it ends.
			_eventListener.SendMessage (_eventFunction);
		}
	}
	
	//開閉を終了
	public void FinishPlay() {
		_isPlayTweener = false;
	}
	
	//戻るボタン
	public void OnBack()
    {
		// Back from weapon creation or search returns to the menu; on the menu it does nothing.
		switch (_currentType) {
		case SequenceType.Menu:
			break;
		case SequenceType.CreateWeapon:
			ChangeSequence(SequenceType.Menu);
			break;
		case SequenceType.SearchMaterial:
			ChangeSequence(SequenceType.Menu);
			break;
		case SequenceType.Max:
			break;
		default:
			break;
		}
	}

    public enum TipsType
    {   
        Menu = 0,

        Max,
    }


    public void OnArchiveButton()
    {
        InitMaterialArchive();
    }

    public void OnSellButton()
    {
    }
}
