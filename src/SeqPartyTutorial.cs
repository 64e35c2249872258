/*
 * Runs the party screen's tutorial drama over the party list and card list panels. StartTutorial
 * creates the tutorial panel once. It then loads the part D drama for the current chapter, blocks
 * touches, stops both lists from scrolling and enters WaitLoad. Update starts the event when
 * textures are ready, then moves from Tutorial_PartyList to Tutorial_CardSelect to Comment as the
 * card list panel reports in during a CardListIn hold and out during a CardListOut hold. When the
 * drama ends in Comment, it advances the chapter and sends ExitSeqParty with "Map" to the party
 * sequence's object. SetPointerIcon, DisableInputExcept and HoldTutorialDrama place the pointer,
 * lift one collider and pause the drama; OnTapGUI hides the panel and restores the depth.
 */
using System;
using UnityEngine;


public class SeqPartyTutorial : MonoBehaviour
{
	//================================================================================
	// ■サブクラス
	public enum TutorialSeqState
	{
		WaitLoad,			// 読み込み待ち
		Tutorial_PartyList,	// チュートリアル遷移
		Tutorial_CardSelect,// カード切り替え遷移中
		Comment,			// チュートリアル報告
		/// <summary>
		/// Update returns early for DramaEnd and every later value through &gt;=, so the active
		/// states must stay before it.
		/// </summary>
		DramaEnd,			// 画面終了

		None,				// 何も無し

		Max,
	};


	// コマンド一覧
	enum TutorialCommand
	{
		Error = -1,
		HidePanel,
		ShowSubFrame,
		ShowExtraCard,
		Max,
	};


	// ポインタ一覧
	enum PointCommand
	{
		Error = -1,
		SubFrame,
		ExtraCard,
		Max,
	};



	//================================================================================
	// ■メンバ変数

	/// パーティシーケンス
	public SeqParty		_seqParty;

	/// パーティリストパネル
	public PanelPartyList	_panelPartyList;

	/// カード選択パネル
	public PanelCardList	_panelCardList;

	/// カード一覧ドラッグエリア
	public UIDraggablePanel _partyList;




	/// チュートリアルパネル
	PanelTutorialDialog	_panelTutorial;


	// ストップ
	bool					_isHolding;

	// ホールド・ユーザー入力待機
	string					_holdCommand;

	// 操作が有効なコライダ
	BoxCollider				_activeCollider;

	// アクティブ操作のコライダ深度退避用
	float					_colliderDepth;


	// ステート
	TutorialSeqState		_state;



	//================================================================================
	// ■メソッド

	//--------------------------------------------------------
	// Awake
	void Awake()
	{
		_panelTutorial		= null;
		_isHolding			= false;
		_holdCommand		= string.Empty;
		_activeCollider		= null;
		_colliderDepth		= 0f;
		// None keeps Update idle, and away from the null panel, until StartTutorial sets WaitLoad.
		_state				= TutorialSeqState.None;
	}


	//--------------------------------------------------------
	// Update
	void Update()
	{
		// チュートリアル終了なら何もしない
		if (_state >= TutorialSeqState.DramaEnd) {
			return;
		}

		// 各ステート処理
		switch (_state) {
		// パネル読み込み待ち
		case TutorialSeqState.WaitLoad:
			if (_panelTutorial.IsTextureReady()) {
				// テクスチャ準備完了時に読み上げ開始
				_panelTutorial.StartEvent(this.gameObject);
				_state = TutorialSeqState.Tutorial_PartyList;
			}
			break;


		// 遷移チュートリアル：パーティリスト
		case TutorialSeqState.Tutorial_PartyList:
			// ホールド中
			if (_isHolding) {
				// ホールド理由が一致ならホールド解除
				if ((_holdCommand == "CardListIn") && (_panelCardList.IsPanelIn())) {
					_isHolding = false;
					_holdCommand = string.Empty;
					// Each release also advances the state, so CardListIn is honoured only in
					// Tutorial_PartyList and CardListOut only in Tutorial_CardSelect.
					_state = TutorialSeqState.Tutorial_CardSelect;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			break;


		// 遷移チュートリアル：カード選択
		case TutorialSeqState.Tutorial_CardSelect:
			// ホールド中
			if (_isHolding) {
				// ホールド理由が一致ならホールド解除
				if ((_holdCommand == "CardListOut") && (!_panelCardList.IsPanelIn())) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_state = TutorialSeqState.Comment;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			break;


		// チュートリアル報告
		case TutorialSeqState.Comment:
			// 終了かどうかをprojectから取得
			if (_panelTutorial.IsEnd()) {
				// Entering DramaEnd first makes later frames return early, so NextChapter and
				// ExitSeqParty run once.
				_state = TutorialSeqState.DramaEnd;

				TutorialManager.NextChapter();
				// Unity's SendMessage calls ExitSeqParty on the components of the party sequence's
				// object, passing "Map".
				_seqParty.gameObject.SendMessage("ExitSeqParty", "Map");
			}
			break;
		}

		return;
	}


	//--------------------------------------------------------
	// チュートリアルスタート
	public void StartTutorial()
	{
		if (_panelTutorial == null) {
			GameObject obj = NGUITools.AddChild(this.gameObject, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject);
			_panelTutorial = obj.GetComponent<PanelTutorialDialog>();
		}

		// Part D's drama is always loaded here, whatever the current part name.
		string dramaTxtName = "Data/Drama/" + "main0-Dv01";
		TextAsset curDramaTxt = Resources.Load(dramaTxtName) as TextAsset;
		int curChapterNo = TutorialManager.GetCurrentChapterNo();
		_panelTutorial.LoadDramaData(curDramaTxt.text, curChapterNo.ToString());
		_panelTutorial.EnableTouchBlock(true);


		// リスト側の動作も止める
		_panelPartyList.DisableScrollList(true);
		_panelCardList.DisableScrollList(true);


		_state = TutorialSeqState.WaitLoad;

		return;
	}


	//--------------------------------------------------------
	// シーケンスコマンド
	void SequenceCommand(object param)
	{
		// コマンド受付
		string command = (string)param;
		TutorialCommand cmdNo;
		try {
			cmdNo = (TutorialCommand)Enum.Parse(typeof(TutorialCommand), command);
		}
		catch (ArgumentException) {
			cmdNo = TutorialCommand.Error;
		}


		// コマンド個別処理
		switch (cmdNo) {
		// ドラマパネルを隠す
		case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
			break;


		// サブカードを表示
		case TutorialCommand.ShowSubFrame:
			// Moves the party list 500 units left of where it is now.
			_partyList.MoveRelative(new Vector3(-500f,0,0));
			break;

		// エキストラカードを表示
		case TutorialCommand.ShowExtraCard:
			// Index 4 is the same card that DisableInputExcept picks for ExtraCard.
			_panelCardList.SetFocus(4);
			break;
		}
		return;
	}


	//--------------------------------------------------------
	// OnTapGUI
	public void OnTapGUI()
	{
		// パネルクラスの生成チェック
		if (_panelTutorial == null) {
			return;
		}

		// ドラマのポインタアクションを消す
		_panelTutorial.HidePanel();

		// アクティブ操作が有効なら無効に戻す
		if (_activeCollider != null) {
			// Restores the depth saved by DisableInputExcept; a tap here never resumes the drama,
			// because holds are released only by Update.
			Vector3 center = _activeCollider.center;
			center.z = _colliderDepth;
			_activeCollider.center = center;
		}

		return;
	}


	//--------------------------------------------------------
	// ポインタの指定位置表示
	void SetPointerIcon(string keyword)
	{
		Vector2 screenPos = Vector2.zero;


		// 指定位置取得
		PointCommand cmdNo;
		try {
			cmdNo = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}
		catch (ArgumentException) {
			cmdNo = PointCommand.Error;
		}


		// 指定位置が見つかればポインタ配置
		switch (cmdNo) {
		// サブカードポジション
		case PointCommand.SubFrame:
			screenPos.x = 70f;
			screenPos.y = 60f;
			break;


		// エキストラカード
		case PointCommand.ExtraCard:
			screenPos.x = 40;
			screenPos.y = 50;
			break;
		}
		// An unparsed keyword leaves the pointer at (0, 0); both flags are always false here.
		_panelTutorial.SetPointer(screenPos, false, false, false);


		return;
	}


	//--------------------------------------------------------
	// コリジョンを落とす
	void DisableInputExcept(string keyword)
	{
		// 指定位置取得
		PointCommand cmdNo;
		try {
			cmdNo = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}
		catch (ArgumentException) {
			cmdNo = PointCommand.Error;
		}


		// 操作対象の初期化
		_activeCollider = null;
		_colliderDepth	= 0f;


		GameObject obj = null;


		// 指定位置が見つかればポインタ配置
		switch (cmdNo) {
		// サブカードポジション
		case PointCommand.SubFrame:
			obj = _panelPartyList.GetSubCardItem(0);	// 数値が見えている上部左をピックアップ
			if (obj == null) {
				break;
			}

			_activeCollider = obj.GetComponent<BoxCollider>();
			break;

		// エキストラカード
		case PointCommand.ExtraCard:
			obj = _panelCardList.GetCardItem(4);	//エキストラは4番固定
			if (obj == null) {
				break;
			}

			_activeCollider = obj.GetComponent<BoxCollider>();
			break;
		}


		// ピッキング深度を手前に
		if (_activeCollider != null) {
			Vector3 center = _activeCollider.center;
			_colliderDepth = center.z;
			// The original z is saved for OnTapGUI before being replaced with -20.
			center.z = -20f;
			_activeCollider.center = center;
		}

		return;
	}


	//--------------------------------------------------------
	// ストップコマンド
	void HoldTutorialDrama(string cmd)
	{
		// Overwrites any earlier hold; Update releases only CardListIn and CardListOut.
		_isHolding = true;
		_holdCommand = cmd;
		return;
	}
}
