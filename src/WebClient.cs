/*
 * Sends game server API requests through Unity's WWW and turns their replies into parsed JSON. Get
 * and Post add cnt and timestamp query parameters, and the form constructor signs the query and
 * form fields into a "nature" field and a "nat" header before the request starts. Callers then run
 * either Download, a simple coroutine that watches for stalled progress, or WaitAPIResponse, a
 * state machine that polls the request, unzips and parses the body on a worker thread, checks an
 * optional DATA-CHECKSUM header on a second thread, and shows retry dialogs. Results come back
 * through jsonData, text and the error fields, and retryWWW rebuilds the request in place for each
 * new attempt.
 */
using Ionic.Zlib;
using MiniJSON;
using SmartBeat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Dispose releases the wrapped WWW; the finalizer path only marks the instance disposed and leaves
/// _www alone.
/// </summary>
public class WebClient : System.IDisposable
{
	/// <summary>
	/// A single comparer instance is shared by every createSignature call to sort parameters.
	/// </summary>
	private static WebClient.SignParamComp s_sortSignParamCompInst = new WebClient.SignParamComp();

	/// <summary>
	/// Seconds the request may go without any change in progress before it counts as timed out;
	/// WaitAPIResponse copies this value and adds one second after each user retry.
	/// </summary>
	private float TIMEOUT_TIME = 30f;

	public float progress;

	private WWW _www;

	private WWWForm _form;

	private string _decodedText;

	private string _sid;

	private bool disposed;

	private bool _bTimeout;

	/// <summary>
	/// Holds the parsed response, written by the zip worker thread; setAPIResponseError replaces it
	/// with a bare {"res": code} object whenever the code is nonzero.
	/// </summary>
	public object jsonData;

	/// <summary>
	/// Each worker is asserted to be null before it is created and is reset to null once it has
	/// finished, so only one of each runs per request.
	/// </summary>
	private Thread zipWorker;

	private Thread sumWorker;

	/// <summary>
	/// Comes from the ErrorRetry argument; a negative value is treated as unlimited (int.MaxValue)
	/// in WaitAPIResponse.
	/// </summary>
	private int _retryNum;

	/// <summary>
	/// Counts the -2001 replies still allowed; WaitAPIResponse resets it to 2 at the start of each
	/// call.
	/// </summary>
	private int _processingRetry;

	private float PROCESSING_WAITTIME = 10f;

	private DP_RESULT _APIResult;

	private int _ErrorCode;

	private string _ErrorDesc;

	private string _ErrorMsg;

	private float RELOGIN_WAITTIME = 2f;

	private string _CustomErrorMsg;

	/// <summary>
	/// These four fields hold diagnostic sizes: -2 means not yet measured in this pass, -1 means
	/// absent. They are attached to the error report when decoding fails.
	/// </summary>
	private int _ER_size0 = -1;

	private int _ER_size1 = -1;

	private int _ER_size2 = -1;

	private int _ER_size3 = -1;

	public string error
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.error;
		}
	}

	public Dictionary<string, string> responseHeaders
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.responseHeaders;
		}
	}

	public string data
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.text;
		}
	}

	public byte[] bytes
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.bytes;
		}
	}

	public int size
	{
		get
		{
			if (this._www == null)
			{
				return 0;
			}
			return this._www.size;
		}
	}

	/// <summary>
	/// Returns the decoded (possibly gunzipped) body first and falls back to the raw WWW text, or
	/// to an empty string when there is no request.
	/// </summary>
	public string text
	{
		get
		{
			if (this._decodedText != null)
			{
				return this._decodedText;
			}
			if (this._www == null)
			{
				return string.Empty;
			}
			return this._www.text;
		}
	}

	public Texture2D texture
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.texture;
		}
	}

	public AudioClip audioClip
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.audioClip;
		}
	}

	public bool isDone
	{
		get
		{
			if (this._www == null)
			{
				return false;
			}
			return this._www.isDone;
		}
	}

	public float uploadProgress
	{
		get
		{
			if (this._www == null)
			{
				return (float)0;
			}
			return this._www.uploadProgress;
		}
	}

	public string url
	{
		get
		{
			if (this._www == null)
			{
				return null;
			}
			return this._www.url;
		}
	}

	/// <summary>
	/// Builds a GET request with no form or custom headers; WWW starts the download as soon as it
	/// is constructed.
	/// </summary>
	public WebClient(string host, string path)
	{
		this._www = new WWW(host + path);
		this._form = null;
		this.progress = (float)0;
		this._bTimeout = false;
		this._decodedText = null;
	}

	/// <summary>
	/// Builds a signed POST request. The "nature" field is added before the "nat" header is
	/// computed, so the header signature also covers the nature field as well as the timestamp.
	/// </summary>
	public WebClient(string host, string path, WWWForm form)
	{
		if (form == null)
		{
			form = new WWWForm();
		}
		form.AddField("nature", this.createSignature(path, form, false));
		Dictionary<string, string> headers = form.headers;
		// "INVALID" is sent as the sid when no session exists yet.
		string str = (DataManager.session == null ? "INVALID" : DataManager.session.getSID());
		headers["Accept-Encoding"] = "identity";
		headers["AppVersion"] = AppInit.appVersion;
		headers["Cookie"] = string.Concat("sid=", str);
		headers["Platform"] = ApolloUtil.PlatformID.ToString();
		headers["Device"] = ApolloUtil.DeviceID.ToString();
		headers["user-agent"] = AppInit.userAgent;
		headers["nat"] = this.createSignature(string.Concat(host, path), form, true);
		this._form = form;
		this._www = new WWW(string.Concat(host, path), this._form.data, headers);
		this.progress = (float)0;
		this._bTimeout = false;
		this._decodedText = null;
	}

	public void Dispose()
	{
		// The finalizer is suppressed first, so Dispose(false) never runs for an object that was
		// disposed explicitly.
		System.GC.SuppressFinalize(this);
		this.Dispose(true);
	}

	~WebClient()
	{
		this.Dispose(false);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!this.disposed)
		{
			this.disposed = true;
			if (disposing)
			{
				this._www.Dispose();
				this._www = null;
			}
		}
	}

	protected void ThrowExceptionIfDisposed()
	{
		if (this.disposed)
		{
			throw new System.ObjectDisposedException(base.GetType().FullName);
		}
	}

	private void InitializeDisposeFinalizePattern()
	{
		this.disposed = false;
	}

	/// <summary>
	/// Builds the signing string. It takes the query after '?', appends the ASCII form body, splits
	/// on '&amp;', keeps key=value pieces, drops timestamp unless withTimeStamp is set, sorts,
	/// joins with '&amp;' and hands the result to the native plugin. Example:
	/// "/a?b=2&amp;timestamp=9" with form "a=1" and no timestamp gives "a=1&amp;b=2".
	/// </summary>
	private string createSignature(string path, WWWForm form, bool withTimeStamp)
	{
		string[] strArrays = path.Split(new char[] { '?' });
		string empty = (strArrays.Length > 1 ? strArrays[1] : string.Empty);
		string str = (new ASCIIEncoding()).GetString(form.data);
		string[] strArrays1 = (empty + (str == string.Empty ? string.Empty : "&" + str)).Split(new char[] { '&' });
		if ((int)strArrays1.Length <= 0)
		{
			return string.Empty;
		}
		int num = 0;
		WebClient.SignParam[] signParamArray = new WebClient.SignParam[(int)strArrays1.Length];
		string[] strArrays2 = strArrays1;
		for (int i = 0; i < (int)strArrays2.Length; i++)
		{
			string str2 = strArrays2[i];
			WebClient.SignParam signParam = new WebClient.SignParam();
			string[] strArrays3 = str2.Split(new char[] { '=' });
			// Pieces without '=' are not added. Only the text between the first and second '='
			// becomes the value.
			if ((int)strArrays3.Length >= 2)
			{
				signParam.key = strArrays3[0];
				signParam.val = strArrays3[1];
				if (withTimeStamp || !(signParam.key == "timestamp"))
				{
					int num1 = num;
					num = num1 + 1;
					signParamArray[num1] = signParam;
				}
				else
				{
					Array.Resize<WebClient.SignParam>(ref signParamArray, (int)strArrays1.Length - 1);
				}
			}
		}
		// Ordinal sorting makes the signed string independent of the order in which fields were
		// added.
		Array.Sort<WebClient.SignParam>(signParamArray, WebClient.s_sortSignParamCompInst);
		string empty1 = string.Empty;
		for (int j = 0; j < (int)signParamArray.Length; j++)
		{
			WebClient.SignParam signParam1 = signParamArray[j];
			string str3 = signParam1.key + "=" + signParam1.val;
			if (j > 0)
			{
				empty1 += "&";
			}
			empty1 = empty1 + str3;
		}
		string retString = NativePlugin.makeWebClientString(empty1);
		return retString;
	}

	/// <summary>
	/// Polls once per frame until the request finishes or fails. When the network is offline, or
	/// progress stays the same for more than TIMEOUT_TIME seconds of frame time, it sets _bTimeout
	/// and stops. Any change in progress resets the stall timer.
	/// </summary>
	public IEnumerator Download()
	{
		float time = (float)0;
		while (!this._www.isDone && !this._www.hasError())
		{

			if (!NativePlugin.IsConnectNetwork())
			{
				this._bTimeout = true;
				yield break;
			}
			else if (this.progress != this._www.progress)
			{
                progress = _www.progress;
                time = (float)0;
			}
			else
			{
                time = time + Time.deltaTime;
                if (time > TIMEOUT_TIME)
                {
                    _bTimeout = true;
                    yield break;
                }
			}
            yield return null;
		}
		// On success the body is decoded once here, and the text property then returns that
		// decoded text.
		if (!this._www.hasError())
		{
			this._decodedText = WebClient.getResponseText(this._www);
		}
	}

	/// <summary>
	/// A timeout is reported ahead of any WWW error, and every other WWW error is reported as
	/// ERR_NOT_FOUND.
	/// </summary>
	public DP_RESULT getLastError()
	{
		if (this._bTimeout)
		{
			return DP_RESULT.ERR_TIMEOUT;
		}
		if (!this._www.hasError())
		{
			return DP_RESULT.OK;
		}
		return DP_RESULT.ERR_NOT_FOUND;
	}

	/// <summary>
	/// When GZip.check yields bytes, they are decompressed as UTF-8. A decompression exception is
	/// logged and returns null, and a null decompression result falls back to the raw WWW text.
	/// </summary>
	public static string getResponseText(WWW www)
	{
		string str;
		if (www.hasError())
		{
			return null;
		}
		byte[] numArray = GZip.check(www);
		if (numArray != null)
		{
			byte[] numArray1 = null;
			try
			{
				numArray1 = GZipStream.UncompressBuffer(numArray);
			}
			catch (Exception exception)
			{
				DebugUtils.LogError(string.Concat("WebClient.getResponseText() Exception: ", exception.ToString()));
				return null;
			}
			if (numArray1 != null)
			{
				string str1 = Encoding.UTF8.GetString(numArray1);
				return str1;
			}
		}
		str = www.text;
		return str;
	}

	public static void addTimeCount(ref string url, bool isGet)
	{
		if (url.Contains("file://"))
		{
			return;
		}
		int length = url.Length - 1;
		int num = url.LastIndexOf('&', length);
		int num1 = url.LastIndexOf('?', length);
		if (num1 == -1)
		{
			url = string.Concat(url, "?");
		}
		else if (length != num)
		{
			url = string.Concat(url, "&");
		}
		// cnt is the number of milliseconds since DataManager.unixEpoch by the local clock,
		// written in hexadecimal; timestamp uses the server clock instead.
		string str = Convert.ToString((DateTime.UtcNow.Ticks - DataManager.unixEpoch.Ticks) / (long)10000, 16);
		url = string.Concat(url, "cnt=", str);
		url = string.Concat(url, "&timestamp=", DataManager.getServerTimeMsec().ToString());
	}

	public bool hasError()
	{
		return this._www.hasError();
	}

	public static WebClient Get(string host, string url, ErrorRetry retryNum)
	{
		WebClient.addTimeCount(ref url, true);
		return new WebClient(host, url)
		{
			_retryNum = (int)retryNum
		};
	}

	/// <summary>
	/// Records the current SID so that WaitAPIResponse can tell, on a res of 1, whether the session
	/// has changed since this request was made.
	/// </summary>
	public static WebClient Post(string host, string url, WWWForm form, ErrorRetry retryNum)
	{
		WebClient.addTimeCount(ref url, false);
		return new WebClient(host, url, form)
		{
			_sid = DataManager.session.getSID(),
			_retryNum = (int)retryNum
		};
	}

	public void SetCustomErrorMessage(string msg)
	{
		this._CustomErrorMsg = msg;
	}

	private void retryWWW(string url)
	{
		this.progress = (float)0;
		this._decodedText = null;
		this._bTimeout = false;
		this._www = null;
		url = System.Text.RegularExpressions.Regex.Replace(url, "timestamp?=[0-9]+", "timestamp=" + DataManager.getServerTimeMsec().ToString());
		if (this._form == null)
		{
			this._www = new WWW(url);
		}
		else
		{
			Dictionary<string, string> headers = this._form.headers;
			string str = (DataManager.session == null ? "INVALID" : DataManager.session.getSID());
			headers["Accept-Encoding"] = "identity";
			headers["AppVersion"] = AppInit.appVersion;
			headers["Cookie"] = string.Concat("sid=", str);
			headers["Platform"] = ApolloUtil.PlatformID.ToString();
			headers["Device"] = ApolloUtil.DeviceID.ToString();
			headers["user-agent"] = AppInit.userAgent;
			headers["nat"] = this.createSignature(url, this._form, true);
			this._www = new WWW(url, this._form.data, headers);
			return;
		}
	}

	/// <summary>
	/// Returns true for the four codes that force a return to the title screen. For each one it
	/// stores a default message, but keeps any message already present, such as text sent by the
	/// server.
	/// </summary>
	public static bool isServerError(DP_RESULT result)
	{
		switch (result)
		{
			case DP_RESULT.ERR_API_INVALID_VERSION:
			{
				if (string.IsNullOrEmpty(AppInit.serverErrorMsg))
				{
					AppInit.serverErrorMsg = string.Concat("アプリが更新されています。\n", AppInit.StoreName, "でバージョンアップしてください。");
				}
				return true;
			}
			case DP_RESULT.ERR_API_MAINTENANCE:
			{
				if (string.IsNullOrEmpty(AppInit.serverErrorMsg))
				{
					AppInit.serverErrorMsg = "大変申し訳ございません。\nただいまサーバメンテナンス中です。\nタイトル画面へ戻ります。";
				}
				return true;
			}
			case DP_RESULT.ERR_API_INVALID_SESSION:
			{
				if (string.IsNullOrEmpty(AppInit.serverErrorMsg))
				{
					AppInit.serverErrorMsg = "サーバセッションエラーが発生しました。\nゲームを中断してタイトルに戻ります。";
				}
				return true;
			}
			case DP_RESULT.ERR_USER_BAN:
			{
				if (AppInit.serverErrorMsg == string.Empty)
				{
					AppInit.serverErrorMsg = "現在ログイン頂いているプレイヤーＩＤは\n利用規約に基づき、ゲームのご利用を\n停止させていただいております";
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True only for codes -99 through -91, the range in which the server supplies its own dialog
	/// text.
	/// </summary>
	public static bool isServerMessage(int res)
	{
		if (-90 > res && -100 < res)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True for codes -99 through -1, and for -2001, which WaitAPIResponse treats as a
	/// busy-processing reply.
	/// </summary>
	private bool isResponseError(int res)
	{
		if (-100 < res && res < 0)
		{
			return true;
		}
		if (res == -2001)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs a state machine driven by step, yielding at least twice per pass. GetWWW polls,
	/// CheckResponse through CheckResponse5 decode, validate and act on the res code, and the
	/// dialog steps either loop back to GetWWW through retryWWW or end at Done. On the success path
	/// the coroutine returns from inside CheckResponse5; it also exits early through an exception
	/// for fatal codes when processException is set.
	/// </summary>
	public IEnumerator WaitAPIResponse(bool processException)
	{
		float wwwTimeout = this.TIMEOUT_TIME;
		string FatalErrorMsg = "[D61900]復旧できない通信エラーが発生しました[-]\n\nゲームを終了して、タイトルに戻ります";
		int retryNum = this._retryNum;
		if (retryNum < 0)
		{
			retryNum = 2147483647;
		}
		this._processingRetry = 2;
		int response = 0;
		bool sumError = false;
		float downElapse = (float)0;
		DownloadStep step = DownloadStep.GetWWW;
		DialogChoice _dlgChoice = DialogChoice.WAIT;
		Dictionary<string, object> result = null;
		byte[] www_byte = null;
		string serverSum = null;
		while (step != DownloadStep.Done)
		{
			yield return null;
			switch (step)
			{
				case DownloadStep.GetWWW:
				{
					// Fills in default error fields so that a failure before any reply still has a
					// message to display.
					this._APIResult = DP_RESULT.ERR_UNKNOWN;
					this._ErrorCode = (int)this._APIResult;
					this._ErrorDesc = "Unknown Error";
					this._ErrorMsg = "[D61900]サーバとの通信に失敗しました[-]\n\n電波状況を確認し、改善されない場合は\nサーバが混み合っている可能性があります。\n時間をあけて再度お試しください。";
					downElapse = (float)0;
					// The break statements leave only this do-while. Going offline leads to the
					// error dialog, and a stall leads to the timeout dialog.
					do
					{
						if (!NativePlugin.IsConnectNetwork())
						{
							setAPIResponseError(DP_RESULT.ERR_NETWORK_OFFLINE, null);
							step = DownloadStep.ResponseErrDialog;
							_dlgChoice = DialogChoice.WAIT;
							break;
						}
						if (this.progress != this._www.progress)
						{
							progress = _www.progress;
							downElapse = (float)0;
						}
						else
						{
							downElapse = downElapse + Time.deltaTime;
							if (downElapse > wwwTimeout)
							{
								step = DownloadStep.TimeoutDialog;
								break;
							}
						}
						yield return null;
					}
					while (!this._www.isDone && !this._www.hasError());
					// The step moves to CheckResponse only when the request finished and neither
					// dialog step was chosen in the loop.
					if (this._www.isDone && step == DownloadStep.GetWWW)
					{
						step = DownloadStep.CheckResponse;
					}
					break;
				}
				case DownloadStep.TimeoutDialog:
				{
					setAPIResponseError(DP_RESULT.ERR_TIMEOUT, null);
					step = DownloadStep.WaitDialog;
					_dlgChoice = DialogChoice.WAIT;
					// With retryNum at 0 the request gives up without a dialog. With 1, the dialog
					// offers retry or give up; when the user gives up and a custom message is set,
					// a confirmation follows whose first button means give up. Larger values count
					// down through retry-only dialogs, so 3 shows two forced retries and then the
					// choice.
					if (retryNum == 0)
					{
						_dlgChoice = DialogChoice.NO;
					}
					else if (retryNum == 1)
					{
						SequenceManager.SetErrorWindow(delegate(bool ret)
						{
							if (!ret && _CustomErrorMsg != null)
							{
								SequenceManager.SetErrorWindow(delegate(bool r2)
								{
									_dlgChoice = (r2 ? DialogChoice.NO : DialogChoice.YES);
								}, _CustomErrorMsg, "はい", "いいえ");
							}
							else
							{
								_dlgChoice = (ret ? DialogChoice.YES : DialogChoice.NO);
							}
						}, this._ErrorMsg + this._ErrorDesc, "リトライ", "あきらめる");
					}
					else
					{
						retryNum--;
						SequenceManager.SetErrorWindow(delegate(bool ret)
						{
							_dlgChoice = DialogChoice.YES;
						}, this._ErrorMsg + this._ErrorDesc, "リトライ", null);
					}
					break;
				}
				case DownloadStep.CheckResponse:
				{
					if (this._www.hasError())
					{
						SmartBeat.SmartBeat.addExtraData("ErrorURL", this._www.url);
						DebugUtils.LogError("WWW Error:" + this._www.error);
						SmartBeat.SmartBeat.addExtraData("ErrorURL", null);
						setAPIResponseError(DP_RESULT.ERR_NOT_FOUND, this._www.error);
						step = DownloadStep.ResponseErrDialog;
						break;
					}
					// Gzip bodies are decompressed on the worker. Plain bodies are read here on
					// the main thread, so the worker only uses captured bytes and fields.
					this._ER_size0 = -2;
					this._ER_size1 = -2;
					this._ER_size2 = -2;
					this._ER_size3 = -2;
					www_byte = GZip.check(this._www);
					this._decodedText = null;
					if (www_byte != null)
					{
						this._ER_size0 = www_byte.Length;
					}
					else
					{
						this._ER_size0 = -1;
						this._decodedText = this._www.text;
						this._ER_size3 = (this._decodedText == null ? -1 : this._decodedText.Length);
					}
					DebugUtils.Assert(zipWorker == null, "worker1 val MustBe null");
					// Decompresses the body when needed and deserializes the JSON into jsonData.
					// Exceptions are logged and not rethrown, so a failed decode shows up as a
					// null jsonData in CheckResponse3.
					zipWorker = new Thread(delegate()
					{
						try
						{
							if (_decodedText == null)
							{
								byte[] unzipped = GZipStream.UncompressBuffer(www_byte);
								if (unzipped != null)
								{
									_ER_size1 = unzipped.Length;
									_decodedText = Encoding.UTF8.GetString(unzipped);
									_ER_size2 = (_decodedText == null ? -1 : _decodedText.Length);
								}
								else
								{
									_ER_size1 = -1;
								}
							}
							jsonData = Json.Deserialize(_decodedText);
						}
						catch (Exception e)
						{
							DebugUtils.LogError("Exception message:" + e.Message + "\n stack:" + e.StackTrace);
						}
					});
					this.zipWorker.Start();
					Thread.Sleep(0);
					step = DownloadStep.CheckResponse2;
					break;
				}
				// Checked once per pass of the state machine until the worker thread exits.
				case DownloadStep.CheckResponse2:
				{
					if (!this.zipWorker.IsAlive)
					{
						zipWorker = null;
						step = DownloadStep.CheckResponse3;
					}
					break;
				}
				case DownloadStep.CheckResponse3:
				{
					// The sizes are attached as extra SmartBeat data only while the error is
					// logged, then cleared so they do not stick to later reports.
					if (this.jsonData == null)
					{
						SmartBeat.SmartBeat.addExtraData("ERR-7_URL", this._www.url);
						SmartBeat.SmartBeat.addExtraData("ERR-7_STEP", step.ToString());
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE0", this._ER_size0.ToString());
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE1", this._ER_size1.ToString());
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE2", this._ER_size2.ToString());
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE3", this._ER_size3.ToString());
						DebugUtils.LogError("Data DecodeError.");
						SmartBeat.SmartBeat.addExtraData("ERR-7_URL", null);
						SmartBeat.SmartBeat.addExtraData("ERR-7_STEP", null);
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE0", null);
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE1", null);
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE2", null);
						SmartBeat.SmartBeat.addExtraData("ERR-7_SIZE3", null);
						setAPIResponseError(DP_RESULT.ERR_INVALID_RESPONSE, "レスポンス不正");
						step = DownloadStep.ResponseErrDialog;
						break;
					}
					// result keeps the full server dictionary even after setAPIResponseError
					// replaces jsonData with the bare res object.
					result = this.jsonData as Dictionary<string, object>;
					if (!result.ContainsKey("res"))
					{
						setAPIResponseError(DP_RESULT.ERR_RESULT_MISSING, "リザルトコード不正");
						step = DownloadStep.ResponseErrDialog;
						break;
					}
					if (result.ContainsKey("aVer"))
					{
						string ver = result["aVer"].ToString();
						// A server app version that differs from AppInit.appVersion only sets a
						// flag; the flag is acted on in CheckResponse5.
						if (ver != AppInit.appVersion)
						{
							AppInit.needSoftUpdate = true;
						}
					}
					response = (int)result["res"];
					string errMsg = result.ContainsKey("msg") ? result["msg"].ToString() : "Unknown Error";
					// For a nonzero res this replaces jsonData, so callers see only {"res": code}.
					// For 0, only _ErrorCode changes.
					setAPIResponseError((DP_RESULT)response, errMsg);
					// The checksum check is optional and is skipped when the header is missing.
					if (!_www.responseHeaders.ContainsKey("DATA-CHECKSUM"))
					{
						step = DownloadStep.CheckResponse5;
						break;
					}
					sumError = false;
					serverSum = this._www.responseHeaders["DATA-CHECKSUM"];
					DebugUtils.Assert(sumWorker == null, "worker2 val MustBe null");
					// Compares the server checksum with the decoded text through the native
					// plugin. A mismatch records ERR_API_BAD_CHECKSUM and sends the flow to the
					// error dialog once the thread ends.
					sumWorker = new Thread(delegate()
					{
						try
						{
							if (!NativePlugin.CheckHashM(serverSum, _decodedText))
							{
								setAPIResponseError(DP_RESULT.ERR_API_BAD_CHECKSUM, "データSUM不正");
								sumError = true;
							}
						}
						catch (Exception e)
						{
							DebugUtils.LogError("Exception message:" + e.Message + "\n stack:" + e.StackTrace);
						}
					});
					this.sumWorker.Start();
					Thread.Sleep(0);
					step = DownloadStep.CheckResponse4;
					break;
				}
				case DownloadStep.CheckResponse4:
				{
					if (!this.sumWorker.IsAlive)
					{
						step = (sumError ? DownloadStep.ResponseErrDialog : DownloadStep.CheckResponse5);
						sumWorker = null;
					}
					break;
				}
				case DownloadStep.CheckResponse5:
				{
					// For res 1, while a login is running or the SID has changed since Post, it
					// waits in RELOGIN_WAITTIME steps until login has finished with a new SID. It
					// then stores that SID and resends to the current request's URL.
					if (response == 1)
					{
						if (ServerProvider.onLogin || DataManager.session.getSID() != this._sid)
						{
							while (true)
							{
								yield return new WaitForSeconds(RELOGIN_WAITTIME);
								if (!ServerProvider.onLogin && DataManager.session.getSID() != this._sid)
								{
									this._sid = DataManager.session.getSID();
									break;
								}
							}
							retryWWW(url);
							step = DownloadStep.GetWWW;
							break;
						}
					}
					int nowServerTime = 0;
					// mVer may carry the server time, which is used by codes 9 and 10, and a
					// reload value passed to the forced-relogin check.
					if (result.ContainsKey("mVer"))
					{
						Dictionary<string, object> dictionarys = result["mVer"] as Dictionary<string, object>;
						if (dictionarys.ContainsKey("servertime"))
						{
							nowServerTime = int.Parse(dictionarys["servertime"].ToString());
						}
						if (dictionarys.ContainsKey("reload"))
						{
							DataManager.accessor.provider.CheckForceRelogin(int.Parse(dictionarys["reload"].ToString()));
						}
					}
					// Codes 5, 6 and 107, or a pending soft update, store the server's text as the
					// title-screen message; the isServerError check below may then abort.
					if (response == 5 || response == 6 || response == 107 || AppInit.needSoftUpdate)
					{
						if (result.ContainsKey("text"))
						{
							AppInit.serverErrorMsg = result["text"].ToString();
						}
					}
					else if (response == 9)
					{
						if (nowServerTime > 0)
						{
							DataManager.setServerTime(nowServerTime);
							retryWWW(url);
							step = DownloadStep.GetWWW;
							break;
						}
					}
					else if (response == 10)
					{
						if (nowServerTime > 0)
						{
							DataManager.setServerTime(nowServerTime);
							jsonData = Json.Deserialize(" { \"res\" : " + 10 + "} ");
							step = DownloadStep.Done;
							break;
						}
					}
					else
					{
						// For codes -99 to -91, the server's text replaces the dialog message.
						if (isServerMessage(response))
						{
							if (result.ContainsKey("text"))
							{
								this._ErrorMsg = result["text"].ToString();
							}
							step = DownloadStep.ResponseErrDialog;
							break;
						}
						if (isResponseError(response))
						{
							// A -2001 reply waits PROCESSING_WAITTIME seconds before the dialog.
							// The counter goes 2 to 1 to 0, so the third -2001 drops it to -1, and
							// after a 2-second wait the coroutine throws ReturnToTitle.
							if (response == -2001)
							{
								this._processingRetry = this._processingRetry - 1;
								if (this._processingRetry < 0)
								{
									yield return new WaitForSeconds(2f);
									AppInit.serverErrorMsg = FatalErrorMsg + this._ErrorDesc;
									throw new Exception("ReturnToTitle");
								}
								yield return new WaitForSeconds(this.PROCESSING_WAITTIME);
							}
							step = DownloadStep.ResponseErrDialog;
							break;
						}
						// Only with processException set, -3101 and any code below -100 end the
						// coroutine by throwing ReturnToTitle with a fatal message.
						if (processException)
						{
							if (response == -3101)
							{
								string str = "ユーザー情報が更新されているため\nゲームを終了して、タイトルに戻ります";
								AppInit.serverErrorMsg = str + this._ErrorDesc;
								throw new Exception("ReturnToTitle");
							}
							if (response < -100)
							{
								AppInit.serverErrorMsg = FatalErrorMsg + this._ErrorDesc;
								throw new Exception("ReturnToTitle");
							}
						}
					}
					if (processException && WebClient.isServerError((DP_RESULT)response))
					{
						throw new Exception("ReturnToTitle");
					}
					// A completed reply ends the coroutine here rather than through Done.
					yield break;
				}
				case DownloadStep.ResponseErrDialog:
				{
					// Follows the same retry and give-up rules as the timeout dialog, using the
					// error already recorded by the failing step.
					step = DownloadStep.WaitDialog;
					_dlgChoice = DialogChoice.WAIT;
					if (retryNum == 0)
					{
						_dlgChoice = DialogChoice.NO;
					}
					else if (retryNum == 1)
					{
						SequenceManager.SetErrorWindow(delegate(bool ret)
						{
							if (!ret && _CustomErrorMsg != null)
							{
								SequenceManager.SetErrorWindow(delegate(bool r2)
								{
									_dlgChoice = (r2 ? DialogChoice.NO : DialogChoice.YES);
								}, _CustomErrorMsg, "はい", "いいえ");
							}
							else
							{
								_dlgChoice = (ret ? DialogChoice.YES : DialogChoice.NO);
							}
						}, this._ErrorMsg + this._ErrorDesc, "リトライ", "あきらめる");
					}
					else
					{
						retryNum--;
						SequenceManager.SetErrorWindow(delegate(bool ret)
						{
							_dlgChoice = DialogChoice.YES;
						}, this._ErrorMsg + this._ErrorDesc, "リトライ", null);
					}
					break;
				}
				case DownloadStep.WaitDialog:
				{
					// WAIT keeps polling each pass. YES adds a second to the stall timeout and
					// resends. NO ends the coroutine, leaving jsonData as the {"res": code} object
					// of the last error.
					if (_dlgChoice == DialogChoice.WAIT)
					{
					}
					else if (_dlgChoice == DialogChoice.YES)
					{
						wwwTimeout++;
						retryWWW(url);
						step = DownloadStep.GetWWW;
					}
					else
					{
						step = DownloadStep.Done;
					}
					break;
				}
			}
			yield return null;
		}
		yield break;
    }

	/// <summary>
	/// A zero code only updates _ErrorCode. Any other code stores the result, sets _ErrorDesc, and
	/// replaces jsonData; for example, -95 gives "\n(Err:-95)" and {"res": -95}.
	/// </summary>
	private void setAPIResponseError(DP_RESULT ret, string msg)
	{
		this._ErrorCode = (int)ret;
		if (this._ErrorCode == 0)
		{
			return;
		}
		this._APIResult = ret;
		string str = (msg != null ? msg : this._APIResult.ToString());
		this._ErrorDesc = string.Concat("\n(Err:", this._ErrorCode, ")");
		this.jsonData = Json.Deserialize(" { \"res\" : " + (int)this._APIResult + "} ");
	}

	/// <summary>
	/// Set by the dialog callbacks and polled in WaitDialog; WAIT means no answer has been given
	/// yet.
	/// </summary>
	private enum DialogChoice
	{
		WAIT,
		YES,
		NO
	}

	/// <summary>
	/// States of WaitAPIResponse, which are not run in declaration order; the dialog steps can loop
	/// back to GetWWW.
	/// </summary>
	private enum DownloadStep
	{
		GetWWW,
		TimeoutDialog,
		CheckResponse,
		CheckResponse2,
		CheckResponse3,
		CheckResponse4,
		CheckResponse5,
		ResponseErrDialog,
		WaitDialog,
		Done
	}

	/// <summary>
	/// Holds one key=value pair taken from the query or form body for signing.
	/// </summary>
	private class SignParam
	{
		public string key;

		public string val;

		public SignParam()
		{
		}
	}

	private class SignParamComp : IComparer<WebClient.SignParam>
	{
		public SignParamComp()
		{
		}

		/// <summary>
		/// Orders pairs ordinally by key, so that pairs with the same key are ordered by their
		/// value.
		/// </summary>
		public int Compare(WebClient.SignParam a, WebClient.SignParam b)
		{
			if (!(a.key == b.key))
			{
				return string.CompareOrdinal(a.key, b.key);
			}
			return string.CompareOrdinal(a.val, b.val);
		}
	}
}
