using System;
using UnityEngine;

/// <summary>
/// The game's boot object, on the first scene: it makes the singletons that the sequences lean on
/// (DataManager with its accessor, the sound players, the sequence switcher), catches the
/// exceptions that the game throws to give up ("ReturnToTitle") and opens the title sequence.
/// </summary>
public class AppInit : MonoBehaviour
{
	public static string relVersion = "1.0.0";

	public static string appVersion = "1.0.0";

	public static string StoreName = "Google Play";

	public static string StoreURL = "market://details?id=" + Application.bundleIdentifier;

	public static bool needSoftUpdate = false;

	public static string serverErrorMsg = string.Empty;

	public static string userAgent = "Android (" + SystemInfo.deviceModel + ") App/" + appVersion;

	public static string logMsg = string.Empty;

	public static string stackMsg = string.Empty;

	public PanelDorbetorLogo _panelLogo;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Application.RegisterLogCallback(HandleLog);
	}

	/// <summary>
	/// The opening logo runs first; it calls back DoneFadeLogo and then SetFinishLogo.
	/// </summary>
	private void Start()
	{
		if (_panelLogo == null)
		{
			GameObject logo = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_DorbetorLogo") as GameObject);
			_panelLogo = logo.GetComponent<PanelDorbetorLogo>();
		}
		_panelLogo._appInit = this;
	}

	/// <summary>
	/// While the logo stays on screen the singletons are made.
	/// </summary>
	public void DoneFadeLogo()
	{
		DataManager.CreateInstance();
		SequenceManager.CreateInstance();
	}

	public void SetFinishLogo()
	{
		Destroy(_panelLogo.gameObject);
		SequenceManager.ChangeSequence("Title", TransitionType.Fade);
	}

	/// <summary>
	/// An exception is kept for the exception screen; one thrown to give up leaves for the title,
	/// where serverErrorMsg is shown.
	/// </summary>
	private static void HandleLog(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception)
		{
			return;
		}
		logMsg = condition;
		stackMsg = stackTrace;
		if (condition.Contains("ReturnToTitle"))
		{
			SequenceManager.ChangeSequence("Title", TransitionType.Fade);
		}
	}

	public static void CleanupMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
