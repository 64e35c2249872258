using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the assets the game asks for by bundle path and asset name. A load request puts the asset
/// on the list at once: it is read through Resources from "path/name", so where no bundle or file
/// exists the engine's placeholder for that asset type stands in. Static assets stay through
/// ReleaseAll(false).
/// </summary>
public class AssetBundleManager
{
	public const string BundleExt = ".unity3d";

	public enum ePriority
	{
		High,
		Normal,
		Low
	}

	public enum BundleState
	{
		NOT_EXIST,
		FileOutOfDate,
		FileExists,
		OnList
	}

	public enum ErrorHandleMode
	{
		QueryRetry,
		ForceIgnore,
		TutorialForceRetry
	}

	public class AssetInfo
	{
		public Type type;
		public string path;
		public string assetName;
		public bool isStatic;
		public UnityEngine.Object assetObject;

		public string fullPath
		{
			get { return path + "/" + assetName; }
		}
	}

	private static AssetBundleManager _inst = null;

	private List<AssetInfo> _assets = new List<AssetInfo>();

	private ErrorHandleMode _errorHandleMode = ErrorHandleMode.QueryRetry;

	public static AssetBundleManager Get()
	{
		if (_inst == null)
		{
			_inst = new AssetBundleManager();
		}
		return _inst;
	}

	private AssetInfo Find(Type type, string name, string path)
	{
		return _assets.Find(delegate(AssetInfo info)
		{
			return info.type == type && info.assetName == name && (path == null || info.path == path);
		});
	}

	/// <summary>
	/// An asset already on the list is not read again; asking for it as static keeps it static.
	/// </summary>
	public void LoadRequest(Type type, string path, string name, ePriority priority = ePriority.Normal, bool isStatic = false, bool unloadBundle = true)
	{
		AssetInfo info = Find(type, name, path);
		if (info == null)
		{
			info = new AssetInfo();
			info.type = type;
			info.path = path;
			info.assetName = name;
			info.assetObject = Resources.Load(info.fullPath, type);
			_assets.Add(info);
		}
		info.isStatic |= isStatic;
	}

	/// <summary>
	/// Nothing is delivered to this machine, so there is no file to fetch ahead of a load.
	/// </summary>
	public void DownloadRequest(Type type, string path, string name, ePriority priority, bool isStatic)
	{
	}

	/// <summary>
	/// Loads are done when asked, so no request is ever left waiting.
	/// </summary>
	public int GetLoadRequestNum()
	{
		return 0;
	}

	public void CancelRequestAll()
	{
	}

	public void SetDownloadErrorHandle(ErrorHandleMode mode)
	{
		_errorHandleMode = mode;
	}

	/// <summary>
	/// Null while the asset is not on the list; a null path matches any path.
	/// </summary>
	public UnityEngine.Object GetObject(Type type, string name, string path = null)
	{
		AssetInfo info = Find(type, name, path);
		return (info == null) ? null : info.assetObject;
	}

	public UnityEngine.Object GetObjectImmediate(Type type, string name, string path)
	{
		LoadRequest(type, path, name);
		return GetObject(type, name, path);
	}

	/// <summary>
	/// OnList once requested; otherwise FileExists when the bundle file lies in the documents
	/// folder, else NOT_EXIST.
	/// </summary>
	public BundleState GetStatus(Type type, string name, string path)
	{
		if (Find(type, name, path) != null)
		{
			return BundleState.OnList;
		}
		if (System.IO.File.Exists(FileLoader.GetDocumentsPath() + "/" + path + "/" + name + BundleExt))
		{
			return BundleState.FileExists;
		}
		return BundleState.NOT_EXIST;
	}

	public void ReleaseObject(Type type, string name)
	{
		_assets.RemoveAll(delegate(AssetInfo info)
		{
			return info.type == type && info.assetName == name;
		});
	}

	/// <summary>
	/// Releases the asset a load callback was given.
	/// </summary>
	public void ReleaseObject(AssetInfo info)
	{
		_assets.RemoveAll(delegate(AssetInfo held)
		{
			return held == info || (held.assetName == info.assetName && (info.path == null || held.path == info.path));
		});
	}

	/// <summary>
	/// Releases a static asset as well when withStatic is set.
	/// </summary>
	public void ReleaseObject(Type type, string path, string name, bool withStatic)
	{
		_assets.RemoveAll(delegate(AssetInfo info)
		{
			return info.type == type && info.path == path && info.assetName == name && (withStatic || !info.isStatic);
		});
	}

	public void ReleaseAll(bool withStatic)
	{
		_assets.RemoveAll(delegate(AssetInfo info)
		{
			return withStatic || !info.isStatic;
		});
	}

	/// <summary>
	/// Releases the static assets except those whose "path/name" is in the list.
	/// </summary>
	public void ReleaseStaticWithIgnoreList(List<string> ignoreList)
	{
		_assets.RemoveAll(delegate(AssetInfo info)
		{
			return info.isStatic && (ignoreList == null || !ignoreList.Contains(info.fullPath));
		});
	}
}
