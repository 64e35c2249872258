/*
 * Drives the search world-map home screen. Initialize activates the object, opens the stored world
 * (defaulting to 1) and requests three button textures from an asset bundle while blank
 * placeholders show. In the LoadWait state, Update polls for those textures, swapping each one in
 * as it arrives and clearing its pending name. Once the map reports ready and no name is pending,
 * Update ends the scene transition and moves to the Update state. The current world ID is written
 * to PlayerPrefs whenever the object is disabled or the app pauses.
 */
using UnityEngine;

public class PanelSearchHome : MonoBehaviour
{
	// HomeState関連用
	public enum HomeState
	{
		LoadWait = 0,
		Update,
		SelectArea,
		SelectPresent,
		SelectBanner,
		Hidden,
		CoverInfoUpdate,
		CoverDramaLoading,
		CoverOpeningDrama,

		Max,
	};

	// BannerChange関連用
	public enum BannerTabType : int
	{
		BannerTab_Null = -1,

		BannerTab_Event = 0,
		BannerTab_Quest = 1,
		Max = 2,
	}

	public PanelHomeMap	_panelMap;
	public UILabel _homeName;
	public UITexture _selectAreaBase;
	public UITexture _selectCharaBase;
	public UITexture _selectTimeBase;

	private string	_selectAreaTexName;
	private string	_selectCharaTexName;
	private string	_selectTimeTexName;
	private HomeState _state;
	private int _selectedArea;
	private Texture2D _dummyBannerTex;
	private GameObject _nullCommonDialog;
	private PanelCommonDialog _commonDialog;

	private readonly int targetFlag = 2;

	void Awake()
	{
		// Max and the empty names keep Update idle until SelectWorld sets LoadWait.
		_state = HomeState.Max;
		_selectedArea = -1;
		_selectAreaTexName = string.Empty;
		_selectCharaTexName = string.Empty;
		_selectTimeTexName = string.Empty;
		_dummyBannerTex = null;
	}

	void Start()
	{
	}

	void Update()
	{
		if (_state == HomeState.LoadWait)
		{
			// An empty name means that texture is done or was never requested.
			if (_selectAreaTexName.Length > 0)
			{
				Texture2D loadedTex = null;
				loadedTex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _selectAreaTexName, null) as Texture2D;

				if (loadedTex != null) 
				{
					_selectAreaBase.enabled = false;
					_selectAreaBase.mainTexture = loadedTex;
					_selectAreaBase.enabled = true;

					_selectAreaTexName = string.Empty;
				}
			}

			if (_selectCharaTexName.Length > 0)
			{
				Texture2D loadedTex = null;
				loadedTex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _selectCharaTexName, null) as Texture2D;

				if (loadedTex != null) 
				{
					_selectCharaBase.enabled = false;
					_selectCharaBase.mainTexture = loadedTex;
					_selectCharaBase.enabled = true;

					_selectCharaTexName = string.Empty;
				}
			}

			if (_selectTimeTexName.Length > 0)
			{
				Texture2D loadedTex = null;
				loadedTex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _selectTimeTexName, null) as Texture2D;

				if (loadedTex != null) 
				{
					_selectTimeBase.enabled = false;
					_selectTimeBase.mainTexture = loadedTex;
					_selectTimeBase.enabled = true;

					_selectTimeTexName = string.Empty;
				}
			}

			// Needs all three names cleared and the map ready. FinishTransition then runs once,
			// because the state leaves LoadWait.
			bool floorImageLoading = _panelMap.IsMapReady() && _selectAreaTexName == string.Empty && _selectCharaTexName == string.Empty && _selectTimeTexName == string.Empty;

			if (floorImageLoading)
			{
				SequenceManager.FinishTransition();
				_state = HomeState.Update;
			}
		}

		if (_state != HomeState.Update)
		{
			return;
		}
	}

	void OnDisable()
	{
		// Dismiss and DestroyWorldMap both deactivate the object, so they also save through this.
		SaveLastWorldId();
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveLastWorldId();
		}
	}

	private void SaveLastWorldId()
	{
		// IDs of 0 or less are stored as 1, the same default that Initialize and SelectWorld use.
		if (SeqMap._currentWorldID <= 0)
		{
			SeqMap._currentWorldID = 1;
		}

		// セーブデータ的なものは他に任せてあるので、とりあえずPlayerPrefsに保存しておく
		PlayerPrefs.SetInt("SearchWorldId", SeqMap._currentWorldID);
	}

	public void Initialize()
	{
		gameObject.SetActive(true);

		if (SeqMap._currentWorldID <= 0)
		{
			SeqMap._currentWorldID = 1;
		}
		SelectWorld(SeqMap._currentWorldID);

		// Each texture is requested only when its UITexture is assigned; otherwise its name stays
		// empty and LoadWait does not wait for it.
		if (_selectAreaBase != null)
		{
			_selectAreaTexName = "create_quest_button_area_normal";
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Blacksmith", _selectAreaTexName);

			Texture2D dummyTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
			_selectAreaBase.mainTexture = dummyTex;
		}

		if (_selectCharaBase != null)
		{
			_selectCharaTexName = "create_quest_button_chara_normal";
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Blacksmith", _selectCharaTexName);

			Texture2D dummyTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
			_selectCharaBase.mainTexture = dummyTex;
		}

		if (_selectTimeBase != null)
		{
			_selectTimeTexName = "create_quest_button_time_normal";
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Blacksmith", _selectTimeTexName);

			Texture2D dummyTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
			_selectTimeBase.mainTexture = dummyTex;
		}
	}

	public void InitAreaIcons()
	{
		_panelMap.InitAreaIcons();
	}

	public HomeState GetCurrentState()
	{
		return _state;
	}

	public int GetSelectedArea()
	{
		return _selectedArea;
	}

	/// <summary>
	/// Setting Max stops Update's polling before the object is destroyed.
	/// </summary>
	public void DestroyWorldMap()
	{
		gameObject.SetActive(false);
		_state = HomeState.Max;

		Destroy(this.gameObject);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
		// Hidden keeps the object for reuse; Initialize reactivates it and reloads the world.
		_state = HomeState.Hidden;
	}

	public void SelectWorld(int worldID)
	{
		if (worldID <= 0)
		{
			worldID = 1;
		}

		// CreateMap runs before LoadWait is set, and LoadWait then waits for IsMapReady on the map
		// panel.
		_panelMap.CreateMap(worldID);

		daWorldInfo worldInfo = DataManager.map.getWorldInfo(worldID);

		if(worldInfo != null)
		{
			_homeName.text = worldInfo.name;
		}
		else
		{
			// Fallback title when no world info exists for the ID.
			_homeName.text = "エリア選択";
		}

		_state = HomeState.LoadWait;
	}

	void CreateCommonDialog()
	{
		// Asserts that no dialog is already open. The holder object is looked up once and cached,
		// and the prefab is added under it only while no dialog exists.
		DebugUtils.Assert (_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");

		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		if (_commonDialog == null)
		{
			GameObject dialogObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = dialogObj.GetComponent<PanelCommonDialog>();
		}
	}
}
