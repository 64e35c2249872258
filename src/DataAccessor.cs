/*
 * Singleton MonoBehaviour that fronts a ServerProvider component, forwarding download and login
 * requests to it and running its coroutines on this object. Awake must run first: it sets the
 * static instance and adds the provider, which the public calls check through CheckInstance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class DataAccessor : MonoBehaviour {
	/// <summary>
	/// Set once in Awake; a second instance asserts and returns without replacing it or adding a
	/// provider.
	/// </summary>
	private static DataAccessor _inst;

	private CardInfo[] _addCardArray;

	private bool _presentCardMergeMode;

	private string _nowTransactionID = string.Empty;

	private static ServerProvider _provider = null;

	/// <summary>
	/// Joins the provider's host and path with a slash, so "a/b" gives host + "/a/b".
	/// </summary>
	public string getWebURL(string path) {
		return _provider.ServerHost + "/" + path;
	}

	public string getWebURL2(string path) {
		return "http://web.game.example/" + path;
	}
	
	private void Awake () {
		if (_inst != null) {
			DebugUtils.Assert(false,"DataAccessor が多重起動されています");
			return;
		}
		_inst = this;
		_provider = gameObject.AddComponent<ServerProvider>();
		_presentCardMergeMode = false;
	}

	public ServerProvider provider {
		get {
			return _provider;
		}
	}

	private void CheckInstance() {
		if (_inst == null ) {
			DebugUtils.Assert((_inst != null),"inst = NULL");
		}
		if (_provider == null ) {
			DebugUtils.Assert((_provider != null),"prov = NULL");
		}
	}

	/// <summary>
	/// Returns ERR_UNKNOWN when "res" is absent; otherwise parses its text as an int and casts it,
	/// so non-numeric text throws FormatException.
	/// </summary>
	private DP_RESULT getAPIResult(Dictionary<string, object> result) {
		DP_RESULT ret = DP_RESULT.ERR_UNKNOWN;
		if(result.ContainsKey("res")) {
			ret = (DP_RESULT)int.Parse(result["res"].ToString());
		}
		return ret;
	}

	public void releaseDownload2(int handle) {
		CheckInstance ();

		_provider.releaseDownload2 (handle);
	}

	public DownloadInfo getDownloadInfo(int handle) {
		CheckInstance ();
		return _provider.getDownloadInfo (handle);
	}

	public int requestDownload2(DeliverFileInfo fileinfo) {
		CheckInstance ();
		return _provider.requestDownloadBundle (fileinfo);
	}

	public void downloadFile(Action<WebClient> wc,DeliverFileInfo info) {
		CheckInstance ();

		StartCoroutine (_provider.downloadFile (wc, info));
	}

	/// <summary>
	/// The callback gets the provider's result unchanged.
	/// </summary>
	public void startDownload2(Action<DP_RESULT> resultCallBack,int handle) {
		CheckInstance ();

		StartCoroutine(_provider.downloadFile2(
			(result)=>{
				DeliverFileInfo fileInfo = _provider.getDownloadInfo(handle).info;
				resultCallBack(result);
			}
			,handle)
		);
	}

	/// <summary>
	/// Raw login data goes through checkLogin before the callback sees a result.
	/// </summary>
	public void startLogin(Action<DP_RESULT> resultCallBack,bool processError) {
		CheckInstance ();
		StartCoroutine(_provider.login(
				(data)=>{
					DP_RESULT result = _provider.checkLogin(data);
					resultCallBack(result);

		},processError)
		);

	}
}
