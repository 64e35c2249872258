using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The textures of the map screens, requested from asset bundles by name and kept until unloaded:
/// character icons and long portraits by character id, quest icons ("QI_..." in the town bundle,
/// where the ids below name the icons of the quest kinds), and one area map, town background,
/// banner and uzu character at a time.
/// </summary>
public class MapTextureManager : MonoBehaviour
{
	public const int _iconIdMain = -1;
	public const int _iconIdSide = -2;
	public const int _iconIdChain = -3;
	public const int _iconIdChallenge = -4;
	public const int _iconIdEvent = -5;
	public const int _iconIdFree = -6;
	public const int _iconIdLimit = -7;
	public const int _iconIdSpQuest = -8;
	public const int _iconIdCasino = -9;
	public const int _iconIdUzu = -10;

	private const string IconBundle = "Bundle/Card_Icon";
	private const string LongBundle = "Bundle/Card_Long";
	private const string QuestIconBundle = "Bundle/Town";

	private static readonly Dictionary<int, string> _questIconNames = new Dictionary<int, string> {
		{ _iconIdMain, "QI_main01" }, { _iconIdSide, "QI_side01" }, { _iconIdChain, "QI_chain01" },
		{ _iconIdChallenge, "QI_challenge01" }, { _iconIdEvent, "QI_event01" }, { _iconIdFree, "QI_free01" },
		{ _iconIdLimit, "QI_limit01" }, { _iconIdSpQuest, "QI_spquest01" }, { _iconIdCasino, "QI_casino01" },
		{ _iconIdUzu, "QI_Uzu_Default" } };

	// name -> bundle path of every texture requested since the last unload.
	private Dictionary<string, string> _textures = new Dictionary<string, string>();

	private Texture2D _selectedQuestIcon;
	private Texture2D _dummyIconTex;
	private Texture2D _emptyIconTex;
	private Texture2D _dummyLongTex;
	private Texture2D _emptyLongTex;

	private string _areaMapTexName;
	private string _townBGTexName;
	private string _raidBannerTexName;
	private string _conquestBannerTexName;
	private string _casinoBannerTexName;
	private string _uzuCharacterTexName;

	private bool _isReady = false;

	private void Awake()
	{
		_isReady = true;
	}

	public bool IsReady()
	{
		return _isReady;
	}

	/// <summary>
	/// A quest kind's id gives its quest icon, any other id the character's icon.
	/// </summary>
	public static string GetIconTexNameImpl(int id)
	{
		string name;
		if (_questIconNames.TryGetValue(id, out name))
		{
			return name;
		}
		return string.Format("cha_2d_icon_{0:D5}", id);
	}

	public string GetIconTexName(int id)
	{
		return GetIconTexNameImpl(id);
	}

	public string GetLongTexName(int cid)
	{
		return string.Format("cha_2d_tanz_{0:D5}", cid);
	}

	/// <summary>
	/// Uzu stage icon: the boss's own icon for a boss stage with an id, else the default of the
	/// stage kind.
	/// </summary>
	public string GetUzuIconTexName(int iconId, int spNum, bool isBoss)
	{
		if (!isBoss)
		{
			return GetIconTexNameImpl(iconId);
		}
		return (spNum > 0) ? "QI_Uzu_chara_" + spNum.ToString("D5") : "QI_Uzu_chara_Default";
	}

	private void Request(string bundle, string texName)
	{
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), bundle, texName);
		_textures[texName] = bundle;
	}

	private Texture2D Find(string texName)
	{
		if (texName == null || !_textures.ContainsKey(texName))
		{
			return null;
		}
		return AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, _textures[texName]) as Texture2D;
	}

	private static string BundleOf(string texName)
	{
		return texName.StartsWith("QI_") ? QuestIconBundle : IconBundle;
	}

	/// <summary>
	/// Requests the icons of the ids and the textures named in fixedNames. With unloadFirst the
	/// icons no longer asked for are released before.
	/// </summary>
	public void CreateIconTextures(List<int> ids, List<string> fixedNames, bool unloadFirst = true)
	{
		List<string> names = new List<string>();
		if (ids != null)
		{
			names.AddRange(ids.ConvertAll<string>(GetIconTexName));
		}
		if (fixedNames != null)
		{
			names.AddRange(fixedNames);
		}
		if (unloadFirst)
		{
			Release(names);
		}
		foreach (string name in names)
		{
			LoadIconTexture(name);
		}
	}

	public void CreateLongIconTextures(List<int> ids)
	{
		foreach (int id in ids)
		{
			Request(LongBundle, GetLongTexName(id));
		}
	}

	public void CreateUzuIconTextures(List<string> names)
	{
		foreach (string name in names)
		{
			Request(QuestIconBundle, name);
		}
	}

	public string LoadIconTexture(string texName)
	{
		Request(BundleOf(texName), texName);
		return texName;
	}

	public bool IsExist(string texName)
	{
		return _textures.ContainsKey(texName);
	}

	public bool IsIconTextureExists(string texName)
	{
		return Find(texName) != null;
	}

	public bool IsUzuIconTextureName(string texName)
	{
		return Find(texName) != null;
	}

	public Texture2D GetTexture(string texName)
	{
		return Find(texName);
	}

	public Texture2D GetIconTexture(string texName)
	{
		return Find(texName);
	}

	public Texture2D GetLongIconTexture(string texName)
	{
		return Find(texName);
	}

	public Texture2D GetUzuIconTexture(string texName)
	{
		return Find(texName);
	}

	public Texture2D GetDummyIconTex()
	{
		if (_dummyIconTex == null)
		{
			_dummyIconTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		return _dummyIconTex;
	}

	public Texture2D GetEmptyIconTex()
	{
		if (_emptyIconTex == null)
		{
			_emptyIconTex = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
		}
		return _emptyIconTex;
	}

	public Texture2D GetDummyLongTex()
	{
		if (_dummyLongTex == null)
		{
			_dummyLongTex = Resources.Load("2D/Texture/Common/cha_2d_tanz_Blank") as Texture2D;
		}
		return _dummyLongTex;
	}

	public Texture2D GetEmptyLongTex()
	{
		if (_emptyLongTex == null)
		{
			_emptyLongTex = Resources.Load("2D/Texture/Card/cha_2d_tanz_empty") as Texture2D;
		}
		return _emptyLongTex;
	}

	/// The icon of the quest chosen on the map, shown again on the party check.
	public void SetSelectedQuestIcon(Texture2D icon)
	{
		_selectedQuestIcon = icon;
	}

	public Texture2D GetSelectedQuestIcon()
	{
		return _selectedQuestIcon;
	}

	//---------------------------------------------------------------------
	// 一枚ずつ持つテクスチャ
	private string LoadSingle(string bundle, string texName, string current)
	{
		if (current != null && current != texName)
		{
			AssetBundleManager.Get().ReleaseObject(typeof(Texture2D), current);
			_textures.Remove(current);
		}
		Request(bundle, texName);
		return texName;
	}

	public void LoadAreaMapTex(string texName)
	{
		_areaMapTexName = LoadSingle("Bundle/AreaMap", texName, _areaMapTexName);
	}

	public Texture2D GetAreaMapTex()
	{
		return Find(_areaMapTexName);
	}

	public void LoadTownBGTex(string texName)
	{
		_townBGTexName = LoadSingle("Bundle/Event_BG", texName, _townBGTexName);
	}

	public Texture2D GetTownBGTex()
	{
		return Find(_townBGTexName);
	}

	public void LoadRaidBannerTex(string texName)
	{
		_raidBannerTexName = LoadSingle("Bundle/RaidBanner", texName, _raidBannerTexName);
	}

	public Texture2D GetRaidBannerTex()
	{
		return Find(_raidBannerTexName);
	}

	public void LoadConquestBannerTex(string texName)
	{
		_conquestBannerTexName = LoadSingle("Bundle/Conquest", texName, _conquestBannerTexName);
	}

	public Texture2D GetConquestBannerTex()
	{
		return Find(_conquestBannerTexName);
	}

	public void LoadCasinoBannerTex(string texName)
	{
		_casinoBannerTexName = LoadSingle("Bundle/Banner", texName, _casinoBannerTexName);
	}

	public Texture2D GetCasinoBannerTex()
	{
		return Find(_casinoBannerTexName);
	}

	public void LoadUzuCharacterTex(string texName)
	{
		_uzuCharacterTexName = LoadSingle("Bundle/Trimmed_Whole", texName, _uzuCharacterTexName);
	}

	public Texture2D GetUzuCharacterTex()
	{
		return Find(_uzuCharacterTexName);
	}

	//---------------------------------------------------------------------
	// 解放
	/// <summary>
	/// Releases the icons and portraits when more than maxCount are held; force releases them
	/// whatever the count. The single textures (area map, banners ...) stay.
	/// </summary>
	public void UnloadResouces(int maxCount, bool force = false)
	{
		if (!force && _textures.Count <= maxCount)
		{
			return;
		}
		Release(new List<string>());
	}

	private void Release(List<string> keep)
	{
		List<string> singles = new List<string> { _areaMapTexName, _townBGTexName, _raidBannerTexName, _conquestBannerTexName, _casinoBannerTexName, _uzuCharacterTexName };
		foreach (string name in new List<string>(_textures.Keys))
		{
			if (!singles.Contains(name) && !keep.Contains(name))
			{
				AssetBundleManager.Get().ReleaseObject(typeof(Texture2D), name);
				_textures.Remove(name);
			}
		}
	}

	public void UnloadResources()
	{
		UnloadResouces(0, true);
	}
}
