/*
 * Builds one world's tab and panel for the lottery screen. Init sets sprites from the panel index
 * and starts a banner load from an asset bundle, which Update polls each frame until the texture
 * arrives. It also lays out one BarIconItem per gacha place in the world. The world's name shows
 * and its tab enables only if at least one icon is open. Tab and icon clicks reach the parent
 * through SendMessage.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelLotteryWorld : MonoBehaviour
{
	public Transform _nullItems;

	public UISprite _spriteBase;

	public UISprite _spriteTab;

	public Transform _transTab;

	public UIButton _btnTab;

	public UILabel[] _worldName;

	public UITexture _bannerTex;

	public UISprite _cursor;

	public GameObject _nullIcons;

	private bool _bInitDone;

	private bool _bBannerDone;

	private bool _bEnableWorld;

	private string _bannerTexName;

	private GameObject _parentObj;

	private List<BarIconItem> _iconBarList;

	private int _index;

	private void Awake()
	{
		_iconBarList = new List<BarIconItem>();
	}

	public void ActivatePanel(bool b)
	{
		Vector3 itemsPos = _nullItems.localPosition;
		// The active panel sits at z -1, in front of the others at 0, and its tab moves from x 30
		// back to 0.
		itemsPos.z = ((!b) ? 0f : (-1f));
		_nullItems.localPosition = itemsPos;
		Vector3 tabPos = _transTab.localPosition;
		tabPos.x = ((!b) ? 30f : 0f);
		_transTab.localPosition = tabPos;
	}

	public void ActivateBarCursor(int areaId, int placeId)
	{
		// The cursor stays hidden when no icon matches, which is how passing -1 ids hides it.
		_cursor.enabled = false;
		int count = _iconBarList.Count;
		for (int i = 0; i < count; i++)
		{
			if (_iconBarList[i].GetAreaID() == areaId && _iconBarList[i].GetPlaceID() == placeId)
			{
				_cursor.enabled = true;
				Vector3 iconPositionLocal = _iconBarList[i].GetIconPositionLocal();
				iconPositionLocal.x -= 78f;
				_cursor.cachedTransform.localPosition = _iconBarList[i].GetIconPositionLocal();
				break;
			}
		}
	}

	public void Init(int idx, daWorldInfo worldInfo, GameObject parent)
	{
		_index = idx;
		_parentObj = parent;
		// World id 3 gives Home_BannerPic_03; the blank banner stays until Update finds the loaded
		// texture.
		_bannerTexName = string.Format("Home_BannerPic_{0:D2}", worldInfo.id);
		Texture2D mainTexture = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
		_bannerTex.mainTexture = mainTexture;
		_bannerTex.MarkAsChangedLite();
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/HomeSelect", _bannerTexName);
		// Suffixes come from the 1-based index, so index 0 uses main_gui_Box_01 and
		// main_gui_tag_01.
		string text = (idx + 1).ToString("d2");
		_spriteBase.spriteName = "main_gui_Box_" + text;
		_spriteTab.spriteName = "main_gui_tag_" + text;
		MakeIcons(worldInfo.id);
		// _bEnableWorld is set inside MakeIcons, so the names must be written after it.
		_worldName[0].text = ((!_bEnableWorld) ? "？？？" : worldInfo.name);
		_worldName[1].text = ((!_bEnableWorld) ? "？？？" : worldInfo.name);
		Vector3 localPosition = _transTab.localPosition;
		// Tabs stack downward 80 units per index.
		localPosition.y = (float)_index * -80f;
		_transTab.localPosition = localPosition;
		_btnTab.isEnabled = _bEnableWorld;
		_bInitDone = true;
	}

	public int GetIndex()
	{
		return _index;
	}

	private void MakeIcons(int worldID)
	{
		int columns = 4;
		int columnSpacing = 120;
		int rowSpacing = 128;
		float originX = 0f;
		float originY = 0f;
		daAreaInfo[] areas = DataManager.map.getAreas();
		List<daPlaceInfo> list = new List<daPlaceInfo>();
		foreach (daAreaInfo daAreaInfo in areas)
		{
			if (daAreaInfo.worldId != worldID)
			{
				continue;
			}
			List<daPlaceInfo> places = daAreaInfo.places;
			foreach (daPlaceInfo daPlaceInfo in places)
			{
				if (daPlaceInfo.gacha > 0)
				{
					list.Add(daPlaceInfo);
				}
			}
		}
		// Places are ordered by ascending gacha number.
		list.Sort((daPlaceInfo p0, daPlaceInfo p1) => (p0.gacha <= p1.gacha) ? ((p0.gacha >= p1.gacha) ? 0 : (-1)) : 1);
		GameObject original = Resources.Load("2D/Prefab/Lottery/BarIconItem") as GameObject;
		_bEnableWorld = false;
		int count = _iconBarList.Count;
		BarIconItem barIconItem = null;
		GameObject gameObject = null;
		for (int j = 0; j < list.Count; j++)
		{
			daPlaceInfo placeInfo = list[j];
			// Icons fill rows of four, 120 apart across and 128 down; the sixth icon, j 5, lands
			// at x 120, y -128.
			Vector3 iconPos = new Vector3(originX + (float)(j % columns * columnSpacing), originY - (float)(j / columns * rowSpacing), 0f);
			// Existing icons are reused and reactivated, new ones are added only past the pool
			// size, and any surplus is hidden below rather than destroyed.
			if (j >= count)
			{
				gameObject = NGUITools.AddChild(_nullIcons, original);
				barIconItem = gameObject.GetComponent<BarIconItem>();
				_iconBarList.Add(barIconItem);
			}
			else
			{
				barIconItem = _iconBarList[j];
				barIconItem.gameObject.SetActive(true);
			}
			barIconItem.gameObject.name = "btnBarIcon_" + j;
			barIconItem.Initialize(placeInfo, _parentObj, iconPos);
			if (!_bEnableWorld)
			{
				_bEnableWorld = barIconItem.IsGachaOpen();
			}
		}
		for (int k = count - 1; k >= list.Count; k--)
		{
			_iconBarList[k].gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (_bInitDone && !_bBannerDone)
		{
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			Texture2D texture2D = assetBundleManager.GetObject(typeof(Texture2D), _bannerTexName) as Texture2D;
			if (!(texture2D == null))
			{
				_bannerTex.mainTexture = texture2D;
				_bannerTex.MarkAsChangedLite();
				_bBannerDone = true;
			}
		}
	}

	private void OnClickTab()
	{
		_parentObj.SendMessage("SelectWorldTab", this, SendMessageOptions.DontRequireReceiver);
	}
}
