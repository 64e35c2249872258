/*
 * Runs a card-compose tutorial as a state machine that Update advances. StartTutorial attaches a
 * tutorial dialog panel if there is none, loads a drama script for the current chapter, disables
 * scrolling in the card list and enters WaitLoad. From then on, Update polls the dialog and the
 * card list panel. HoldTutorialDrama records a keyword that pauses progress; Update or OnTapGUI
 * later sees the matching condition, clears it and calls ResumeTutorialEvent. DisableInputExcept
 * pulls one collider to z -20 and remembers its old depth, which OnTapGUI puts back, while
 * SetPointerIcon and SequenceCommand map string keywords to pointer positions and panel actions.
 */
#define _USE_FOX_

using UnityEngine;
using System;

public class SeqComposeTutorial : MonoBehaviour {
	/** シーケンス状態 */
	public enum TutorialSeqState
	{
		/** ドラマスクリプトが読み込まれるまで待機中 */
		WaitLoad = 0,

        /// <summary>
        /// Waits under the hold keyword "CardListIn" for the card list panel to slide in, then
        /// moves to Tutorial_CardSelect.
        /// </summary>
        Tutorial_Compose,
        /// <summary>
        /// Waits under "CardListOut" for the card list panel to leave. The first exit returns to
        /// Tutorial_Compose and the second moves on to ExecCompose, as tracked by _isBaseDecided.
        /// </summary>
        Tutorial_CardSelect,
        /// <summary>
        /// Left only from OnTapGUI, under the hold keyword "UserInput", once the drama reports its
        /// end.
        /// </summary>
        ExecCompose,
        /// <summary>
        /// Reached directly from WaitLoad when the chapter number is not 9, and left when the drama
        /// ends.
        /// </summary>
        ResultComment,
        
        /** ドラマ終了 */
        DramaEnd,

		/** 未実行 */
		None,

		/// <summary>
		/// Update compares states by their order and does nothing from DramaEnd onward, so None and
		/// Max also stop it. Any new state that needs polling must sit before DramaEnd.
		/// </summary>
		Max
	}

    // コマンド定義
    enum PointCommand
    {
        /// <summary>
        /// Keywords are matched to member names by Enum.Parse, which is case sensitive and also
        /// accepts numeric strings, so "2" gives BaseCard. Any string that fails to parse becomes
        /// Error, which neither switch handles.
        /// </summary>
        Error = -1,

        BaseFrame = 0,
        ResourceFrame,
        BaseCard,
        ResourceCard,

        DecideResourceBtn,
        ExecButton,

        Max
    };

    // メモコマンド
    enum TutorialCommand
    {
        /// <summary>
        /// Parsed by name in SequenceCommand the same way. Error and Max fall through its switch
        /// with no action.
        /// </summary>
        Error = -1,

        /** ダイアログ非表示 */
        HidePanel,
        /** 使用する資源カードを表示させる */
        ShowResourceCard,

        Max
    };

    /** カードリスト */
    public PanelCardList _panelCardList;

    /** 当たり判定：強化カードリスト枠 */
    public BoxCollider _colliderBaseFrame;
    /** 当たり判定：資源カードリスト枠 */
    public BoxCollider _colliderResFrame;
    /** 当たり判定：素材カード配置OKボタン */
    public BoxCollider _colliderDecideResBtn;
    /** 当たり判定：強化実行ボタン */
    public BoxCollider _colliderExecBtn;

    /** ドラマ */
    private PanelTutorialDialog _panelTutorial;

    /** 保留中フラグ */
    private bool _isHolding;
    /** 保持しているキーワード */
    private string _holdCommand;

    /** 床判定用 */
    private BoxCollider _activeCollider;
    /** 床判定用：奥行のパラメータ保持用 */
    private float _colliderDepth;

	/** 状態 */
	private TutorialSeqState _state;

    /// <summary>
    /// False until the card list has been closed once in Tutorial_CardSelect. It makes that state
    /// loop back to Tutorial_Compose exactly once before it goes to ExecCompose.
    /// </summary>
    private bool _isBaseDecided;

	void Awake()
	{
		// Starting at None keeps Update idle, and a null panel makes OnTapGUI return early, until
		// StartTutorial runs.
		_panelTutorial = null;
        _isHolding = false;
        _holdCommand = string.Empty;
        _activeCollider = null;
        _colliderDepth = 0.0f;
        _state = TutorialSeqState.None;
        _isBaseDecided = false;
	}

	void Update()
	{
		if (TutorialSeqState.DramaEnd <= _state)
		{
			return;
		}
			
		switch (_state)
		{
		case TutorialSeqState.WaitLoad:
		{
			// Polled every frame. StartEvent runs once, because the state changes in the same
			// frame.
			if (_panelTutorial.IsTextureReady() == true)
			{
				_panelTutorial.StartEvent(this.gameObject);

                int chapterNo = TutorialManager.GetCurrentChapterNo();
                // Chapter 9 gets the full compose walkthrough; any other chapter goes straight to
                // the closing comment.
                if (chapterNo == 9)
                {
                    _state = TutorialSeqState.Tutorial_Compose;
                }
                else
                {
                    _state = TutorialSeqState.ResultComment;
                }
			}	
		}
			break;
        case TutorialSeqState.Tutorial_Compose:
            {
                // The keyword comes from HoldTutorialDrama. Until it is held, the panel is not
                // even checked, so a panel that is already in does not advance the tutorial on its
                // own.
                if (_isHolding && (_holdCommand == "CardListIn"))
                {
                    if (_panelCardList.IsPanelIn())
                    {
                        _isHolding = false;
                        _holdCommand = string.Empty;

                        _state = TutorialSeqState.Tutorial_CardSelect;

                        _panelTutorial.ResumeTutorialEvent();
                    } // if
                }
            }
            break;
        case TutorialSeqState.Tutorial_CardSelect:
            {
                if (_isHolding && (_holdCommand == "CardListOut"))
                {
                    if (_panelCardList.IsPanelIn() == false)
                    {
                        _isHolding = false;
                        _holdCommand = string.Empty;

                        // Example: the first "CardListOut" finds _isBaseDecided false, sets it
                        // true and returns to Tutorial_Compose; the second finds it true and goes
                        // to ExecCompose.
                        if (_isBaseDecided)
                        {
                            _state = TutorialSeqState.ExecCompose;
                        }
                        else
                        {
                            _isBaseDecided = true;
                            _state = TutorialSeqState.Tutorial_Compose;
                        }

                        _panelTutorial.ResumeTutorialEvent();
                    } // if
                }
            }
            break;
        case TutorialSeqState.ResultComment:
            {
                if (_panelTutorial.IsEnd() == true)
                {
                    _state = TutorialSeqState.DramaEnd;
                    // The chapter advances before the switch to the "Map" sequence, and DramaEnd
                    // stops further polling in the meantime.
                    TutorialManager.NextChapter();

                    SequenceManager.ChangeSequence("Map");
                }
            }
            break;
		}

        if (Input.GetKeyDown(KeyCode.D))
        {
            int chapterNo = TutorialManager.GetCurrentChapterNo();
        }
	}

    /** チュートリアル開始 */
	public void StartTutorial()
	{
		// 吹き出しオーナーを取得
		if (_panelTutorial == null)
		{
			// パネルをぶら下げる
			GameObject panelObj = NGUITools.AddChild(this.gameObject, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject);
			// The panel is created only once; later calls reuse it and just reload the drama.
			_panelTutorial = panelObj.GetComponent<PanelTutorialDialog>();
		}

        var scriptFilePath = "Data/Drama/main0-Dv01";
		var dramaText = (Resources.Load(scriptFilePath)) as TextAsset;
        var chapterNo = TutorialManager.GetCurrentChapterNo();
        // The chapter number goes in as a string, so chapter 9 becomes "9".
        _panelTutorial.LoadDramaData(dramaText.text, chapterNo.ToString());
		_panelTutorial.EnableTouchBlock(true);

        _panelCardList.DisableScrollList(true);

		// WaitLoad is set last, so Update starts polling the textures only after the drama load
		// has begun.
		_state = TutorialSeqState.WaitLoad;
	}

    /** シーケンスからの命令が来たときの処理 */
    void SequenceCommand(object param)
    {
        // A non-string param makes this cast throw. A null param makes Enum.Parse throw
        // ArgumentNullException, which the ArgumentException catch also handles, so null becomes
        // Error.
        string cmd = (string)param;
        TutorialCommand command = TutorialCommand.Error;

        try
        {
            command = (TutorialCommand)System.Enum.Parse(typeof(TutorialCommand), cmd);
        }
        catch (System.ArgumentException)
        {
            command = TutorialCommand.Error;
        }

        switch (command)
        {
        case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
            break;
        case TutorialCommand.ShowResourceCard:
            // Focuses card index 4, the same item that DisableInputExcept uses for ResourceCard.
            _panelCardList.SetFocus(4);
            break;
        }
    }

    /** 画面タップ */
    public void OnTapGUI()
    {
        if (_panelTutorial == null)
        {
            return;
        }

        // Every tap hides the dialog and puts the raised collider back at the depth
        // DisableInputExcept saved. _activeCollider stays set, so later taps reapply the same
        // depth with no further change.
        _panelTutorial.HidePanel();
        if (_activeCollider != null)
        {
            Vector3 center = _activeCollider.center;
            center.z = _colliderDepth;
            _activeCollider.center = center;
        }

        // カード操作待機中
        if (_isHolding)
        {
            // Each hold keyword is accepted in one state only; a tap with any other pairing leaves
            // the hold in place.
            if ((_state == TutorialSeqState.Tutorial_CardSelect) && (_holdCommand == "SelectResource"))
            {
                _isHolding = false;
                _holdCommand = string.Empty;

                _panelTutorial.ResumeTutorialEvent();
            }
            else if ((_state == TutorialSeqState.ExecCompose) && (_holdCommand == "UserInput"))
            {
                _isHolding = false;
                _holdCommand = string.Empty;

                _panelTutorial.ResumeTutorialEvent();

                // Ending here advances the chapter but, unlike ResultComment, does not change the
                // sequence.
                if (_panelTutorial.IsEnd() == true)
                {
                    _state = TutorialSeqState.DramaEnd;
                    TutorialManager.NextChapter();
                } // if
            }
        }
    }

    /** ポインタ配置 */
    void SetPointerIcon(string keyword)
    {
        // An unknown keyword leaves pos at (0, 0) and isArrow false, yet SetPointer is still
        // called, so the pointer moves to the origin. Only BaseFrame turns the arrow on.
        Vector2 pos = Vector2.zero;
        bool isArrow = false;

        PointCommand command = PointCommand.Error;

        try
        {
            command = (PointCommand)System.Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (System.ArgumentException)
        {
            command = PointCommand.Error;
        }

        switch (command)
        {
        case PointCommand.BaseFrame:
            pos.x = -380.0f;
            pos.y = 100.0f;
            isArrow = true;
            break;
        case PointCommand.ResourceFrame:
            pos.x = 0.0f;
            pos.y = 113.0f;
            break;
        case PointCommand.BaseCard:
            pos.x = -290.0f;
            pos.y = 50.0f;
            break;
        case PointCommand.ResourceCard:
            pos.x = 40.0f;
            pos.y = 50.0f;
            break;
        case PointCommand.DecideResourceBtn:
            pos.x = 380.0f;
            pos.y = -40.0f;
            break;
        case PointCommand.ExecButton:
            pos.x = 125.0f;
            pos.y = -240.0f;
            break;
        }

        _panelTutorial.SetPointer(pos, isArrow, false, false);
    }

    /** 特定の操作だけ許可 */
    void DisableInputExcept(string keyword)
    {
        PointCommand command = PointCommand.Error;

        try
        {
            command = (PointCommand)System.Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (System.ArgumentException)
        {
            command = PointCommand.Error;
        }

        // Cleared first, so an unknown keyword or a missing card leaves no collider to raise or
        // restore.
        _activeCollider = null;
        _colliderDepth = 0.0f;

        switch (command)
        {
        case PointCommand.BaseFrame:
            _activeCollider = _colliderBaseFrame;
            break;
        case PointCommand.ResourceFrame:
            _activeCollider = _colliderResFrame;
            break;
        case PointCommand.BaseCard:
            {
                // BaseCard uses card item 0 and ResourceCard uses item 4; if GetCardItem returns
                // null, the case ends with no collider.
                var cardObj = _panelCardList.GetCardItem(0);
                if (cardObj == null)
                {
                    break;
                }
                _activeCollider = cardObj.GetComponent<BoxCollider>();
            }
            break;
        case PointCommand.ResourceCard:
            {
                var cardObj = _panelCardList.GetCardItem(4);
                if (cardObj == null)
                {
                    break;
                }
                _activeCollider = cardObj.GetComponent<BoxCollider>();
            }
            break;
        case PointCommand.DecideResourceBtn:
            _activeCollider = _colliderDecideResBtn;
            break;
        case PointCommand.ExecButton:
            _activeCollider = _colliderExecBtn;
            break;
        }

        if (_activeCollider != null)
        {
            Vector3 center = _activeCollider.center;
            // Example: a center z of 0.5 is saved, the collider moves to z -20, and OnTapGUI later
            // sets it back to 0.5.
            _colliderDepth = center.z;
            center.z = -20.0f;
            _activeCollider.center = center;
        }
    }

    /** ドラマのコマンドを保持 */
    void HoldTutorialDrama(string cmd)
    {
        // Only one keyword is kept, so a new call replaces any hold not yet released.
        _isHolding = true;
        _holdCommand = cmd;
    }
}
