/*
 * Shows one target paper: level digits tinted by difficulty, a rare or normal icon, and target and
 * reward textures from asset bundles. Initialize replaces the two bundle names with the target's
 * icons. RequestAssetBundle then shows any texture already loaded and requests the rest, hiding
 * their widgets. The LoadAssetBundle coroutine polls each hidden one frame by frame until it
 * arrives. Execute sends ExecutePaperItem with this target to its owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TotalWarTargetPaperItem : MonoBehaviour 
{
	enum AssetBundleType
	{
		Target,
		Treasure,
		Max
	};

	/// <summary>
	/// Index 0 is the target (enemy set icon) and 1 the treasure (reward icon), paired with
	/// _assetBundlePath by index. Initialize replaces both entries.
	/// </summary>
	private string[] _assetBundleName = new string[]
	{
		"TotalWar_RequestChara_02", 
		"cha_2d_icon_99500" 
	};

	private string[] _assetBundlePath = new string[]
	{
		"Bundle/TotalWar", 
		"Bundle/Card_Icon" 
	};

	public UITexture[] _AssetBundleTexture = null;
    private bool _assetBundleReady = false;

    // ターゲットレベルWidget
    public UISprite[] _targetLevel = null;
	public UISprite[] _targetLevel_ex;

    // 難易度アイコンWidget
    public GameObject[] _nullDifficultyIcon = null;

    // 難易度枠アイコンWidget
    public UISprite _frame = null;

    private GameObject _ownerObject = null;
    private TotalWarTargetInfo _targetInfo = null;

	// Use this for initialization
	void Awake () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	//---------------------------------------------------------------------
	// 初期設定
	//---------------------------------------------------------------------
	public void Initialize(GameObject owner, TotalWarTargetInfo info)
    {
		_ownerObject = owner;

        // Must be set before SetTargetLevel, which reads its difficulty for the tint.
        _targetInfo = info;

        // ターゲットレベル
        SetTargetLevel(info.level);


		_assetBundleName[0] = info.eneset_icon;
		_assetBundleName[1] = info.reward_icon;

        // 難易度アイコン
        _nullDifficultyIcon[0].SetActive(!info.isRare);
        _nullDifficultyIcon[1].SetActive(info.isRare);

		RequestAssetBundle();
	}

    public void DestroyItem()
    {
        gameObject.SetActive(false);
        NGUITools.Destroy(gameObject);
    }


	//リソースリクエスト処理
	private void RequestAssetBundle()
	{
		_assetBundleReady = false;

		AssetBundleManager bundleManager = AssetBundleManager.Get();
        for (int i = 0; i < _assetBundleName.Length; i++)
        {

            Texture2D tex = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;

            if (tex == null)
            {
                AssetBundleManager.Get().LoadRequest(typeof(Texture2D), (string)_assetBundlePath[i], (string)_assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
                // A disabled texture marks this slot as pending for LoadAssetBundle.
                _AssetBundleTexture[i].enabled = false;
                _AssetBundleTexture[i].cachedGameObject.SetActive(false);
            }
            else
            {
                _AssetBundleTexture[i].mainTexture = tex;
                _AssetBundleTexture[i].enabled = true;
                _AssetBundleTexture[i].MarkAsChangedLite();
                _AssetBundleTexture[i].cachedGameObject.SetActive(true);
            }
        }
        StartCoroutine("LoadAssetBundle");
    }
	
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get ();
        Texture2D tex = null;
        for (int i = 0; i < _assetBundleName.Length; i++)
        {
            // Slots already shown by RequestAssetBundle are skipped.
            if (_AssetBundleTexture[i].enabled)
            {
                continue;
            }
            tex = null;
            // Polls once per frame with no limit until the texture is available.
            while (tex == null)
            {
                tex = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;

                yield return null;
            }
            _AssetBundleTexture[i].mainTexture = tex;
            _AssetBundleTexture[i].enabled = true;
            _AssetBundleTexture[i].MarkAsChangedLite();
            _AssetBundleTexture[i].cachedGameObject.SetActive(true);
        }
        // Set only after every pending texture is shown.
        _assetBundleReady = true;
        yield return null;
    }

    void OnDestroy()
    {
        // The coroutine was started by name, so it is stopped by name.
        StopCoroutine("LoadAssetBundle");
	}
    
	
	public void BringIn()
	{
		gameObject.SetActive(true);
	}
	
	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
	
	public void Execute()
	{
		_ownerObject.SendMessage( "ExecutePaperItem", _targetInfo );
	}

    private void SetTargetLevel(int level)
    {
        for (int i = 0; i < _targetLevel.Length; i++)
        {
            // Index i holds decimal digit i from the right. For level 123, index 0 gets 3, index 1
            // gets 2 and index 2 gets 1.
            int value = level / (int)Mathf.Pow(10, i) % 10;
            string resourceName = "main_gui_TotalWar_num_" + value;
	        _targetLevel[i].spriteName = resourceName;
			_targetLevel[i].MakePixelPerfect();

			_targetLevel_ex[i].spriteName = resourceName;
			_targetLevel_ex[i].MakePixelPerfect();

			float trance = 1.0f;
			Color color;
			// Difficulty above 2 tints red, exactly 2 orange, and lower values white.
			if(_targetInfo.difficulty > 2)
			{
				color = new Color(1.0f, 0.0f, 0.0f, trance);
			}
			else if(_targetInfo.difficulty > 1)
			{
				color = new Color(1.0f, 0.6f, 0.0f, trance);
			}
			else
			{
				color = new Color(1.0f, 1.0f, 1.0f, trance);
			}
			_targetLevel[i].color = color;
		
			_targetLevel_ex[i].color = color;

        }
        // Hides leading-zero digits. For level 7, digits 1 and 2 are hidden, and for level 45,
        // only digit 2.
        if (level < 10)
        {
            _targetLevel[1].cachedGameObject.SetActive(false);
			_targetLevel_ex[1].cachedGameObject.SetActive(false);
        }
        if (level < 100)
        {
            _targetLevel[2].cachedGameObject.SetActive(false);
			_targetLevel_ex[2].cachedGameObject.SetActive(false);
        }
    }
}
