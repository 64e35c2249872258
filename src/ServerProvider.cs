using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Talks to the game server for DataAccessor: every request goes out through WebClient (signed POST
/// with the session cookie, retry and error dialogs in WaitAPIResponse) and the decoded reply, a
/// Dictionary holding at least "res", is handed to the callback. The host comes from the setting
/// GAME_SERVER_HOST / GAME_SERVER_PORT, the paths are the ones the callers give.
/// </summary>
public class ServerProvider : MonoBehaviour
{
	/// True while a login request is on its way; WebClient holds back resends until it is over.
	public static bool onLogin = false;

	private bool _needRelogin = false;

	private int _loginDay = -1;

	private int _nextDownloadHandle = 0;

	private Dictionary<int, DownloadInfo> _downloads = new Dictionary<int, DownloadInfo>();

	public string ServerHost
	{
		get
		{
			return ReadServerHost();
		}
	}

	/// <summary>
	/// The host name of ServerHost, the domain of the session cookie.
	/// </summary>
	public string ServerDomain
	{
		get
		{
			return new Uri(ServerHost).Host;
		}
	}

	/// <summary>
	/// GAME_SERVER_HOST ("host:port" or a URL) when set, else 127.0.0.1 at the server stand-in's
	/// port (GAME_SERVER_PORT, default 8931).
	/// </summary>
	private static string ReadServerHost()
	{
		string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
		if (string.IsNullOrEmpty(host))
		{
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			host = "127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8931" : port);
		}
		if (!host.Contains("://"))
		{
			host = "http://" + host;
		}
		return host.TrimEnd('/');
	}

	//---------------------------------------------------------------------
	// API
	public IEnumerator callAPI(string path, Action<object> callback, WWWForm form = null, ErrorRetry retry = ErrorRetry.Normal, string customErrorMsg = null)
	{
		return request(path, callback, form, retry, customErrorMsg, true, true);
	}

	/// <summary>
	/// No retry dialog and no return to the title: a failure only reaches the callback as its code.
	/// </summary>
	public IEnumerator callAPI_ErrorIgnore(string path, Action<object> callback)
	{
		return request(path, callback, null, ErrorRetry.Never, null, false, true);
	}

	/// <summary>
	/// Like callAPI, but a changed master version in the reply does not ask for a relogin.
	/// </summary>
	public IEnumerator callAPI_NoMasterCheck(string path, Action<object> callback, WWWForm form = null, ErrorRetry retry = ErrorRetry.Normal, string customErrorMsg = null)
	{
		return request(path, callback, form, retry, customErrorMsg, true, false);
	}

	private IEnumerator request(string path, Action<object> callback, WWWForm form, ErrorRetry retry, string customErrorMsg, bool processException, bool masterCheck)
	{
		WebClient wc = WebClient.Post(ServerHost, path, form, retry);
		if (customErrorMsg != null)
		{
			wc.SetCustomErrorMessage(customErrorMsg);
		}
		yield return StartCoroutine(wc.WaitAPIResponse(processException));
		object data = wc.jsonData;
		wc.Dispose();
		if (masterCheck)
		{
			CheckMasterVersion(data as Dictionary<string, object>);
		}
		callback(data);
	}

	/// <summary>
	/// A reply whose "mVer" names a master version other than the one got at login means the
	/// masters changed on the server, so the next map entry logs in again.
	/// </summary>
	private void CheckMasterVersion(Dictionary<string, object> reply)
	{
		if (reply == null || !reply.ContainsKey("mVer") || DataManager.gameinfo == null || DataManager.gameinfo.version == null)
		{
			return;
		}
		Dictionary<string, object> versions = reply["mVer"] as Dictionary<string, object>;
		if (versions == null)
		{
			return;
		}
		VersionInfo now = DataManager.gameinfo.version;
		foreach (KeyValuePair<string, object> entry in versions)
		{
			if (entry.Key == "servertime" || entry.Key == "reload")
			{
				continue;
			}
			System.Reflection.FieldInfo field = typeof(VersionInfo).GetField(entry.Key);
			if (field != null && field.FieldType == typeof(int) && (int)field.GetValue(now) != Json.ToConvertInt32(entry.Value))
			{
				_needRelogin = true;
			}
		}
	}

	//---------------------------------------------------------------------
	// ログイン
	public IEnumerator login(Action<object> callback, bool processError)
	{
		onLogin = true;
		WWWForm form = new WWWForm();
		form.AddField("uuid", DataManager.GetUUID() ?? string.Empty);
		WebClient wc = WebClient.Post(ServerHost, "/login", form, ErrorRetry.Normal);
		try
		{
			yield return StartCoroutine(wc.WaitAPIResponse(processError));
		}
		finally
		{
			onLogin = false;
		}
		object data = wc.jsonData;
		wc.Dispose();
		callback(data);
	}

	/// <summary>
	/// Takes in a login reply: "session" fills DataManager.session (its sid, hex, becomes the
	/// cookie), "gameinfo" DataManager.gameinfo, and "body" goes through the usual dispatch.
	/// Returns the reply's code.
	/// </summary>
	public DP_RESULT checkLogin(object data)
	{
		DP_RESULT result = takeLogin(data as Dictionary<string, object>);
		if (result == DP_RESULT.OK)
		{
			DataManager.accessor.dispatchServerData(data as Dictionary<string, object>);
		}
		return result;
	}

	private DP_RESULT takeLogin(Dictionary<string, object> reply)
	{
		if (reply == null || !reply.ContainsKey("res"))
		{
			return DP_RESULT.ERR_INVALID_RESPONSE;
		}
		DP_RESULT result = (DP_RESULT)Json.ToConvertInt32(reply["res"]);
		if (result != DP_RESULT.OK)
		{
			return result;
		}
		if (!reply.ContainsKey("session"))
		{
			return DP_RESULT.ERR_RESULT_MISSING;
		}
		daSession session = DataManager.session;
		Json.ToObject(session, reply["session"]);
		session.setSID(session.sid);
		DataManager.setServerTime(session.svrtime);
		if (reply.ContainsKey("gameinfo"))
		{
			Json.ToObject(DataManager.gameinfo, reply["gameinfo"]);
		}
		_needRelogin = false;
		_loginDay = ServerDay();
		return result;
	}

	/// <summary>
	/// The Japanese calendar day of the server clock.
	/// </summary>
	private static int ServerDay()
	{
		return (DataManager.getServerTime() + 9 * 3600) / 86400;
	}

	/// <summary>
	/// "reload" in a reply's "mVer" above 0 is the server asking the client to log in again.
	/// </summary>
	public void CheckForceRelogin(int reload)
	{
		if (reload > 0)
		{
			_needRelogin = true;
		}
	}

	/// <summary>
	/// True after the server asked for it, after a master version changed, or once the day has
	/// turned since the login.
	/// </summary>
	public bool isNeedRelogin()
	{
		return _needRelogin || (_loginDay >= 0 && _loginDay != ServerDay());
	}

	/// <summary>
	/// Logs in again for the new day; when the masters got at the new login are newer than the
	/// ones kept on the device, the callback gets ERR_MASTER_NEEDUPDATE in place of OK.
	/// </summary>
	public IEnumerator checkDayProceed(Action<object> callback)
	{
		object loginData = null;
		yield return StartCoroutine(login(delegate(object data)
		{
			loginData = data;
		}, true));
		// The caller dispatches the reply's body itself.
		Dictionary<string, object> reply = loginData as Dictionary<string, object>;
		DP_RESULT result = takeLogin(reply);
		if (result == DP_RESULT.OK && !DataManager.MasterDataVersionValid)
		{
			reply["res"] = (int)DP_RESULT.ERR_MASTER_NEEDUPDATE;
		}
		callback(reply);
	}

	//---------------------------------------------------------------------
	// マスターデータ
	/// <summary>
	/// A master is asked from the server at /master/&lt;key&gt; unless the copy kept on the device has
	/// the given version (0 is never kept). A fresh reply goes through the filter and is kept with
	/// its version.
	/// </summary>
	public IEnumerator masterDataGet(Action<object> callback, string key, int version, Action<Dictionary<string, object>> filter = null)
	{
		string cachePath = FileLoader.GetDocumentsPath() + "/master_" + key + ".data5";
		if (version != 0 && DataManager.GetLocalMasterVersion(key) == version && System.IO.File.Exists(cachePath))
		{
			Dictionary<string, object> cached = null;
			try
			{
				cached = Json.Deserialize(Ionic.Zlib.GZipStream.UncompressString(NativePlugin.ReadBinary(cachePath))) as Dictionary<string, object>;
			}
			catch (Exception e)
			{
				DebugUtils.LogError("masterDataGet cache " + key + ": " + e.Message);
			}
			if (cached != null)
			{
				callback(cached);
				yield break;
			}
		}
		object data = null;
		yield return StartCoroutine(request("/master/" + key, delegate(object reply)
		{
			data = reply;
		}, null, ErrorRetry.Infinite, null, true, false));
		Dictionary<string, object> dic = data as Dictionary<string, object>;
		if (dic != null && dic.ContainsKey("res") && Json.ToConvertInt32(dic["res"]) == (int)DP_RESULT.OK)
		{
			if (filter != null)
			{
				filter(dic);
			}
			if (version != 0)
			{
				try
				{
					NativePlugin.WriteBinary(cachePath, Ionic.Zlib.GZipStream.CompressString(Json.Serialize(dic)));
					DataManager.SetLocalMasterVersion(key, version);
				}
				catch (Exception e)
				{
					DebugUtils.LogError("masterDataGet save " + key + ": " + e.Message);
				}
			}
		}
		callback(data);
	}

	//---------------------------------------------------------------------
	// ショップ
	public IEnumerator checkStoneItem(Action<object> callback)
	{
		return request("/shop/stone_list", callback, null, ErrorRetry.Normal, null, true, true);
	}

	/// <summary>
	/// Hands a store receipt to the server, which checks it with the store before any stone is
	/// given.
	/// </summary>
	public IEnumerator stonePurchase(Action<object> callback, bool isAndroid, string transactionID, string receipt, string signature)
	{
		WWWForm form = new WWWForm();
		form.AddField("os", isAndroid ? "android" : "ios");
		form.AddField("transaction_id", transactionID ?? string.Empty);
		form.AddField("receipt", receipt ?? string.Empty);
		form.AddField("signature", signature ?? string.Empty);
		return request("/shop/stone_purchase", callback, form, ErrorRetry.Infinite, null, true, true);
	}

	//---------------------------------------------------------------------
	// ファイル配信
	private string fileURL(DeliverFileInfo info)
	{
		return "/" + info.dir + "/" + info.path;
	}

	public IEnumerator downloadFile(Action<WebClient> callback, DeliverFileInfo info)
	{
		WebClient wc = WebClient.Get(ServerHost, fileURL(info), ErrorRetry.Normal);
		yield return StartCoroutine(wc.Download());
		callback(wc);
	}

	public int requestDownloadBundle(DeliverFileInfo info)
	{
		DownloadInfo download = new DownloadInfo();
		download.index = _nextDownloadHandle++;
		download.info = info;
		_downloads[download.index] = download;
		return download.index;
	}

	public DownloadInfo getDownloadInfo(int handle)
	{
		DownloadInfo download;
		_downloads.TryGetValue(handle, out download);
		return download;
	}

	/// <summary>
	/// Fetches the file of a handle and writes it under the documents folder as dir/path.
	/// </summary>
	public IEnumerator downloadFile2(Action<DP_RESULT> callback, int handle)
	{
		DownloadInfo download = getDownloadInfo(handle);
		download.www = WebClient.Get(ServerHost, fileURL(download.info), ErrorRetry.Normal);
		yield return StartCoroutine(download.www.Download());
		DP_RESULT result = download.www.getLastError();
		if (result == DP_RESULT.OK)
		{
			string dir = FileLoader.GetDocumentsPath() + "/" + download.info.dir;
			try
			{
				System.IO.Directory.CreateDirectory(dir);
				System.IO.File.WriteAllBytes(dir + "/" + download.info.path, download.www.bytes);
			}
			catch (Exception e)
			{
				DebugUtils.LogError("downloadFile2 " + download.info.path + ": " + e.Message);
				result = DP_RESULT.ERR_STORAGE_SHORTAGE;
			}
		}
		callback(result);
	}

	public void releaseDownload2(int handle)
	{
		DownloadInfo download = getDownloadInfo(handle);
		if (download == null)
		{
			return;
		}
		if (download.www != null)
		{
			download.www.Dispose();
		}
		_downloads.Remove(handle);
	}

	/// <summary>
	/// Files fetched from the server's file delivery come through here before use. Nothing on this
	/// machine delivers scrambled files, so the bytes are handed on as they are.
	/// </summary>
	public static byte[] DecodeRotData(byte[] data)
	{
		return data;
	}
}
