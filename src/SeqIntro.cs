/*
 * Runs the intro part of the tutorial as a state machine in Update. Start requests tutorial
 * textures and nine voice clips, picks and loads a drama script, and refreshes all game data from
 * the server. Depending on the saved tutorial step, it then either downloads the tutorial bundle
 * list and waits for the LoadAssetBundle coroutine, or resumes the drama directly. From there the
 * flow plays the intro animation, runs the drama, takes a player name through UI callbacks and
 * SequenceCommand, and confirms it with the server; it finally waits for the drama to end and for
 * all load requests to drain before advancing the tutorial. The Proceed state parks Update while a
 * server call or dialog is pending, and OnDisable undoes the retry mode and idle-timer block set
 * for downloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// チュートリアル管理
public class SeqIntro : MonoBehaviour {
	/// <summary>
	/// Only WaitAssetBundle, Introduction, LoadingDramaData, NameEntry, Comment and GamePrologue do
	/// work in Update. GameDataInitWait and Proceed are left by callbacks, and Max, set last, ends
	/// the sequence.
	/// </summary>
	enum SeqState
	{
		GameDataInitWait = 0,
        GetTutorialFiles,
        WaitAssetBundle,
		Introduction,
        LoadingDramaData,
        NameEntry,
        Comment,
        GamePrologue,
		Proceed,

        SkippingTutorial,
		Max
	}

    /** ドラマパネル */
    public PanelTutorialDialog _tutorialDialog;
    /** イントロムービー */
    public Animation _nullIntroEvent;
    /** 共通ダイアログ */
    public GameObject _nullCommonDialog;
    /** ダウンロードアイコン */
    public GameObject _nullDLIcon;
    /** 名前入力UI */
    public GameObject _nullTxtInput;
    /** ランダムで決める */
    public UIButton _selectRandomName;
    /** 名前決定 */
    public UIButton _decideName;
    /** 名前入力 */
    public UIInput _inputName;
    /** アセットバンドルの画像 */
    public UITexture[] _AssetBundleTexture;
    /** スキップボタン */
    public GameObject _btnSkipTutorial;

    /** チュートリアルをスキップするか */
    private bool _skipTutorial = false;

	/** 状態 */
	private SeqState _state = SeqState.GameDataInitWait;

	/** ドラマンスクリプト */
	private TextAsset _dramaTxt = null;

	/** ランダムに決めた名前 */
	private readonly string[] _randomNames = 
	{
		"アラン",
		"ウィリス",
		"エリヤ",
		"カリク",
		"キール",
		"クリフ",
		"コウ",
		"シリル",
		"スタン",
		"セドル",
		"テオ",
		"トリス",
		"ヒビキ",
		"フレド",
		"ミハル",
		"ユーリ",
		"ヨーン",
		"ラルフ",
		"リット",
        "レヴィン",
    };

    /** アセットバンドル名 */
    private string[] _assetBundleName =
    {
        "main_tut_WholeMap_01",
        "main_tut_WholeMap_02",
        "main_tut_pic_01",
        "main_tut_pic_02",
        "main_tut_BG_01",
    };

    /** ランダム決定インデックス */
    private int _randomNameIdx = 0;
	/** ランダムで決める */
	private bool _selectRandom = false;
	/** 名前 */
	private string _tmpName;

    /** アセットバンドル：準備OK？ */
    private bool _assetBundleReady = false;

    /** ダウンロード中か */
    private bool _onDownload = false;

    /** チュートリアルスキップ時のステップ */
    int _skipStep = 0;
    /** チュートリアルステップ */
    int _step = 0;

    /// <summary>
    /// Queues the five textures at high priority and voice clips 1 to 9 (the loop starts at 1 and
    /// stops before 10), then starts the coroutine that polls for them under the same names.
    /// </summary>
    void RequestAssetBundle()
    {
        // Cleared first, so WaitAssetBundle holds until the new coroutine finishes.
        _assetBundleReady = false;

        // アセットバンドルを読み込んでおく
        for (int i = 0; i < _assetBundleName.Length; i++)
        {
            string pathName = "Bundle/Tutorial";
            AssetBundleManager.Get().LoadRequest(typeof(Texture2D), pathName, _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
        }

        int voiceNum = 10;
        for (int i = 1; i < voiceNum; i++)
        {
            var filename = "VOICE_Tutorial_OP_" + i;
            var path = "Bundle/Voice";
            AssetBundleManager.Get().LoadRequest(typeof(AudioClip), path, filename);
        }

        // Started by name, so OnDestroy can stop it with StopCoroutine using the same string.
        StartCoroutine("LoadAssetBundle");
    }

    /// <summary>
    /// Polls GetObject once per frame for each texture in order, then for each voice clip, with no
    /// timeout. If any asset never arrives, _assetBundleReady stays false and the sequence stays in
    /// WaitAssetBundle.
    /// </summary>
    IEnumerator LoadAssetBundle()
    {
        AssetBundleManager bundleManager = AssetBundleManager.Get();

        Texture2D texture = null;

        for (int i = 0; i < _assetBundleName.Length; i++)
        {
            texture = null;

            while (texture == null)
            {
                texture = (bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D);
                yield return null;
            }
            // 読みだし終わったら、個々にテクスチャを差し込む
            _AssetBundleTexture[i].mainTexture = texture;
            _AssetBundleTexture[i].enabled = true;
            _AssetBundleTexture[i].MarkAsChangedLite();
        }

        // イントロ再生に先立って、各キャラクターのボイスを読み込んでおく
        int voiceNum = 10;
        for (int i = 1; i < voiceNum; i++)
        {
            AudioClip audio =  null;

            string filename = "VOICE_Tutorial_OP_" + i;

            // The clips are not stored; the loop only waits until GetObject returns each one.
            while (audio == null)
            {
                audio = (bundleManager.GetObject(typeof(AudioClip), filename) as AudioClip);
                yield return null;
            }
        }

        _assetBundleReady = true;

        yield return null;
    }

    void OnDestroy()
    {
        StopCoroutine("LoadAssetBundle");
    }

	// Use this for initialization
	void Start()
    {
        // Requests go out first, so they load while the game data refreshes.
        RequestAssetBundle();

        _step = 0;

		_nullDLIcon.SetActive(false);
        _btnSkipTutorial.SetActive(false);
        _nullTxtInput.SetActive(false);

        // Starting at 15 means the first SelectRandom press shows index 16. The index then wraps
        // modulo the 20 names.
        _randomNameIdx = 15;
        _selectRandom = false;

        TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();

        // The config flag picks one of two drama scripts. Either is then loaded at label "2" or
        // "1", depending on the saved step.
        if (DataManager.config.tutorial_name_skip)
        {
            _dramaTxt = (Resources.Load ("Data/Drama/main0-Av02")) as TextAsset;
        }
        else
        {
		    _dramaTxt = (Resources.Load ("Data/Drama/main0-Av01")) as TextAsset;
        }

        // 終了間際の位置までに飛ばす
        if (step == TutorialManager.TutorialStep.IntroEnd)
        {
			// The IntroEnd step resumes at label "2" and skips the intro animation. Other steps
			// use label "1", and UserNameEntry also skips the animation.
			_tutorialDialog.LoadDramaData(_dramaTxt.text, "2");
            _tutorialDialog.HidePanel();
            _nullIntroEvent.gameObject.SetActive(false);
        }
        else
        {
            _tutorialDialog.LoadDramaData(_dramaTxt.text, "1");
            _tutorialDialog.HidePanel();
            if (step == TutorialManager.TutorialStep.UserNameEntry)
            {
                _nullIntroEvent.gameObject.SetActive(false);
            }
        }

        _state = SeqIntro.SeqState.GameDataInitWait;

        // The progress icon stays up until updateAllData calls back.
        SequenceManager.ShowProgressIcon(true);

        DataManager.accessor.updateAllData((result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            // Unity's overloaded equality reports a destroyed component as null, so the callback
            // stops if this object was destroyed while the request ran.
            if (this == null)
            {
                // シーンが切り替わってた
                return;
            } // if

			SequenceManager.ShowProgressIcon(false);

			int playerId = 0;
			if (int.TryParse(DataManager.user.player.open_id, out playerId) == true)
			{
				// "#,0" adds group separators: open_id "1234567" is stored as "ID:1,234,567" under
				// a culture that groups with commas. A non-numeric id stores nothing.
				string youId = "ID:" + playerId.ToString("#,0");
				PlayerPrefs.SetString("YourID", youId);
			}
            
			// Players at or before the Start step download the tutorial bundle list and see the
			// intro animation. Later steps start the tutorial at the saved step and go straight to
			// loading the drama.
			if (step <= TutorialManager.TutorialStep.Start)
            {
				DataManager.accessor.getTutorialBundleFiles((DP_RESULT res, List<string> list) => 
				{
                    // The download and the state change both happen in this callback, so Update
                    // idles in GameDataInitWait until the list arrives.
                    StartDataDownload(list);

                    _state = SeqState.WaitAssetBundle;
                    return;
				});
            }
            else
            {
                TutorialManager.StartTutorial(step, false);

                _state = SeqState.LoadingDramaData;

                // FinishTransition is called here because this path skips WaitAssetBundle, which
                // makes the same call on the other path.
                SequenceManager.FinishTransition();
            } // if

        });
    }
	
    /// <summary>
    /// Marks a download in progress, which Update checks each frame through CheckDownload. It also
    /// switches bundle errors to forced retry and blocks the idle timer; OnDisable or a confirmed
    /// name restores both.
    /// </summary>
    void StartDataDownload(List<string> files)
    {
        _onDownload = true;

        // チュートリアルアイコンを表示
        _nullDLIcon.SetActive(true);

        // チュートリアル用のダウンロードエラーハンドリングを使用する
        var handleMode = AssetBundleManager.ErrorHandleMode.TutorialForceRetry;
        AssetBundleManager.Get().SetDownloadErrorHandle(handleMode);

        // スリープタイマー抑止
        NativePlugin.AvoidIdleTimer(true);

        string prefixOfUnzipPath = "Bundle/";
        AssetBundleManager bundleManager = AssetBundleManager.Get();

        foreach (var file in files)
        {
            int lastSlash = file.LastIndexOf('/');
            int lastDot = file.LastIndexOf('.');

            var path = file.Substring(0, lastSlash);
            // Each entry is split at its last slash and last dot, so "dir/sub/name.ext" becomes
            // path "dir/sub" and name "name", requested under "Bundle/dir/sub". An entry without a
            // slash, or with its last dot before the last slash, makes Substring throw.
            var filename = file.Substring(lastSlash+1, lastDot - (lastSlash+1));

            bundleManager.DownloadRequest(typeof(UnityEngine.Object), prefixOfUnzipPath+path, filename, AssetBundleManager.ePriority.Low, false);
        }
    }

    // 上でダウンロードしていたので処理を戻さなければいけない
    void OnDisable ()
	{
        // ダウンロードエラーハンドリング
        AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);

        // スリープタイマー抑止解除
        NativePlugin.AvoidIdleTimer(false);
    }

    /** ダウンロードの終了判定 */
    void CheckDownload()
    {
        // Completion is judged by GetLoadRequestNum reaching 0, not by the file list itself, and
        // it hides the download icon once.
        if (_onDownload)
        {
            // ロードリクエストが0になったら完了とする
            if (AssetBundleManager.Get().GetLoadRequestNum() == 0)
            {
                _nullDLIcon.SetActive(false);
                _onDownload = false;
            }
        }
    }

	// Update is called once per frame
	void Update()
    {
        if (_onDownload)
        {
            CheckDownload();
        }

		switch (_state)
		{
            case SeqState.SkippingTutorial:
                break;

			case SeqState.WaitAssetBundle:
            {
                if (_assetBundleReady == false)
                {
                    // Polled each frame until the coroutine sets the flag.
                    break;
                }

                SequenceManager.FinishTransition();

                _state = SeqState.Introduction;
                // The intro animation and the background music start in the same frame the
                // transition finishes.
                _nullIntroEvent.Play();
                SoundManager.GetBgmPlayer().Play("BGM_PROLOGUE");
            }
            break;

            case SeqState.Introduction:
            {
                if (_nullIntroEvent.isPlaying)
                {
                    break;
                }

                // Proceed is set before the server call, so this branch does not call
                // proceedTutorial again on later frames while it is pending.
                _state = SeqState.Proceed;
                DataManager.accessor.proceedTutorial((DP_RESULT t0) =>
                {
                    _nullIntroEvent.gameObject.SetActive(false);
                    // In the callback, the intro object is hidden, the prologue music fades over 4
                    // seconds and the IntroDrama step starts; after that, the drama load is
                    // polled.
                    SoundManager.GetBgmPlayer().FadeOut(4.0f);
                    TutorialManager.StartTutorial(TutorialManager.TutorialStep.IntroDrama, false);

                    _state = SeqState.LoadingDramaData;

                    _step++;
                }, 0);
            }
            break;

            case SeqState.LoadingDramaData:
            {
                // StartEvent runs once, when the dialog textures are ready. A saved IntroEnd step
                // then goes to GamePrologue, and any other step goes to NameEntry.
                if (_tutorialDialog.IsTextureReady() == true)
                {
                    _tutorialDialog.StartEvent(this.gameObject);

                    TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();
                    if (step == TutorialManager.TutorialStep.IntroEnd)
                    {
                        _state = SeqState.GamePrologue;
                    }
                    else 
                    {
                        _state = SeqState.NameEntry;
                    }
                }
            }
            break;

            case SeqState.NameEntry:
                {
                    // アセットバンドルのダウンロード
                    if (AssetBundleManager.Get().GetLoadRequestNum() == 0)
                    {
                        NativePlugin.AvoidIdleTimer(false);
                    }
                }
                break;

            case SeqState.Comment:
            {
                if (_tutorialDialog.IsEnd() == false)
                {
                    break;
                }

                // GamePrologue is set first, so this runs once. Push options are turned on locally
                // in three PlayerPrefs keys and five player option flags, then sent to the server
                // behind a non-blocking progress icon.
                _state = SeqState.GamePrologue;

                // プッシュを通知
                PlayerPrefs.SetInt("PushEnable", 1);
                PlayerPrefs.SetInt("PushRaid", 1);
                PlayerPrefs.SetInt("PushRecover", 1);
                DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, true);
                DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, true);
                DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
                DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_SEARCH_FINISH, true);
                DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_TEACHER, true);

                SequenceManager.ShowProgressIconNonBlock(true);
                DataManager.accessor.updateOptionFlag((DP_RESULT res) =>
                {
                    SequenceManager.ShowProgressIconNonBlock(false);
                });
            }
			break;

            case SeqState.GamePrologue:
            {
                // ドラマ終了かつアセットの読み込み完了を待つ
                if ((_tutorialDialog.IsEnd() == false) || (AssetBundleManager.Get().GetLoadRequestNum() != 0))
                {
                    break;
                }

                // Proceed blocks re-entry during the server call. The callback ends the
                // transition, starts the IntroEnd step, moves to the next tutorial sequence and
                // parks this state machine at Max, which Update ignores.
                _state = SeqState.Proceed;
                SequenceManager.ShowProgressIcon(true);
                DataManager.accessor.proceedTutorial((DP_RESULT t2) =>
                {
                    SequenceManager.FinishTransition();
                    TutorialManager.StartTutorial(TutorialManager.TutorialStep.IntroEnd, false);
                    SequenceManager.ShowProgressIcon(false);
                    TutorialManager.NextTutorialSequence(true);
                    SeqReward.ClearNewCardList();

                    _state = SeqState.Max;
                }, 2);
            }
            break;
		}
	}

    /** フレーム毎にランダム選択を解除 */
    void LateUpdate()
    {
        // Reset at the end of each frame, so SelectRandom advances the name at most once per frame
        // even if it is called more than once.
        _selectRandom = false;
    }

    /** チュートリアルをスキップして進める */
    void OnClickSkipTutorial()
    {
        _skipTutorial = true;
        _btnSkipTutorial.SetActive(false);
    }

    /** シーケンスからの命令が来たときの処理 */
    void SequenceCommand(string cmd)
    {
        // Commands arrive as literal strings, and unknown ones are ignored.
        if (cmd == "ShowCommonDialog")
        {
            SetPlayerNameInfo();
        }
		else if (cmd == "ShowNameDialog")
		{
			_nullTxtInput.SetActive(true);
            // The input opens with the current random name, which also becomes the fallback kept
            // in _tmpName.
            _inputName.text = _randomNames[_randomNameIdx];
			_tmpName = _inputName.text;
        }
		else if (cmd == "SetName")
		{
			// SetName skips the text input and the confirmation: the current random name is
			// converted with ToZenkaku and sent directly, without the length check in
			// SetPlayerName.
			_inputName.text = _randomNames[_randomNameIdx];
			_tmpName = _inputName.text;
			_inputName.text = _inputName.text.ToZenkaku();
			SetPlayerNameOnly(_inputName.text);
		}
		else if (cmd == "HidePanel")
        {
            _tutorialDialog.HidePanel();
        }
    }

    /** ランダムで名前を決める */
	void SelectRandom()
	{
		if (_selectRandom == true) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_selectRandom = true;
		// Example: index 19 wraps to 0, since there are 20 names.
		_randomNameIdx = (_randomNameIdx + 1) % _randomNames.Length;
		_inputName.text = _randomNames [_randomNameIdx];
		_tmpName = _inputName.text;
	}

	/** 入力文字を決定した */
	void DecideInput()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Both buttons stay disabled until the confirmation is cancelled or the error dialog is
		// closed.
		_selectRandomName.isEnabled = false;
		_decideName.isEnabled = false;
		_inputName.text = _inputName.text.ToZenkaku();
		SetPlayerName(_inputName.text);
	}

    /** プレイヤー名登録 */
    void SetPlayerName(string input)
    {
        string input2 = input.Replace(" ", string.Empty);
        input2 = input2.Replace("　", string.Empty);
        bool isInputName = (input2.Length > 0 && input.Length <= 6);

        if (isInputName)
        {
            // Proceed holds the state while the confirmation dialog is open.
            _state = SeqState.Proceed;
            GameObject panelObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            PanelCommonDialog panel = panelObj.GetComponent<PanelCommonDialog>();
            string message = "プレイヤー名\n";
            message += "「" + input + "」で\n";
            message += "よろしいですか？";
            panel.SetCommonDialog(delegate (bool ret)
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    // シーンが切り替わってた
                    return;
                } // if

                panel.Dismiss(true);
                panel = null;
                if (ret)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");

                    _nullDLIcon.SetActive(false);
                    SequenceManager.ShowProgressIcon(true);

                    DataManager.accessor.proceedTutorialWithName((DP_RESULT t1) =>
                    {
                        SequenceManager.ShowProgressIcon(false);
                        // On an OK result, the state moves to Comment, pending load requests are
                        // cancelled, error handling and the idle timer are restored as OnDisable
                        // does, and the drama resumes with the new name. Any other result shows
                        // the error dialog.
                        if (t1 == DP_RESULT.OK)
                        {
                            _state = SeqState.Comment;
                            _step++;

                            // 未処理のアセットを消す
                            if (AssetBundleManager.Get().GetLoadRequestNum() > 0)
                            {
                                AssetBundleManager.Get().CancelRequestAll();

                            }
                            var handleMode = AssetBundleManager.ErrorHandleMode.QueryRetry;
                            AssetBundleManager.Get().SetDownloadErrorHandle(handleMode);

                            // スリープタイマー抑止解除
                            NativePlugin.AvoidIdleTimer(false);

                            _nullTxtInput.SetActive(false);
                            _tutorialDialog.SetPlayerName();
                            _tutorialDialog.ResumeTutorialEvent();

                            // Fox開始
                            FoxSupport.TutorialStart();

                            // The name is registered with the SDK bridge twice, as the signup base
                            // name and as the user name, naming this object and the empty
                            // DummyLobiSignupWithBaseNameCallback method as the reply target.
                            Kayac.Lobi.SDK.LobiCoreAPIBridge.SignupWithBaseName(this.name, "DummyLobiSignupWithBaseNameCallback", input);
							Kayac.Lobi.SDK.LobiCoreAPIBridge.UpdateUserName(this.name, "DummyLobiSignupWithBaseNameCallback", input);
                        }
                        else
                        {
                            SetNameErrorDialog();
                        }
                    }, 1, input, input);
                }
                else
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                    _selectRandomName.isEnabled = true;
                    _decideName.isEnabled = true;
                    // Cancelling re-enables both buttons and returns to NameEntry, so the player
                    // can edit the name.
                    _state = SeqState.NameEntry;
                }
            }, PanelCommonDialog.TitleType.None, string.Empty, message, true, true);
            panel.SetOKButtonTxt("はい");
            panel.SetCancelButtonTxt("いいえ");
        }
        else
        {
            SetNameErrorDialog();
        }
    }

	void SetPlayerNameOnly(string input)
	{
		// Proceed holds the state while the server call runs; a failed result opens the name
		// input with the error dialog, as in SetPlayerName.
		_state = SeqState.Proceed;
		
		_nullDLIcon.SetActive(false);
		SequenceManager.ShowProgressIcon(true);
		
		// 名前を変更する
		DataManager.accessor.proceedTutorialWithName((DP_RESULT t1) =>
		{
			SequenceManager.ShowProgressIcon(false);
			if (t1 == DP_RESULT.OK)
			{
				_state = SeqState.Comment;
				_step++;
				
				// 未処理のアセットを消す
				if (AssetBundleManager.Get().GetLoadRequestNum() > 0)
				{
					AssetBundleManager.Get().CancelRequestAll();
					
				}
				var handleMode = AssetBundleManager.ErrorHandleMode.QueryRetry;
				AssetBundleManager.Get().SetDownloadErrorHandle(handleMode);
				
				// スリープタイマー抑止解除
				NativePlugin.AvoidIdleTimer(false);
				
				_nullTxtInput.SetActive(false);
				_tutorialDialog.SetPlayerName();
				_tutorialDialog.ResumeTutorialEvent();
				// Fox開始
				FoxSupport.TutorialStart();
				
				Kayac.Lobi.SDK.LobiCoreAPIBridge.SignupWithBaseName(this.name, "DummyLobiSignupWithBaseNameCallback", input);
				Kayac.Lobi.SDK.LobiCoreAPIBridge.UpdateUserName(this.name, "DummyLobiSignupWithBaseNameCallback", input);
			}
			else
			{
				_state = SeqState.NameEntry;
				_nullTxtInput.SetActive(true);
				SetNameErrorDialog();
			}
		}, 1, input, input);
	}
	
    /// <summary>
    /// Has no body, so anything passed to it is ignored.
    /// </summary>
    private void DummyLobiSignupWithBaseNameCallback(string message)
    {
    }
    
    /** 名前が不正であるコモン表示 */
    void SetNameErrorDialog()
	{
		GameObject panelObj = NGUITools.AddChild (_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog panel = panelObj.GetComponent<PanelCommonDialog>();
		string message = "入力された名前は、使用できません。\n";
		message += "※名前は最大６文字です。絵文字や\n";
		message += "特殊な文字は、使用できません。";
		panel.SetCommonDialog(delegate (bool ret) {

            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                // シーンが切り替わってた
                return;
            } // if

            SoundManager.GetSePlayer().PlaySE ("SE_FIX");
			panel.Dismiss(true);
			panel = null;

			// Closing the error dialog resets the input to the current random name and re-enables
			// both buttons for another try.
			_inputName.text = _randomNames[_randomNameIdx];
			_tmpName = _inputName.text;
			_selectRandomName.isEnabled = true;
			_decideName.isEnabled = true;

		}, PanelCommonDialog.TitleType.None, string.Empty, message, true, false);
		panel.SetOKButtonTxt("OK");
	}

    /** プレイヤー名注意点の表示 */
    void SetPlayerNameInfo()
    {
        GameObject panelObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        PanelCommonDialog panel = panelObj.GetComponent<PanelCommonDialog>();
        string message = "名前を６文字以内で入力しましょう。\n\n";
        message += "名前はチュートリアル終了後\n";
        message += "メニューからいつでも変更ができます";
        panel.SetCommonDialog(delegate (bool ret) {

            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                // シーンが切り替わってた
                return;
            } // if

            SoundManager.GetSePlayer().PlaySE("SE_FIX");
            panel.Dismiss(true);
            panel = null;
            // The drama resumes only after the player closes this note, so the script waits on it.
            _tutorialDialog.ResumeTutorialEvent();
        }, PanelCommonDialog.TitleType.TextOnly, "■名前について■", message, true, false);
        panel.SetOKButtonTxt("OK");
    }

    /** 名前入力の後処理 */
	void OnSubmitName(string inputTxt)
	{
		// An empty submit restores the last kept name. Otherwise the text is converted with
		// ToZenkaku and becomes the new fallback.
		if (string.IsNullOrEmpty (inputTxt) == true) {
			_inputName.text = _tmpName;
		} 
		else {
			inputTxt = inputTxt.ToZenkaku();
            _inputName.text = inputTxt;
			_tmpName = inputTxt;
		}
	}
}
