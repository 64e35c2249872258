// Stand-in for the web-view plugin's WebViewObject component: there is no web view on this machine,
// so it shows nothing; it keeps the page, margins, cookies and visibility it is given, and keeps a
// history of loaded pages so that CanGoBack answers as a browser would. A page asked for by LoadURL or
// Reload is reported loaded ("FinishLoad" through the callback given to Init) on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> _callback;
	bool _visibility;
	string _userAgent;
	readonly List<string> _history = new List<string>();
	readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();
	int[] _margins = new int[4];
	bool _loading;

	public void Init(Action<string> callback, bool transparent, string userAgent)
	{
		_callback = callback;
		_userAgent = userAgent;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		_margins = new int[] { left, top, right, bottom };
	}

	public void SetCookie(string name, string value, string path, string domain)
	{
		_cookies[domain + path + name] = value;
	}

	public void LoadURL(string url)
	{
		_history.Add(url);
		_loading = true;
	}

	public void Reload()
	{
		_loading = true;
	}

	void Update()
	{
		if (_loading && _callback != null)
		{
			_loading = false;
			_callback("FinishLoad");
		}
	}

	public bool CanGoBack()
	{
		return _history.Count > 1;
	}

	public void SetVisibility(bool visibility)
	{
		_visibility = visibility;
	}

	public bool GetVisibility()
	{
		return _visibility;
	}
}
