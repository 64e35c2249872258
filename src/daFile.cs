/*
 * Compares the server's file list with the files already on the device to decide what to download.
 * FromObject fills a map from path to server hash. The map from path to local hash is loaded once
 * on first use from filehash.txt in persistentDataPath, one "path<TAB>hash" line per file.
 * getNonExistFileList compares the two maps. setLocalHash records one finished download and
 * rewrites the whole file, and clearLocalHash empties both the map and the file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// サーバーにあるダウンロードファイルの一覧と、端末に落としたファイルのハッシュ.
/// Paths are "dir/name.ext" as in the server's file list, e.g. "Town/icon01.unity3d".
/// </summary>
public class daFile
{
	public bool useAbsolutePath = false;		// 絶対パスでファイルを扱うか

	private Dictionary<string, string> _serverHash = new Dictionary<string, string>();	// パス→サーバーのハッシュ
	private Dictionary<string, string> _localHash = null;								// パス→端末のハッシュ

	private static string LocalHashPath {
		get { return Path.Combine(Application.persistentDataPath, "filehash.txt"); }
	}

	/// <summary>
	/// サーバーにあるダウンロードファイルの数
	/// </summary>
	public int serverBundleFiles {
		get { return _serverHash.Count; }
	}

	/// <summary>
	/// サーバーのファイル一覧 [{"path":..., "hash":...}, ...] を読み込む
	/// </summary>
	public void FromObject(object data)
	{
		List<object> datalist = data as List<object>;
		if (datalist == null) {
			return;
		}
		// The old table is cleared only when data is a list; any other input leaves it unchanged.
		// Entries without "path" are skipped, a missing hash is stored as empty, and a repeated
		// path keeps its last hash.
		_serverHash.Clear();
		foreach (object o in datalist) {
			Dictionary<string, object> dic = o as Dictionary<string, object>;
			if (dic == null || !dic.ContainsKey("path")) {
				continue;
			}
			_serverHash[dic["path"].ToString()] = dic.ContainsKey("hash") ? dic["hash"].ToString() : string.Empty;
		}
	}

	/// <summary>
	/// サーバーに dir の name（拡張子なし）のファイルがあるか
	/// </summary>
	public bool isServerFileExists(string dir, string name)
	{
		if (string.IsNullOrEmpty(name)) {
			return false;
		}
		string prefix = dir + "/" + name;
		foreach (string path in _serverHash.Keys) {
			// For example, dir "Town" and name "icon01" match "Town/icon01" and
			// "Town/icon01.unity3d" but not "Town/icon011.unity3d"; every key is scanned.
			if (path == prefix || path.StartsWith(prefix + ".")) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 端末に無い（checkHash なら更新された）サーバーのファイルの一覧.
	/// includeDirs が null でなければそのフォルダだけ、skipDirs と excludeDirs のフォルダは除く.
	/// </summary>
	public List<string> getNonExistFileList(List<string> includeDirs, List<string> skipDirs, List<string> excludeDirs, bool checkHash)
	{
		Dictionary<string, string> local = LoadLocalHash();
		List<string> result = new List<string>();
		foreach (KeyValuePair<string, string> pair in _serverHash) {
			int sPos = pair.Key.LastIndexOf('/');
			// The folder is everything before the last slash: "Town/icon01.unity3d" gives "Town",
			// "a/b/c.x" gives "a/b", and a path with no slash gives an empty folder.
			string dir = (sPos < 0) ? string.Empty : pair.Key.Substring(0, sPos);
			if (includeDirs != null && !includeDirs.Contains(dir)) { continue; }
			if (skipDirs != null && skipDirs.Contains(dir)) { continue; }
			if (excludeDirs != null && excludeDirs.Contains(dir)) { continue; }
			string hash;
			// A file with no local record is always listed; a changed hash matters only when
			// checkHash is true.
			if (!local.TryGetValue(pair.Key, out hash) || (checkHash && hash != pair.Value)) {
				result.Add(pair.Key);
			}
		}
		return result;
	}

	/// <summary>
	/// ダウンロードが済んだファイルのハッシュを記録する
	/// </summary>
	public void setLocalHash(string path, string hash)
	{
		Dictionary<string, string> local = LoadLocalHash();
		local[path] = hash;
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> pair in local) {
			lines.Add(pair.Key + "\t" + pair.Value);
		}
		// Each call writes the whole map to the file again, so N downloads mean N full writes.
		File.WriteAllLines(LocalHashPath, lines.ToArray());
	}

	/// <summary>
	/// 端末のファイルを消した後に、記録していたハッシュも消す
	/// </summary>
	public void clearLocalHash()
	{
		// An empty map, not null, is set here, so the next LoadLocalHash does not read a file
		// again.
		_localHash = new Dictionary<string, string>();
		if (File.Exists(LocalHashPath)) {
			File.Delete(LocalHashPath);
		}
	}

	private Dictionary<string, string> LoadLocalHash()
	{
		if (_localHash == null) {
			_localHash = new Dictionary<string, string>();
			if (File.Exists(LocalHashPath)) {
				foreach (string line in File.ReadAllLines(LocalHashPath)) {
					int tab = line.IndexOf('\t');
					// Lines with no tab, or with an empty path, are dropped; the hash is
					// everything after the first tab.
					if (tab > 0) {
						_localHash[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}
		}
		return _localHash;
	}
}
