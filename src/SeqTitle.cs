/*
 * Runs the title screen as a frame-driven state machine. Update advances a single _mode value, and
 * button handlers, dialog callbacks, login and data callbacks move it forward. The main path goes
 * from the entry screen through the optional agreement or account-transfer panel, then login,
 * settings download, user data, optional reward check, sound, tips and story loading, and finally
 * a sequence change. A side branch from the entry screen confirms a cache clear and runs it on a
 * worker thread, polling for the end. Start also wipes cached files when the stored version hash
 * changes, and ClearPlayerPref drops per-device preferences after an account transfer or a new
 * account.
 */
using SmartBeat;
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public class SeqTitle : MonoBehaviour
{
	/// <summary>
	/// States of the title flow. CheckAgreement, OnTransAccount, WaitUserData, CheckRewardWait and
	/// Terminate have no case in Update, so the screen idles in them until a callback or handler
	/// sets the next state.
	/// </summary>
	private enum TitleSeq
	{
		CheckStorage,
		CheckStorageWait,
		StartEntry,
		WaitEntry,
		RemoveDialog,
		CheckAgreement,
		CheckTransAccount,
		OnTransAccount,
		LoginRequest,
		WaitResponse,
		QueryRetry,
		WaitUserData,
		LoginOK,
		SendMessageCounter,
		DataDownload,
		DataDownloadWait,
		DataDownloadOK,
		CheckReward,
		CheckRewardWait,
		CommonDownload,
		WaitCommonDownload,
		TipsDownload,
		WaitTipsDownload,
		StoryDownload,
		WaitStoryDownload,
		StartGame,
		Terminate,
		CacheClearDialog,
		CacheClearDialogWait,
		CacheClear,
		CacheClearWait,
		CacheClearFinish,
		CacheClearFinishWait
	}

	/// <summary>
	/// Touch catcher for the entry screen. It is shown in StartEntry and hidden in RemoveDialog,
	/// and touching it ends in OnTouchScreen.
	/// </summary>
	public GameObject _nullTouchScreen;

	public GameObject _nullDebugButtons;

	public GameObject _btnTransfer;

	public GameObject _btnCacheClear;

	public GameObject _btnWebTest;

	public GameObject _progressBar;

	public UISlider _progressSlider;

	public UILabel _waitMessage;

	public UILabel _txtVersion;

	public UILabel _txtYourID;

	public UILabel _txtUUID;

	public GameObject _nullDialog;

	public GameObject _loadMessageObject;

	/// <summary>
	/// Declared but not read by any method in this class.
	/// </summary>
	private readonly int NeedStorageSize = 200;

	/// <summary>
	/// Backing field for _mode. Set it through _mode so every change is also reported.
	/// </summary>
	private SeqTitle.TitleSeq _seqMode;

	/// <summary>
	/// True when the flow continues with user data. OnTouchScreen and CloseTransAccountPanel set
	/// it, StartEntry clears it, and DataDownload and DataDownloadOK read it.
	/// </summary>
	private bool _isContinue;

	/// <summary>
	/// Set by OnClickTransfer so that RemoveDialog and CloseAgreementMessage go to the transfer
	/// panel instead of straight to login.
	/// </summary>
	private bool _checkTransAccount;

	/// <summary>
	/// Set only when the transfer panel closes with startGame. It makes DataDownloadOK clear local
	/// preferences and rewrite the push keys from the server's option flags.
	/// </summary>
	private bool _isTransAccount;

	/// <summary>
	/// Captured in LoginRequest before DataManager.ClearAll, and used by CheckReward to decide
	/// whether the reward dialog is shown.
	/// </summary>
	private bool _isATOMRewardExist;

	/// <summary>
	/// Stays at Max unless the updateAllData callback runs during a tutorial. StartGame branches on
	/// it.
	/// </summary>
	private TutorialManager.TutorialStep _tutorialStep;

	private SettingFiles _settings;

	/// <summary>
	/// Gate for OnTouchScreen. StartEntry enables it, and a touch or the agreement and transfer
	/// panels clear it, so one touch cannot start the flow twice.
	/// </summary>
	private bool _enableNextSequence;

	private PanelTransAccount _panelTransAcnt;

	private PanelAgreement _panelAgreement;

	private PanelCommonDialog _panelPurchaseInfo;

	private PanelCommonDialog _panelCacheClearDialog;

	/// <summary>
	/// Worker that runs Exec_CacheClear. CacheClearWait treats both null and a finished thread as
	/// done.
	/// </summary>
	private Thread _cacheClearThread;

	/// <summary>
	/// Cached once the tips bundle is fetched, so requestTips skips the load request on a later
	/// pass.
	/// </summary>
	private TextAsset _tipsText;

	private TextAsset _storyText;

	/// <summary>
	/// Every assignment also records the state name as SmartBeat extra data under "TitleSeq", so
	/// each transition is reflected there. OnDestroy removes it by passing null.
	/// </summary>
	private SeqTitle.TitleSeq _mode
	{
		get
		{
			return this._seqMode;
		}
		set
		{
			this._seqMode = value;
			SmartBeat.SmartBeat.addExtraData("TitleSeq", this._seqMode.ToString());
		}
	}

	/// <summary>
	/// Resets all entry flags and shows the version and the last stored ID. CheckVersion runs
	/// before sound and banner setup, so any cache wipe happens first. FingerGestures stays
	/// disabled until OnDestroy turns it back on.
	/// </summary>
	private void Start()
	{
		if (FingerGestures.Instance != null)
		{
			FingerGestures.Instance.enabled = false;
		}
		this._nullTouchScreen.SetActive(false);
		this._nullDebugButtons.SetActive(false);
		this._btnTransfer.SetActive(false);
		this._btnWebTest.SetActive(false);
		this._waitMessage.cachedGameObject.SetActive(false);
		this._mode = SeqTitle.TitleSeq.CheckStorage;
		this._waitMessage.text = string.Empty;
		this._waitMessage.cachedGameObject.SetActive(false);
		this._txtVersion.text = "ver " + AppInit.relVersion;
		string @string = PlayerPrefs.GetString("YourID", string.Empty);
		this._txtYourID.text = @string;
		this.CheckVersion();
		SoundManager.SetSavedVolume();
		SoundManager.GetBgmPlayer().Play("BGM_TITLE");
		this._tutorialStep = TutorialManager.TutorialStep.Max;
		this._isContinue = false;
		this._checkTransAccount = false;
		this._isTransAccount = false;
		this._enableNextSequence = false;
		this._panelTransAcnt = null;
		// Puts the session id into a fixed value before any login. A later login in LoginRequest
		// gives the real session.
		DataManager.session.setSID("INVALID");
		this.ShowNoahBanner();
		this.CreateLobi();
		SmartBeat.SmartBeat.addExtraData("NoahID", ApolloUtil.NoahID);
	}

	/// <summary>
	/// Creates one instance of each Lobi prefab at the origin. A prefab that fails to load is
	/// skipped without an error.
	/// </summary>
	private void CreateLobi()
	{
		GameObject recPrefab = (GameObject)Resources.Load("2D/Prefab/Lobi/LobiRec");
		if (recPrefab != null)
		{
			UnityEngine.Object.Instantiate(recPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		}
		GameObject receiverPrefab = (GameObject)Resources.Load("2D/Prefab/Lobi/LobiEventReceiver");
		if (receiverPrefab != null)
		{
			UnityEngine.Object.Instantiate(receiverPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		}
	}

	/// <summary>
	/// Builds an HMAC-SHA1 of the device model (or a fixed string when the model is null) together
	/// with the release version, and compares it with the "AppVer" preference. A missing key, a new
	/// release or a different device model wipes cached top-level files in the documents folder.
	/// The new hash is then saved, so the wipe runs once per change.
	/// </summary>
	private void CheckVersion()
	{
		bool wipe = false;
		string key = "AppVer";
		string s = ((SystemInfo.deviceModel != null) ? ("VC" + SystemInfo.deviceModel + "CC") : "CC___VC");
		string versionHash = NativePlugin.HMACSHA1(s, AppInit.relVersion);
		if (!PlayerPrefs.HasKey(key))
		{
			wipe = true;
		}
		else
		{
			if (PlayerPrefs.GetString(key) != versionHash)
			{
				wipe = true;
			}
		}
		if (wipe)
		{
			string documentsPath = FileLoader.GetDocumentsPath();
			string[] data4Files = Directory.GetFiles(documentsPath, "*.data4*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < data4Files.Length; i++)
			{
				File.Delete(data4Files[i]);
			}
			string[] data3Files = Directory.GetFiles(documentsPath, "*.data3*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < data3Files.Length; i++)
			{
				File.Delete(data3Files[i]);
			}
			string[] data2Files = Directory.GetFiles(documentsPath, "*.data2*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < data2Files.Length; i++)
			{
				File.Delete(data2Files[i]);
			}
			// "*.data*" also matches files the earlier data2 to data4 patterns already removed,
			// but those are gone by now, so no path is deleted twice.
			string[] dataFiles = Directory.GetFiles(documentsPath, "*.data*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < dataFiles.Length; i++)
			{
				File.Delete(dataFiles[i]);
			}
			string[] binFiles = Directory.GetFiles(documentsPath, "*.bin*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < binFiles.Length; i++)
			{
				File.Delete(binFiles[i]);
			}
			string[] datFiles = Directory.GetFiles(documentsPath, "*.dat*", SearchOption.TopDirectoryOnly);
			for (int i = 0; i < datFiles.Length; i++)
			{
				File.Delete(datFiles[i]);
			}
			// Saved only after every delete succeeds. An IOException from File.Delete leaves the
			// old hash, so the wipe is tried again on the next start.
			PlayerPrefs.SetString(key, versionHash);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Centres a 960-pixel-wide banner horizontally, or 1920 pixels wide when the screen is wider
	/// than 1366. For example, width 1280 gives x = (1280 - 960) / 2 = 160, and width 2048 gives
	/// (2048 - 1920) / 2 = 64. Width 800 is clamped to 0.
	/// </summary>
	private void ShowNoahBanner()
	{
		bool wide = Screen.width > 1366;
		int x = Math.Max(Screen.width - 960 * ((!wide) ? 1 : 2), 0) / 2;
		int y = 0;
		NoahUnity.Noah.BannerSize widthHeight = NoahUnity.Noah.BannerSize.BANNER_SIZE_480_320_ADJUST_HEIGHT;
		NoahUnity.Noah.Instance.SetBannerEffect((NoahUnity.Noah.BannerEffect)1);
		NoahUnity.Noah.Instance.GetBannerView(widthHeight, x, y, null);
	}

	/// <summary>
	/// Runs from StartGame right after the sequence change is requested. It resets static caches
	/// held by other sequences so that a new session does not reuse stale values. Map statics are
	/// kept while a tutorial is running.
	/// </summary>
	private void InitStaticVariables()
	{
		if (!SequenceManager.IsTutorial())
		{
			SeqMap.ClearMapStaticValues();
		}
		SeqReward.ClearNewCardList();
		SeqPresent.ClearPresentCounts();
		SeqOption.ClearStaticValues();
		SeqCompose.ClearComposeData();
		PartyManager.InitSortType();
		if (DataManager.user != null && DataManager.user.player != null && DataManager.user.player.name != null)
		{
			// The callback is resolved by this object's name and the method name
			// LobiSignupWithBaseNameCallback, which ignores the message.
			Kayac.Lobi.SDK.LobiCoreAPIBridge.SignupWithBaseName(base.name, "LobiSignupWithBaseNameCallback", DataManager.user.player.name);
		}
	}

	/// <summary>
	/// Each preference key is a one-time flag. When it is missing, the matching notification option
	/// is switched on and pushed to the server with an empty callback, and then the key is written
	/// so this never repeats. It runs inside the updateAllData callback because it needs
	/// DataManager.user.player.
	/// </summary>
	private void CheckVersionUpSettings()
	{
		if (!PlayerPrefs.HasKey("PushRecover"))
		{
			PlayerPrefs.SetInt("PushRecover", 1);
			DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
			DataManager.accessor.updateOptionFlag(delegate
			{
			});
			string[] files = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.dat", SearchOption.TopDirectoryOnly);
			// Each delete has its own try/catch, so one locked or missing file is logged and the
			// remaining .dat files are still removed.
			foreach (string text in files)
			{
				try
				{
					File.Delete(text);
				}
				catch (Exception ex)
				{
					DebugUtils.LogError("FileDelete Failed:" + text + "(" + ex.ToString() + ")");
				}
			}
		}
		if (!PlayerPrefs.HasKey("PushSearch"))
		{
			PlayerPrefs.SetInt("PushSearch", 1);
			DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_SEARCH_FINISH, true);
			DataManager.accessor.updateOptionFlag(delegate
			{
			});
		}
		if (!PlayerPrefs.HasKey("PushTeacher"))
		{
			PlayerPrefs.SetInt("PushTeacher", 1);
			DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_TEACHER, true);
			DataManager.accessor.updateOptionFlag(delegate
			{
			});
		}
		if (!PlayerPrefs.HasKey("CollaboBGMSetting"))
		{
			PlayerPrefs.SetInt("CollaboBGMSetting", 1);
		}
	}

	/// <summary>
	/// Runs one step of the state machine per frame. Most states do their work once and then move
	/// to a Wait state. Wait states poll a condition or stay put until an outside callback changes
	/// _mode.
	/// </summary>
	private void Update()
	{
		string waitText = string.Empty;
		long lastDot = 0L;
		switch (this._mode)
		{
		case SeqTitle.TitleSeq.CheckStorage:
			this._mode = SeqTitle.TitleSeq.StartEntry;
			break;
		case SeqTitle.TitleSeq.StartEntry:
			this._nullTouchScreen.SetActive(true);
			this._btnTransfer.SetActive(true);
			this._btnCacheClear.SetActive(true);
			this._waitMessage.cachedGameObject.SetActive(false);
			this._isContinue = false;
			this._checkTransAccount = false;
			this._isTransAccount = false;
			this._enableNextSequence = true;
			this._mode = SeqTitle.TitleSeq.WaitEntry;
			break;
		case SeqTitle.TitleSeq.WaitEntry:
			// The Android back key only offers to quit while the screen waits for entry and no
			// blocking flag is set. The answer comes back through QuitCallback.
			if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
			{
				NativePlugin.ShowAlert2("確認", "ゲームを終了しますか？", "はい", "いいえ", base.gameObject.name, "QuitCallback");
			}
			break;
		case SeqTitle.TitleSeq.RemoveDialog:
			this._nullTouchScreen.SetActive(false);
			this._nullDebugButtons.SetActive(false);
			this._btnTransfer.SetActive(false);
			this._btnCacheClear.SetActive(false);
			NoahUnity.Noah.Instance.CloseBanner();
			// Without the "ReadAgreement" preference, the agreement panel is created once and
			// reused, and the flow pauses until it calls CloseAgreementMessage.
			if (!PlayerPrefs.HasKey("ReadAgreement"))
			{
				this._enableNextSequence = false;
				if (this._panelAgreement == null)
				{
					GameObject gameObject = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Agreement") as GameObject);
					this._panelAgreement = gameObject.GetComponent<PanelAgreement>();
				}
				this._panelAgreement.Initialize(base.gameObject);
				this._mode = SeqTitle.TitleSeq.CheckAgreement;
			}
			else
			{
				this._mode = ((!this._checkTransAccount) ? SeqTitle.TitleSeq.LoginRequest : SeqTitle.TitleSeq.CheckTransAccount);
			}
			break;
		case SeqTitle.TitleSeq.CheckTransAccount:
			this._enableNextSequence = false;
			if (this._panelTransAcnt == null)
			{
				this._panelTransAcnt = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_TransAccount") as GameObject).GetComponent<PanelTransAccount>();
			}
			this._panelTransAcnt.Initialize(base.gameObject);
			this._mode = SeqTitle.TitleSeq.OnTransAccount;
			break;
		case SeqTitle.TitleSeq.LoginRequest:
			// The reward scheme check must come before DataManager.ClearAll, and its result is
			// kept for CheckReward.
			this._isATOMRewardExist = ATOMUtil.CheckScheme();
			DataManager.ClearAll();
			this._waitMessage.cachedGameObject.SetActive(true);
			SequenceManager.ShowProgressIcon(true);
			// OnLoginResult moves the flow on: to LoginOK on success, or to QueryRetry with an
			// error window.
			DataManager.accessor.startLogin(OnLoginResult, false);
			this._mode = SeqTitle.TitleSeq.WaitResponse;
			break;
		case SeqTitle.TitleSeq.WaitResponse:
		{
			NoahUnity.Noah.Instance.CloseBanner();
			waitText = "ログインしています";
			// DateTime ticks are 100 ns each, so dividing by 1,000,000 counts tenths of a second,
			// and % 3 cycles 0, 1, 2. When lastDot is 1, the first two positions get a dot and the
			// third a full-width space. This keeps the label at a constant width while the dots
			// animate.
			lastDot = DateTime.Now.Ticks / 1000000 % 3;
			for (int i = 0; i < 3; i++)
			{
				waitText += ((i <= lastDot) ? "・" : "　");
			}
			this._waitMessage.text = waitText;
			break;
		}
		// Stays here while the login error window is open. Its callback returns the flow to
		// StartEntry.
		case SeqTitle.TitleSeq.QueryRetry:
			break;
		case SeqTitle.TitleSeq.LoginOK:
			DataManager.accessor.sendNoahID(delegate
			{
			}, NoahUnity.Noah.Instance.GetNoahID());
			NoahUnity.Noah.Instance.SetGUID(DataManager.session.uid.ToString(), null);
			this._mode = SeqTitle.TitleSeq.SendMessageCounter;
			break;
		case SeqTitle.TitleSeq.SendMessageCounter:
			NativePlugin.SendMessageCounter();
			this._mode = SeqTitle.TitleSeq.DataDownload;
			break;
		case SeqTitle.TitleSeq.DataDownload:
			this._waitMessage.cachedGameObject.SetActive(false);
			this._progressBar.SetActive(true);
			this._progressSlider.sliderValue = 0f;
			this._mode = SeqTitle.TitleSeq.DataDownloadWait;
			// A full download is requested when _isContinue is false.
			this._settings = new SettingFiles(!this._isContinue);
			NativePlugin.AvoidIdleTimer(true);
			break;
		case SeqTitle.TitleSeq.DataDownloadWait:
			NoahUnity.Noah.Instance.CloseBanner();
			// Progress is the ratio of completed steps. For example, stepNow 3 of stepMax 12 fills
			// the slider to 0.25.
			this._progressSlider.sliderValue = (float)this._settings.stepNow / (float)this._settings.stepMax;
			if (this._settings.Update() == SettingFiles.State.Done)
			{
				this._mode = SeqTitle.TitleSeq.DataDownloadOK;
				this._progressBar.SetActive(false);
			}
			break;
		case SeqTitle.TitleSeq.DataDownloadOK:
			DataManager.ClearProgress();
			NativePlugin.AvoidIdleTimer(false);
			if (this._isContinue)
			{
				this._mode = SeqTitle.TitleSeq.WaitUserData;
				DataManager.accessor.updateAllData(delegate(DP_RESULT result)
				{
					// Unity's overloaded == makes a destroyed component compare equal to null. If
					// the title object is gone when the callback arrives, the callback does
					// nothing.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (!(this == null))
					{
						this.CheckVersionUpSettings();
						// On account transfer, the local preferences of the previous account are
						// cleared first. The push keys are then rewritten from the transferred
						// account's flags, which overrides anything CheckVersionUpSettings just
						// set.
						if (this._isTransAccount)
						{
							this.ClearPlayerPref();
							PlayerPrefs.SetInt("PushEnable", DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY) ? 1 : 0);
							PlayerPrefs.SetInt("PushRaid", DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE) ? 1 : 0);
							PlayerPrefs.SetInt("PushRecover", DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER) ? 1 : 0);
							PlayerPrefs.SetInt("PushSearch", DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_SEARCH_FINISH) ? 1 : 0);
							PlayerPrefs.SetInt("PushTeacher", DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_TEACHER) ? 1 : 0);
						}
						int openId = 0;
						// A numeric open_id such as 1234567 is shown and stored as "ID:1,234,567".
						// A value that does not parse leaves the previous ID in place.
						if (int.TryParse(DataManager.user.player.open_id, out openId))
						{
							string idText = "ID:" + openId.ToString("#,0");
							PlayerPrefs.SetString("YourID", idText);
							this._txtYourID.text = idText;
						}
						if (SequenceManager.IsTutorial())
						{
							this._tutorialStep = (TutorialManager.TutorialStep)DataManager.user.player.tutorial;
							TutorialManager.StartTutorial(false);
						}
						this._mode = SeqTitle.TitleSeq.CheckReward;
					}
				});
			}
			else
			{
				this._mode = SeqTitle.TitleSeq.CheckReward;
			}
			break;
		case SeqTitle.TitleSeq.CheckReward:
		{
			if (!this._isATOMRewardExist)
			{
				this._mode = SeqTitle.TitleSeq.CommonDownload;
				break;
			}
			// The reward dialog owns the wait. Its completion callback moves on to CommonDownload.
			GameObject rewardDialogObject = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			this._mode = SeqTitle.TitleSeq.CheckRewardWait;
			ATOMUtil.CheckReward(rewardDialogObject.GetComponent<PanelCommonDialog>(), delegate
			{
				this._mode = SeqTitle.TitleSeq.CommonDownload;
			});
			break;
		}
		case SeqTitle.TitleSeq.CommonDownload:
			SoundManager.GetBgmPlayer().loadBGMTable();
			SoundManager.GetSePlayer().loadSEData();
			this._mode = SeqTitle.TitleSeq.WaitCommonDownload;
			break;
		case SeqTitle.TitleSeq.WaitCommonDownload:
			// Waits until the asset bundle manager reports no pending load requests. After that,
			// sound effect data is finalised and shaders are warmed up.
			if (AssetBundleManager.Get().GetLoadRequestNum() <= 0)
			{
				SoundManager.GetSePlayer().finishLoadSEData();
				Shader.WarmupAllShaders();
				this._mode = SeqTitle.TitleSeq.TipsDownload;
			}
			break;
		case SeqTitle.TitleSeq.TipsDownload:
			this.requestTips();
			this._mode = SeqTitle.TitleSeq.WaitTipsDownload;
			break;
		case SeqTitle.TitleSeq.WaitTipsDownload:
			// CreateTips and CreateStory need several polls each. One frame fetches the asset, the
			// next parses it, and a later frame confirms the list exists.
			if (this.CreateTips())
			{
				this._mode = SeqTitle.TitleSeq.StoryDownload;
			}
			break;
		case SeqTitle.TitleSeq.StoryDownload:
			this.requestStory();
			this._mode = SeqTitle.TitleSeq.WaitStoryDownload;
			break;
		case SeqTitle.TitleSeq.WaitStoryDownload:
			if (this.CreateStory())
			{
				this._mode = SeqTitle.TitleSeq.StartGame;
			}
			break;
		case SeqTitle.TitleSeq.StartGame:
		{
			SoundManager.GetBgmPlayer().FadeOut(0.5f);
			SequenceManager.ShowProgressIcon(false);
			// Steps whose integer value is below 21 resume the tutorial, and every other value
			// goes to the Map sequence. The two quest steps re-enter the tutorial quest, and
			// Drama0002 restarts through TutorialManager. Other steps change to their named
			// tutorial sequence.
			if ((int)this._tutorialStep < 21)
			{
				if (this._tutorialStep == TutorialManager.TutorialStep.TutorialQuest_1 || this._tutorialStep == TutorialManager.TutorialStep.TutorialQuest_2)
				{
					this.StartTutorialQuest();
				}
				else if (this._tutorialStep == TutorialManager.TutorialStep.OPEN_INTRODUCTION_Drama0002)
				{
					TutorialManager.StartTutorial(this._tutorialStep, true);
				}
				else
				{
					string tutorialSeqName = TutorialManager.GetTutorialSeqName(this._tutorialStep);
					TransitionType transType = TransitionType.Fade;
					// Step 0 creates an account and clears local preferences before the first
					// tutorial sequence. It uses FadeWait, as UserNameEntry and IntroEnd do.
					if ((int)this._tutorialStep == 0)
					{
						FoxSupport.CreateAccount();
						this.ClearPlayerPref();
						transType = TransitionType.FadeWait;
					}
					else if (this._tutorialStep == TutorialManager.TutorialStep.UserNameEntry || this._tutorialStep == TutorialManager.TutorialStep.IntroEnd)
					{
						transType = TransitionType.FadeWait;
					}
					SequenceManager.ChangeSequence(tutorialSeqName, transType);
				}
			}
			else
			{
				SequenceManager.ChangeSequence("Map", TransitionType.FadeWait);
			}
			// Terminate has no case in Update, so nothing more runs here once the sequence change
			// is requested.
			this._mode = SeqTitle.TitleSeq.Terminate;
			this.InitStaticVariables();
			break;
		}
		case SeqTitle.TitleSeq.CacheClearDialog:
		{
			NoahUnity.Noah.Instance.CloseBanner();
			PanelCommonDialog confirmDialog = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
			string confirmMessage = "キャッシュデータの削除を行います。\nログインできない、ゲームの動作がおかしい\nなどの場合に症状が改善されることがあります。\n\n[FF0000]※本操作により、ユーザーアカウントは削除されません。[-]\n削除後は一括ダウンロードをすることをお勧めします。";
			// Confirming moves to CacheClear. Cancelling returns to WaitEntry, where the entry
			// buttons are still shown.
			confirmDialog.SetCommonDialog(delegate(bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (!(this == null))
				{
					if (res)
					{
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						confirmDialog.Dismiss(true);
						this._mode = SeqTitle.TitleSeq.CacheClear;
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						confirmDialog.Dismiss(true);
						this._mode = SeqTitle.TitleSeq.WaitEntry;
					}
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, confirmMessage, true, true);
			confirmDialog.SetOKButtonTxt("削除");
			confirmDialog.SetCancelButtonTxt("戻る");
			this._mode = SeqTitle.TitleSeq.CacheClearDialogWait;
			break;
		}
		case SeqTitle.TitleSeq.CacheClearDialogWait:
			break;
		case SeqTitle.TitleSeq.CacheClear:
		{
			// Any leftover progress dialog is dismissed first, so only one is ever open.
			if (this._panelCacheClearDialog != null)
			{
				this._panelCacheClearDialog.Dismiss();
				this._panelCacheClearDialog = null;
			}
			this._panelCacheClearDialog = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
			string progressMessage = "キャッシュデータを削除中です。\nしばらくお待ちください。";
			this._panelCacheClearDialog.SetCommonDialog(delegate
			{
			}, PanelCommonDialog.TitleType.None, string.Empty, progressMessage, false, false);
			// The documents path is resolved here on the main thread and captured for the worker.
			string documentsPath = FileLoader.GetDocumentsPath();
			this._cacheClearThread = new Thread((ThreadStart)delegate
			{
				try
				{
					// Exceptions are logged inside the worker, so the thread still ends.
					// CacheClearWait then shows the finish dialog either way.
					this.Exec_CacheClear(documentsPath);
				}
				catch (Exception ex)
				{
					DebugUtils.LogError("CacheClearError: " + ex.Message + "\n stack:" + ex.StackTrace);
				}
			});
			this._cacheClearThread.Start();
			this._mode = SeqTitle.TitleSeq.CacheClearWait;
			break;
		}
		case SeqTitle.TitleSeq.CacheClearWait:
			// Polled each frame until the worker has stopped. The progress dialog is then closed
			// and the thread reference dropped.
			if (this._cacheClearThread == null)
			{
				if (this._panelCacheClearDialog != null)
				{
					this._panelCacheClearDialog.Dismiss();
					this._panelCacheClearDialog = null;
				}
				this._mode = SeqTitle.TitleSeq.CacheClearFinish;
			}
			else if (!this._cacheClearThread.IsAlive)
			{
				if (this._panelCacheClearDialog != null)
				{
					this._panelCacheClearDialog.Dismiss();
					this._panelCacheClearDialog = null;
				}
				this._cacheClearThread = null;
				this._mode = SeqTitle.TitleSeq.CacheClearFinish;
			}
			break;
		case SeqTitle.TitleSeq.CacheClearFinish:
		{
			PanelCommonDialog doneDialog = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
			string doneMessage = "キャッシュデータを削除しました。";
			doneDialog.SetCommonDialog(delegate(bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (!(this == null))
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					doneDialog.Dismiss(true);
					this._mode = SeqTitle.TitleSeq.WaitEntry;
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, doneMessage, true, false);
			doneDialog.SetOKButtonTxt("OK");
			this._mode = SeqTitle.TitleSeq.CacheClearFinishWait;
			break;
		}
		case SeqTitle.TitleSeq.CacheClearFinishWait:
			break;
		}
	}

	/// <summary>
	/// Callback from the agreement panel. Accepting continues to the transfer panel or to login,
	/// depending on how entry began, and records the agreement so RemoveDialog skips it next time.
	/// Declining shows a notice whose button returns to StartEntry and re-opens the banner that
	/// RemoveDialog closed.
	/// </summary>
	public void CloseAgreementMessage(bool accept)
	{
		if (accept)
		{
			this._mode = ((!this._checkTransAccount) ? SeqTitle.TitleSeq.LoginRequest : SeqTitle.TitleSeq.CheckTransAccount);
			PlayerPrefs.SetInt("ReadAgreement", 1);
			return;
		}
		GameObject gameObject = NGUITools.AddChild(this._nullDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog _checkDialog = gameObject.GetComponent<PanelCommonDialog>();
		string message = "チェインクロニクルをプレイするには\n利用規約に同意していただく\n必要がございます";
		_checkDialog.SetCommonDialog(delegate(bool res)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (!(this == null))
			{
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_checkDialog.Dismiss(true);
				this._mode = SeqTitle.TitleSeq.StartEntry;
				this.ShowNoahBanner();
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, message, true, false);
		_checkDialog.SetOKButtonTxt("戻る");
	}

	/// <summary>
	/// Enters the tutorial quest on the server. A non-zero result is thrown as an exception with
	/// the message "ReturnToTitle" instead of continuing. On success, the town and area map static
	/// effect flags are set before changing to Event (when the battle has a drama) or SelectBattle.
	/// </summary>
	private void StartTutorialQuest()
	{
		DataManager.battle.selectedHelper = null;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.questEntry(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (!(this == null))
			{
				if (result != 0)
				{
					throw new Exception("ReturnToTitle");
				}
				PanelTown._setQuestEffect = true;
				PanelAreaMap._setRouteOpenEffect = true;
				if (DataManager.battle.hasDrama)
				{
					SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama, null);
					SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
				}
				else
				{
					SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
				}
			}
		}, QuestType.Main, TutorialManager._tutorialQuestID, -1, 0, 0);
	}

	/// <summary>
	/// Re-enables the gestures disabled in Start, releases unused assets and forces a collection.
	/// It also removes the state value from SmartBeat.
	/// </summary>
	private void OnDestroy()
	{
		if (FingerGestures.Instance != null)
		{
			FingerGestures.Instance.enabled = true;
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();
		SmartBeat.SmartBeat.addExtraData("TitleSeq", null);
	}

	/// <summary>
	/// Success needs both an OK result and no pending soft update. Otherwise the window shows a
	/// generic message with the numeric code, for example "(Err: 5)" for a result of 5. A server
	/// error replaces that text with the server's message, which is then cleared so it is not shown
	/// again.
	/// </summary>
	public void OnLoginResult(DP_RESULT result)
	{
		if (result == DP_RESULT.OK && !AppInit.needSoftUpdate)
		{
			DataManager.session.news = string.Empty;
			this._mode = SeqTitle.TitleSeq.LoginOK;
		}
		else
		{
			SequenceManager.ShowProgressIcon(false);
			string errorText = "[D61900]ログインエラー[-]\nログイン中に不明なエラーが発生しました\n";
			errorText = errorText + "(Err: " + (int)result + ")";
			bool needUpdate = false;
			if (AppInit.needSoftUpdate)
			{
				// A pending soft update is treated as an invalid version, so the window offers the
				// update button and opens the store URL.
				result = DP_RESULT.ERR_API_INVALID_VERSION;
			}
			if (WebClient.isServerError(result))
			{
				errorText = AppInit.serverErrorMsg;
				AppInit.serverErrorMsg = string.Empty;
				if (result == DP_RESULT.ERR_API_INVALID_VERSION)
				{
					needUpdate = true;
				}
			}
			SequenceManager.SetErrorWindow(delegate(bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (!(this == null))
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					if (needUpdate)
					{
						Application.OpenURL(AppInit.StoreURL);
					}
					this._mode = SeqTitle.TitleSeq.StartEntry;
				}
			}, errorText, (!needUpdate) ? "OK" : "アップデート", null);
			this._mode = SeqTitle.TitleSeq.QueryRetry;
		}
	}

	/// <summary>
	/// Removes preferences tied to the previous account. Per-area keys are built from the area id:
	/// area 12 gives LastFrom12, LastTo12 and LastRatio12. Indexed keys run over fixed ranges: 0 to
	/// _maxPartySetNum - 1 for party names, 0 to 9 for sort keys, 0 to 29 for filter keys and 0 to
	/// 4 for total war keys. It also resets the volume and the continuous total in the session.
	/// </summary>
	private void ClearPlayerPref()
	{
		// Area keys are skipped when the map or its area list is null. The fixed keys below are
		// still removed.
		if (DataManager.map != null)
		{
			daAreaInfo[] areas = DataManager.map.getAreas();
			if (areas != null)
			{
				foreach (daAreaInfo daAreaInfo in areas)
				{
					string areaKey = "LastFrom" + daAreaInfo.areaId.ToString();
					if (PlayerPrefs.HasKey(areaKey))
					{
						PlayerPrefs.DeleteKey(areaKey);
					}
					areaKey = "LastTo" + daAreaInfo.areaId.ToString();
					if (PlayerPrefs.HasKey(areaKey))
					{
						PlayerPrefs.DeleteKey(areaKey);
					}
					areaKey = "LastRatio" + daAreaInfo.areaId.ToString();
					if (PlayerPrefs.HasKey(areaKey))
					{
						PlayerPrefs.DeleteKey(areaKey);
					}
				}
			}
		}
		if (PlayerPrefs.HasKey("CappedArea"))
		{
			PlayerPrefs.DeleteKey("CappedArea");
		}
		if (PlayerPrefs.HasKey("SupporterOpen"))
		{
			PlayerPrefs.DeleteKey("SupporterOpen");
		}
		if (PlayerPrefs.HasKey("ConquestStageNum"))
		{
			PlayerPrefs.DeleteKey("ConquestStageNum");
		}
		if (PlayerPrefs.HasKey("MFWorldOpen"))
		{
			PlayerPrefs.DeleteKey("MFWorldOpen");
		}
		for (int j = 0; j < PartyManager._maxPartySetNum; j++)
		{
			if (PlayerPrefs.HasKey("PartyName" + j))
			{
				PlayerPrefs.DeleteKey("PartyName" + j);
			}
			if (PlayerPrefs.HasKey("ConquestPartyName" + j))
			{
				PlayerPrefs.DeleteKey("ConquestPartyName" + j);
			}
		}
		string cardKey = string.Empty;
		for (int k = 0; k < 10; k++)
		{
			cardKey = "CardSortNormal_" + k;
			if (PlayerPrefs.HasKey(cardKey))
			{
				PlayerPrefs.DeleteKey(cardKey);
			}
			if (PlayerPrefs.HasKey(cardKey + "_Conquest"))
			{
				PlayerPrefs.DeleteKey(cardKey + "_Conquest");
			}
		}
		for (int l = 0; l < 30; l++)
		{
			cardKey = "CardFilter2_" + l;
			if (PlayerPrefs.HasKey(cardKey))
			{
				PlayerPrefs.DeleteKey(cardKey);
			}
			if (PlayerPrefs.HasKey(cardKey + "_Conquest"))
			{
				PlayerPrefs.DeleteKey(cardKey + "_Conquest");
			}
			cardKey = "CardFilter2Home_" + l;
			if (PlayerPrefs.HasKey(cardKey))
			{
				PlayerPrefs.DeleteKey(cardKey);
			}
			if (PlayerPrefs.HasKey(cardKey + "_Conquest"))
			{
				PlayerPrefs.DeleteKey(cardKey + "_Conquest");
			}
		}
		if (PlayerPrefs.HasKey("HighAndLowFirstIn"))
		{
			PlayerPrefs.DeleteKey("HighAndLowFirstIn");
		}
		if (PlayerPrefs.HasKey("CasinoRaceFirstIn"))
		{
			PlayerPrefs.DeleteKey("CasinoRaceFirstIn");
		}
		SoundManager.SetDefaultVolume();
		for (int m = 0; m < 5; m++)
		{
			string totalWarKey = PanelTotalWar._playerPrefs + m;
			if (PlayerPrefs.HasKey(totalWarKey))
			{
				PlayerPrefs.DeleteKey(totalWarKey);
			}
		}
		if (PlayerPrefs.HasKey(PanelTotalWarTargetSelect._playerPrefs))
		{
			PlayerPrefs.DeleteKey(PanelTotalWarTargetSelect._playerPrefs);
		}
		if (PlayerPrefs.HasKey(PanelTotalWarMenu._playerPrefs))
		{
			PlayerPrefs.DeleteKey(PanelTotalWarMenu._playerPrefs);
		}
		if (PlayerPrefs.HasKey(PanelTotalWarMenu._playerPrefs2))
		{
			PlayerPrefs.DeleteKey(PanelTotalWarMenu._playerPrefs2);
		}
		DataManager.session.ClearContinuousTotal();
		if (PlayerPrefs.HasKey("PushSearch"))
		{
			PlayerPrefs.DeleteKey("PushSearch");
		}
		if (PlayerPrefs.HasKey(SeqMap._playerPrefsAlchemyOpenInfo))
		{
			PlayerPrefs.DeleteKey(SeqMap._playerPrefsAlchemyOpenInfo);
		}
		if (PlayerPrefs.HasKey(SeqMap._playerPrefsTeacherOpenInfo))
		{
			PlayerPrefs.DeleteKey(SeqMap._playerPrefsTeacherOpenInfo);
		}
		if (PlayerPrefs.HasKey(SeqMap._playerPrefsStudentOpenInfo))
		{
			PlayerPrefs.DeleteKey(SeqMap._playerPrefsStudentOpenInfo);
		}
		if (PlayerPrefs.HasKey(PanelSearchTeacher._playerPrefsFriendSearchInfo))
		{
			PlayerPrefs.DeleteKey(PanelSearchTeacher._playerPrefsFriendSearchInfo);
		}
		if (PlayerPrefs.HasKey(PanelTeacherRegist._playerPrefsTeacherRegistInfo))
		{
			PlayerPrefs.DeleteKey(PanelTeacherRegist._playerPrefsTeacherRegistInfo);
		}
		if (PlayerPrefs.HasKey(RaceInterfaceCtrl.casinoRaceFirstInString))
		{
			PlayerPrefs.DeleteKey(RaceInterfaceCtrl.casinoRaceFirstInString);
		}
		if (PlayerPrefs.HasKey(SeqMap._playerPrefsUzuOpenInfo))
		{
			PlayerPrefs.DeleteKey(SeqMap._playerPrefsUzuOpenInfo);
		}
	}

	private void OnClickNewGame()
	{
	}

	/// <summary>
	/// Runs the same deletion as the cache clear branch, but synchronously on the main thread and
	/// without dialogs.
	/// </summary>
	private void OnClickBundleClear()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string documentsPath = FileLoader.GetDocumentsPath();
		this.Exec_CacheClear(documentsPath);
	}

	/// <summary>
	/// Only accepted on the entry screen, so a cache clear cannot start during login or downloads.
	/// </summary>
	private void OnClickCacheClear()
	{
		if (this._mode == SeqTitle.TitleSeq.WaitEntry)
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			this._mode = SeqTitle.TitleSeq.CacheClearDialog;
		}
	}

	/// <summary>
	/// Deletes the Bundle folder recursively, then the cached top-level files by extension, then
	/// resets the local hash record in DataManager.file. The file lists are gathered before any
	/// delete runs.
	/// </summary>
	private void Exec_CacheClear(string documentsPath)
	{
		if (Directory.Exists(documentsPath + "/Bundle"))
		{
			Directory.Delete(documentsPath + "/Bundle", true);
		}
		string[] datFiles = Directory.GetFiles(documentsPath, "*.dat", SearchOption.TopDirectoryOnly);
		string[] binFiles = Directory.GetFiles(documentsPath, "*.bin", SearchOption.TopDirectoryOnly);
		string[] dataFiles = Directory.GetFiles(documentsPath, "*.data", SearchOption.TopDirectoryOnly);
		string[] data2Files = Directory.GetFiles(documentsPath, "*.data2", SearchOption.TopDirectoryOnly);
		string[] data3Files = Directory.GetFiles(documentsPath, "*.data3", SearchOption.TopDirectoryOnly);
		string[] data4Files = Directory.GetFiles(documentsPath, "*.data4", SearchOption.TopDirectoryOnly);
		string[] data5Files = Directory.GetFiles(documentsPath, "*.data5", SearchOption.TopDirectoryOnly);
		foreach (string path in datFiles)
		{
			File.Delete(path);
		}
		foreach (string path in binFiles)
		{
			File.Delete(path);
		}
		foreach (string path in dataFiles)
		{
			File.Delete(path);
		}
		foreach (string path in data2Files)
		{
			File.Delete(path);
		}
		foreach (string path in data3Files)
		{
			File.Delete(path);
		}
		foreach (string path in data4Files)
		{
			File.Delete(path);
		}
		foreach (string path in data5Files)
		{
			File.Delete(path);
		}
		if (DataManager.file != null)
		{
			DataManager.file.clearLocalHash();
		}
	}

	/// <summary>
	/// Marks the transfer route and goes through RemoveDialog, so the agreement check still comes
	/// before the transfer panel.
	/// </summary>
	private void OnClickTransfer()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._checkTransAccount = true;
		this._mode = SeqTitle.TitleSeq.RemoveDialog;
	}

	/// <summary>
	/// Callback from the transfer panel. Starting the game goes straight to LoginRequest as a
	/// continued, transferred account. Cancelling returns to StartEntry. Clearing the reference
	/// makes CheckTransAccount create a fresh panel next time.
	/// </summary>
	private void CloseTransAccountPanel(bool startGame)
	{
		if (startGame)
		{
			this._mode = SeqTitle.TitleSeq.LoginRequest;
			this._isContinue = true;
			this._isTransAccount = true;
		}
		else
		{
			this._mode = SeqTitle.TitleSeq.StartEntry;
		}
		this._panelTransAcnt = null;
	}

	private void OnTouchScreen()
	{
		if (this._enableNextSequence && this._mode == SeqTitle.TitleSeq.WaitEntry)
		{
			this._enableNextSequence = false;
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			this._mode = SeqTitle.TitleSeq.RemoveDialog;
			this._isContinue = true;
		}
	}

	/// <summary>
	/// "Index0" is the first button passed to ShowAlert2. Any other value keeps the game running.
	/// </summary>
	private void QuitCallback(string param)
	{
		if (param == "Index0")
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Requests the story text from the tips bundle only if it has not already been fetched.
	/// </summary>
	private void requestStory()
	{
		if (this._storyText == null)
		{
			AssetBundleManager.Get().LoadRequest(typeof(TextAsset), "Bundle/Tips", "story");
		}
	}

	/// <summary>
	/// Polled each frame by WaitStoryDownload. The first pass fetches the asset, which stays null
	/// until the bundle has loaded. The next pass parses it into DataManager.story. The method
	/// returns true only once both the asset and the parsed list exist.
	/// </summary>
	private bool CreateStory()
	{
		if (this._storyText != null && DataManager.story.storyList != null)
		{
			return true;
		}
		if (this._storyText == null)
		{
			this._storyText = (AssetBundleManager.Get().GetObject(typeof(TextAsset), "story", null) as TextAsset);
		}
		else if (this._storyText != null && DataManager.story.storyList == null)
		{
			DataManager.loadStoryData(this._storyText);
		}
		return false;
	}

	private void requestTips()
	{
		if (this._tipsText == null)
		{
			AssetBundleManager.Get().LoadRequest(typeof(TextAsset), "Bundle/Tips", "tips");
		}
	}

	/// <summary>
	/// Same three-phase polling as CreateStory, for the tips asset and DataManager.tips.
	/// </summary>
	private bool CreateTips()
	{
		if (this._tipsText != null && DataManager.tips.tipsList != null)
		{
			return true;
		}
		if (this._tipsText == null)
		{
			this._tipsText = (AssetBundleManager.Get().GetObject(typeof(TextAsset), "tips", null) as TextAsset);
		}
		else if (this._tipsText != null && DataManager.tips.tipsList == null)
		{
			DataManager.loadTipsData(this._tipsText);
		}
		return false;
	}

	private void LobiSignupWithBaseNameCallback(string message)
	{
	}
}
