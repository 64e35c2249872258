using System;
using UnityEngine;

/// <summary>
/// The game's sequence switcher, one for the whole game and kept across scene loads. A sequence is
/// a scene: ChangeSequence fades out through the LoadingTransition, loads the next sequence's scene
/// by name and fades back in once the new sequence says it is ready (FadeWait) or at once (Fade).
/// It also fronts the loading icons, the error window and the Android back key.
/// </summary>
public class SequenceManager : MonoBehaviour
{
	private static SequenceManager _inst = null;

	public LoadingTransition _transition;

	private string _currentName = string.Empty;

	private string _lastName = string.Empty;

	private bool _finished = true;

	private bool _androidBackEnable = true;

	public static void CreateInstance()
	{
		if (_inst)
		{
			return;
		}
		GameObject go = new GameObject("SequenceManager");
		DontDestroyOnLoad(go);
		_inst = go.AddComponent<SequenceManager>();
	}

	private void Awake()
	{
		GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/System/LoadingTransition") as GameObject);
		_transition = obj.GetComponent<LoadingTransition>();
	}

	/// <summary>
	/// With TransitionType.None the scene is loaded at once; otherwise it is loaded when the fade
	/// has covered the screen. The sequence left becomes the last sequence.
	/// </summary>
	public static void ChangeSequence(string name, TransitionType type = TransitionType.Fade)
	{
		// A sequence may ask every frame until the change takes over: the repeats are ignored.
		if (name == _inst._currentName && GetTransitionState() != LoadingTransition.TransitionState.Max)
		{
			return;
		}
		_inst._lastName = _inst._currentName;
		_inst._currentName = name;
		_inst._androidBackEnable = true;
		if (type == TransitionType.None)
		{
			Application.LoadLevel(name);
			return;
		}
		StartTransition(type, delegate
		{
			Application.LoadLevel(name);
		});
	}

	public static string GetLastSequenceName()
	{
		return _inst._lastName;
	}

	/// <summary>
	/// A FadeWait transition stays covered until FinishTransition is called.
	/// </summary>
	public static void StartTransition(TransitionType type, Action act)
	{
		_inst._finished = false;
		_inst._transition.ShowTransition(type, act);
	}

	public static void FinishTransition()
	{
		_inst._finished = true;
	}

	public static bool IsFinishTransition(TransitionType type)
	{
		return type != TransitionType.FadeWait || _inst._finished;
	}

	public static LoadingTransition.TransitionState GetTransitionState()
	{
		return _inst._transition.GetTransitionState();
	}

	public static void ShowProgressIcon(bool show)
	{
		_inst._transition.ShowConnecting(show, true);
	}

	public static void ShowProgressIconNonBlock(bool show)
	{
		_inst._transition.ShowConnecting(show, false);
	}

	public static void ShowLoadingIcon(bool show)
	{
		_inst._transition.ShowLoading(show);
	}

	public static void ShowOSProgressIcon(bool show)
	{
		_inst._transition.ShowLoading(show);
	}

	public static void ShowTouchPlease(bool show)
	{
		_inst._transition.ShowTouchPlease(show);
	}

	public static void EnableInput(bool enable)
	{
		_inst._transition.EnableInput(enable);
	}

	public static void SetErrorWindow(Action<bool> callback, string message, string okButton = "OK", string cancelButton = null)
	{
		SystemWindow.SetErrorWindow(callback, message, okButton, cancelButton);
	}

	public static bool IsTutorial()
	{
		return TutorialManager.IsTutorial();
	}

	/// <summary>
	/// The back key counts until a handler turns it off with SetAndroidBack(false); the next
	/// sequence takes it again.
	/// </summary>
	public static bool IsAndroidBack()
	{
		return _inst._androidBackEnable && Input.GetKeyDown(KeyCode.Escape);
	}

	public static void SetAndroidBack(bool enable)
	{
		_inst._androidBackEnable = enable;
	}

	/// <summary>
	/// Input is blocked while a transition runs or a system window is open.
	/// </summary>
	public static bool GetBlockFlag()
	{
		return GetTransitionState() != LoadingTransition.TransitionState.Max || SystemWindow.isWindowExist;
	}
}
