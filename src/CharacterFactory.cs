using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads and builds the 3D characters and weapons: a character is its model, its weapon and its
/// special-skill motion ("r_" + spmotname), each asked from the bundle manager; a built character
/// is a copy of the loaded model with the weapon under its main weapon node.
/// </summary>
public static class CharacterFactory
{
	public class cLoadRequestData
	{
		public Type _type;
		public string _path;
		public string _name;
	}

	private const string CharaBundle = "Bundle/Chara";
	private const string WeaponBundle = "Bundle/Weapon";
	private const string MotionBundle = "Bundle/Motion";
	private const string EffectBundle = "Bundle/BattleEffect";
	private const string MainWeaponNodeName = "weapon_main";

	private static string ModelName(int cid)
	{
		return string.Format("cha_3d_{0:D5}", cid);
	}

	private static string WeaponName(int weaponId)
	{
		return string.Format("wep_3d_{0:D5}", weaponId);
	}

	private static cLoadRequestData Request(Type type, string path, string name, bool isStatic, bool highPriority)
	{
		AssetBundleManager.Get().LoadRequest(type, path, name, highPriority ? AssetBundleManager.ePriority.High : AssetBundleManager.ePriority.Normal, isStatic);
		cLoadRequestData data = new cLoadRequestData();
		data._type = type;
		data._path = path;
		data._name = name;
		return data;
	}

	/// <summary>
	/// A weapon id of 0 or below loads no weapon.
	/// </summary>
	public static List<cLoadRequestData> LoadCharacter(int cid, int weaponId, bool isStatic, eCharaType type, bool highPriority)
	{
		List<cLoadRequestData> list = new List<cLoadRequestData>();
		list.Add(Request(typeof(GameObject), CharaBundle, ModelName(cid), isStatic, highPriority));
		if (weaponId > 0)
		{
			list.Add(Request(typeof(GameObject), WeaponBundle, WeaponName(weaponId), isStatic, highPriority));
		}
		charaParameter param = DataManager.chara.get(cid);
		if (param != null && !string.IsNullOrEmpty(param.spmotname))
		{
			list.Add(Request(typeof(AnimationClip), MotionBundle, "r_" + param.spmotname, isStatic, highPriority));
		}
		return list;
	}

	public static void LoadWeapon(int weaponId, bool isStatic, bool highPriority)
	{
		if (weaponId > 0)
		{
			Request(typeof(GameObject), WeaponBundle, WeaponName(weaponId), isStatic, highPriority);
		}
	}

	/// <summary>
	/// Loads the characters of the party now chosen, for the map to show them.
	/// </summary>
	public static void LoadParty()
	{
		PlayerInfo player = DataManager.user.player;
		foreach (long index in player.GetParty(player.nowFormIdx))
		{
			CardInfo info = player.GetCardInfoByIndex(index);
			if (info != null)
			{
				LoadCharacter(info.ID, info.weaponid, false, eCharaType.PLAYER, false);
			}
		}
	}

	/// <summary>
	/// "path/name" of each request, the form the bundle manager's ignore list takes.
	/// </summary>
	public static List<string> getFullPathList(List<cLoadRequestData> list)
	{
		return list.ConvertAll<string>(delegate(cLoadRequestData data)
		{
			return data._path + "/" + data._name;
		});
	}

	private static GameObject Build(string path, string name)
	{
		GameObject prefab = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), name, path) as GameObject;
		GameObject obj = (prefab != null) ? UnityEngine.Object.Instantiate(prefab) as GameObject : new GameObject();
		obj.name = name;
		return obj;
	}

	public static GameObject CreateWeapon(int weaponId)
	{
		if (weaponId <= 0)
		{
			return null;
		}
		return Build(WeaponBundle, WeaponName(weaponId));
	}

	/// <summary>
	/// The node the main weapon hangs on, anywhere below the model's root; null when the model has
	/// none.
	/// </summary>
	public static Transform getMainWeaponNode(eCharaType type, Transform root)
	{
		foreach (Transform child in root)
		{
			if (child.name == MainWeaponNodeName)
			{
				return child;
			}
			Transform found = getMainWeaponNode(type, child);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the character, its main weapon and its sub weapon (none for now) at indices 0, 1
	/// and 2; the main weapon sits under the main weapon node when the model has one.
	/// </summary>
	public static GameObject[] CreateCharacter(eCharaType type, int cid, int weaponId, Transform parent)
	{
		GameObject[] models = new GameObject[3];
		models[0] = Build(CharaBundle, ModelName(cid));
		models[0].transform.parent = parent;
		models[0].GetComponent<Animation>();
		models[1] = CreateWeapon(weaponId);
		Transform node = getMainWeaponNode(type, models[0].transform);
		if (models[1] != null && node != null)
		{
			Transform weapon = models[1].transform;
			weapon.parent = node;
			weapon.localPosition = Vector3.zero;
			weapon.localRotation = Quaternion.identity;
			weapon.localScale = Vector3.one;
		}
		return models;
	}

	/// <summary>
	/// A battle character on ground cell (x, z), carrying the CharaBehavior that fights with param;
	/// its model is its body, a child holding the collider and the CharaMaterial that finds the
	/// CharaBehavior above it. A player's weapon is its card's, an enemy's the one its master names.
	/// </summary>
	public static GameObject CreateCharacterByParam(eCharaType type, BattleParam param, string name, int x, int z)
	{
		int weaponId = -1;
		CardInfo card = (type == eCharaType.PLAYER) ? DataManager.user.player.GetCardInfoByIndex(param.cardIndex) : null;
		if (card != null)
		{
			weaponId = card.weaponid;
		}
		else if (DataManager.chara.get(param.cid) != null)
		{
			weaponId = DataManager.chara.get(param.cid).weaponid;
		}
		GameObject obj = new GameObject(name);
		GameObject body = CreateCharacter(type, param.cid, weaponId, obj.transform)[0];
		body.GetComponent<SphereCollider>();
		obj.transform.position = GroundManager.GetPos(x, z);
		CharaBehavior behavior = obj.AddComponent<CharaBehavior>();
		behavior._param = param;
		behavior._type = type;
		body.GetComponent<CharaMaterial>();
		return obj;
	}

	/// <summary>
	/// The bomb thrown in battle: the player's or, for seType 1, the enemy's.
	/// </summary>
	public static GameObject createBombModel(int seType)
	{
		return Build(EffectBundle, (seType == 1) ? "eff_bomb_enemy" : "eff_bomb");
	}
}
