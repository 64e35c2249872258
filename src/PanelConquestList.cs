/*
 * Shows a sideways-scrolling carousel of conquest windows made from three PanelConquestWindow
 * instances, which are reused as the player pages through the quests passed to Initialize.
 * _listIdx maps each slot (left, middle, right, at x = 0, cellSizeX and 2 × cellSizeX) to one of
 * the windows. A flick or arrow tap moves _curListIdx, rotates that map and refills the window
 * that wraps to the far end, placing it at once. It then sets _targetTrans and _lateTrans so that
 * Update slides the other two windows by one cell. Sliding and the back button only work after the
 * open tween ends and TweenEventReceiver sets isPanelEnable, and Initialize must run before any
 * paging or selectCommand.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelConquestList : MonoBehaviour
{
	//----------------------------------------------
	//define
	//----------------------------------------------
	//リストの枚数
	const int _listNum = 3;
	//リストのデフォルト表示インデックス
	const int _defaultCurrent = 1;
	//リストの入れ替えスピード
	const float _slideTime = 0.2f;

	//----------------------------------------------
	//serialized
	//----------------------------------------------
	//スプリングるぱねる君
	public SpringPanel _springPanel;
	//グリッド
	public UIGrid _gridPartyItems;
	//アニメーターーー
	public UITweener _tweener;
	public GameObject _arrowLeft;
	public GameObject _arrowRight;
	public GameObject[] _nullGridItems;
	//各表示アイテム格納パネル
	List<PanelConquestWindow> _conquestList;
	//親オブジェクト
	private GameObject _parent;
	//テクスチャマネージャ
	MapTextureManager _texManager;

	//各アイテムの横サイズ
	private float cellSizeX = 0;
	//リストのインデックス
	int[] _listIdx;
	//現在表示しているリストのインデックス
	int _curListIdx = 0;
	//フリック処理有効フラグ
	bool _enableFlick = false;
	//フリック座標
	Vector2 _flickStartPos;
	//ダイアログパネル
	private GameObject _nullCommonDialog;
	private PanelCommonDialog _commonDialog;
	private GameObject _nullRewardListDialog = null;

	//----------------------------------------------
	//private
	//----------------------------------------------
	GameObject[] _gridItems;
	//対象のクエスト一覧
	ConquestParam[] _questAll;
	/// <summary>
	/// _targetTrans is the signed distance of the current slide (+cellSizeX or -cellSizeX, 0 when
	/// idle) and _lateTrans the unsigned distance still left; _warpIdx is the slot whose window was
	/// placed directly and must not slide.
	/// </summary>
	private float _targetTrans = 0.0f;
	private float _lateTrans = 0.0f;
	private int _warpIdx = 0;
	bool isPanelEnable = false;
	/// <summary>
	/// False while a slide is running; the first idle frame after a slide snaps every window to its
	/// slot and sets this back to true, so the snap happens once.
	/// </summary>
	private bool isFixed;

	private PanelConquestWindow.ConquestWindowSelectType selectType;
	
	//====================================================================
	//mono
	//====================================================================
	private void Awake()
	{
		// The panel stays hidden until BringIn; the resets below let Initialize start from an
		// empty window list.
		this.gameObject.SetActive( false );
		//親オブジェクト
		_parent = null;
		//各表示アイテム格納パネル
		_conquestList = new List<PanelConquestWindow>();
		//現在表示しているリストのインデックス
		_curListIdx = 0;
		//フリック処理有効フラグ
		_enableFlick = false;
		//フリック座標
		_flickStartPos = Vector2.zero;
		_nullRewardListDialog = null;

		_listIdx = new int[_listNum];
		_targetTrans = 0.0f;
		_lateTrans = 0.0f;
		_warpIdx = 0;
		isPanelEnable = false;
		isFixed = true;
	}

	void Update()
	{
		// Back only closes the list while it is open and idle: no global input block, windows
		// exist, no common dialog is showing and the open tween has finished.
		if (SequenceManager.IsAndroidBack() &&
			SequenceManager.GetBlockFlag() == false &&
			this.gameObject.activeSelf == true &&
			_conquestList.Count > 0 &&
			_commonDialog == null &&
			isPanelEnable == true)
		{
			//選択画面閉じる
			for (int i = 0; i < _conquestList.Count; i++)
			{
					_conquestList[i].Dismiss(true);
			}
			//こちらも閉じる
			Dismiss();
		}

		// Runs every frame so a slide set up by a flick keeps advancing; it does nothing until
		// isPanelEnable is set.
		RewardPanelAnimation();
	}

	//フリック検知オブジェクト有効時
	private void OnEnable()
	{
		// Drag handlers are attached only while active and removed in OnDisable, so a hidden or
		// destroyed list does not react to gestures.
		FingerGestures.OnFingerDragBegin += ConquestList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += ConquestList_OnFingerDragMove;
	}

	//フリック検知オブジェクト無効時
	private void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= ConquestList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= ConquestList_OnFingerDragMove;
	}

	//====================================================================
	//public
	//====================================================================
	public void Initialize( MapTextureManager texManager, GameObject parent, ConquestParam[] selectedConquest )
	{
		// selectedConquest must hold at least one quest, because window 0 reads its last element;
		// it is kept in _questAll for later paging.
		_texManager = texManager;
		_parent = parent;
		_questAll = selectedConquest;

		//ダイアログのアクティブ、非アクティブを切り替える親オブジェクト
		if ( _nullRewardListDialog == null )
		{
			_nullRewardListDialog = GameObject.Find("Null_RewardListtItem");
		}
		// The Tips dialog needs at least two quests, any one of them with turn_end set, and a
		// stored value other than 3; storing 3 afterwards limits it to one showing per device.
		ConquestParam[] questAll = selectedConquest;
		//デイリー討伐隊出兵時へのTips表示
		//二回目の出撃の場合、且つ、奇数陣の敵拠点隊も含まれている場合に出現
		int numDaily = PlayerPrefs.GetInt("ConquestSecondChallengeIn");

		bool existOddCamp = false;
		if (questAll.Length >= 2)
		{
			for (int j = 0; j < questAll.Length; j++)
			{
				if (questAll[j].turn_end == true)
				{
					existOddCamp = true;
					break;
				}

			}
		}

		//Tipsダイアログの表示
		if ( numDaily != 3 && existOddCamp == true )
		{
			string messageContent = "討伐隊は、義勇軍拠点から敵拠点に向かっているため\n";
			messageContent += "同じキャラクターで、" + NGUIFontColorTag.red + "複数の敵拠点[-]には出撃できません。\nうまくパーティを分割させて\n敵拠点を攻略していきましょう！";

			//分割Tipsダイアログ生成
			CreateCommonDialog();
			// The OK callback closes the dialog and clears _commonDialog, which lets the back
			// handler in Update act again; the this == null check keeps it from touching a
			// destroyed Unity object.
			_commonDialog.SetCommonDialog(delegate(bool res)
 			{
				//タップしたら消す
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if (this == null) { return; }

				if (res == true)
				{
					SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
					_commonDialog.Dismiss( true );
					_commonDialog = null;
				}}, PanelCommonDialog.TitleType.CommonBase, "Tips：討伐隊をうまく分けよう！", messageContent, true, false );
			_commonDialog.SetOKButtonTxt("OK");
			//出現回数フラグを立てる
			PlayerPrefs.SetInt("ConquestSecondChallengeIn",3);

		}

		//リストに、選択したお宝入れボックスを追加
		GameObject objBox = null;
		//表示用
		int index = 0;
		// Builds exactly three windows, matching _listNum. Slot 0 gets the last quest, slots 1 and
		// 2 get quests 0 and 1, and a slot past the quest count falls back to quest 0. With two
		// quests the windows show 1, 0, 1; with one quest all three show quest 0. Slot i starts
		// mapped to window i, and later paging only rotates _listIdx.
		for ( int i = 0; i < 3; i++ )
		{
			//親にぶらさげる
			objBox = NGUITools.AddChild( _gridPartyItems.gameObject, Resources.Load( "2D/Prefab/NetEvent/Panel_ConquestWindow2" ) as GameObject );
			objBox.name = "ConquestWindow_" + i.ToString();

			//取得可能な仕様になったので
			PanelConquestWindow pcw = objBox.GetComponent<PanelConquestWindow>();
			//リストの最下段に入れてスクロールを処理費削減する
			if (i == 0)
			{
				pcw.InitWindow(gameObject, texManager, selectedConquest[selectedConquest.Length - 1].status, false, selectedConquest[selectedConquest.Length - 1]);
			}
			else if (i > 0)
			{

				//クリアしていないクエストがあったら描画（途中で途切れるねん）
				if (i <= selectedConquest.Length)
				{
					pcw.InitWindow(gameObject, texManager, selectedConquest[(i)-1].status, false, selectedConquest[(i)-1]);
				}
				else
				{
					pcw.InitWindow(gameObject, texManager, selectedConquest[0].status, false, selectedConquest[0]);
				}

			}


			//パネルリストに追加
			_conquestList.Add( pcw );

			//アイテムboxリストにもいれておく
			_listIdx[ i ] = index;
			index++;
		}
		//アイテムを詰めてリサイズ
		_gridPartyItems.Reposition();

		//ウインドウのX軸のリサイズ値
		cellSizeX = _gridPartyItems.cellWidth;

		//現在表示しているリスト
		_curListIdx = 0;
		//こういう処理が必要
		_enableFlick = false;
		//フリック座標
		_flickStartPos = Vector2.zero;

		// Arrows appear only when there is more than one quest, matching the check in
		// ConquestList_OnFingerDragBegin.
		if (_questAll.Length > 1 )
		{
			_arrowLeft.SetActive(true);
			_arrowRight.SetActive(true);
		}
		else
		{
			_arrowLeft.SetActive(false);
			_arrowRight.SetActive(false);
		}

		//すべて
		for (int i2 = 0; i2 < _listNum; i2++)
		{
			// Overrides the grid layout with exact slot positions, using the grid's cell width as
			// the step.
			setListPosition(i2);
		}
	}
	
	/// <summary>
	/// パネルを表示
	/// </summary>
	public void BringIn()
	{
		this.gameObject.SetActive( true );
		_tweener.Play( true );
		// Stays false until the open tween ends and TweenEventReceiver enables input and sliding.
		isPanelEnable = false;
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Dismiss()
	{
		// Closing only starts from a panel that was opened forward, so a second call during the
		// close does nothing.
		if ( _tweener.direction != AnimationOrTween.Direction.Forward )
			return;

		_tweener.Play( false );
		isPanelEnable = false;
	}

	/// <summary>
	/// バナー非表示処理
	/// バナーパネルで使用
	/// </summary>
	public bool IsExitBtnActive()
	{
		return this.gameObject.activeSelf;
	}

	//閉じるアニメーションの終了処理
	private void TweenEventReceiver()
	{
		// After the reverse (closing) play the panel destroys itself; after the forward play it
		// becomes interactive.
		if ( _tweener.direction != AnimationOrTween.Direction.Forward )
		{
			this.gameObject.SetActive( false );
			GameObject.Destroy( this.gameObject );
		}
		isPanelEnable = true;
	}

	/// <summary>
	/// フリック検知した瞬間の処理
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="fingerPos">Finger position.</param>
	/// <param name="startPos">Start position.</param>
	private void ConquestList_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		//一つだけならスワイプ無し
		if (_conquestList.Count <= 1)
		{
			_enableFlick = false;
			return;
		}
		//バトルを挟むと侵攻ウインドウが１つになるので、インデックス確認で入れ替え

		if (_questAll.Length <= 1)
		{
			_enableFlick = false;
			return;
		}

		// フリックを検知してよいかどうかチェック
		RaycastHit hit = UICamera.lastHit;
		// Only drags that start over the collider named ConquestListTouch can page the list.
		if ( hit.collider == null || hit.collider.name != "ConquestListTouch" )
		{
			_enableFlick = false;
			return;
		}

		//何かわからんこれがないとフリック処理しない
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}

	//フリック検知中の処理
	private void ConquestList_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		//フリック無効なら終了
		if ( _enableFlick == false )
			return;

		// Measured from the drag start, so the sign gives the direction: positive when the finger
		// moves right.
		float distance = fingerPos.x - _flickStartPos.x;

		//フリック中に指が10ピクセル以上動いたら次のリストに移行
		if ( Mathf.Abs( distance ) > 10.0f )
		{
			// Only the sign of the truncated distance matters downstream; clearing _enableFlick
			// makes one drag page at most once.
			FlickRewardList( (int)distance );
			_enableFlick = false;
		}
	}
	/// <summary>
	/// リワードリストのフリック処理
	/// </summary>
	private void FlickRewardList( int direction )
	{
		//戻る用リストインデックス
		int curIndex = 0;
		int newIndex = 0;
		//現在最後
		int endIndex = _curListIdx;

		// A positive direction steps _curListIdx down by one and a negative one steps it up; the
		// index may go below zero or beyond the quest count, and changeRewardList wraps it to a
		// page.
		if ( direction > 0 ) {
			curIndex = _curListIdx - 1;
			newIndex = _curListIdx + 1;
		}
		else {
			curIndex = _curListIdx + 1;
			newIndex = _curListIdx - 1;
		}

		_curListIdx = curIndex;
		//初期処理を呼ぶ
		changeRewardList(direction);

		_arrowLeft.SetActive(true);
		_arrowRight.SetActive(true);

	}

	/// <summary>
	/// Rotates the slot map by one, refills only the window that wraps from one end to the other,
	/// and leaves the rest of the motion to RewardPanelAnimation.
	/// </summary>
	private void changeRewardList( int direction )
	{
		//移動後のリストのインデックスから、各パネルのパラメーターを更新する

		//左か右か何か

		if ( direction > 0 )
		{
			//次に表示するidx
			int pageNo = 0;
			//次回ページ数
			if (_curListIdx < 1)
			{
				// C# % keeps the dividend's sign, so indices below 1 wrap from the end. With three
				// quests, 0 gives 2, -1 gives 1 and -3 gives 2; from 1 upward it is (_curListIdx -
				// 1) % length, so 1 gives 0.
				pageNo = _questAll.Length - 1 + (_curListIdx % _questAll.Length);
			}
			else
			{
				pageNo = (_curListIdx - 1) % _questAll.Length;
			}
			//リストのインデックスを入れ替える
			int[] idx = new int[_listNum];
			_listIdx.CopyTo( idx, 0 );
			// Right shift: the window in slot 2 wraps to slot 0 and the others move one slot
			// right.
			_listIdx[0] = idx[2];
			_listIdx[1] = idx[0];
			_listIdx[2] = idx[1];
			for ( int i = 0; i < _conquestList.Count; i++ )
			{
				PanelConquestWindow list = _conquestList[ _listIdx[ i ] ].GetComponent<PanelConquestWindow>();
				//動かした場合?ソート
				if ( i == 0 )
				{

					// The wrapped window is refilled and placed at slot 0 at once; the other two
					// slide +cellSizeX from their old positions.
					list.InitWindow(gameObject, _texManager, _questAll[pageNo].status, false, _questAll[pageNo]);
					setListPosition( i );
					//ワープさせる
					_warpIdx = i;
				}
				else
				{

					_targetTrans = cellSizeX;
					_lateTrans = cellSizeX;
				}
			}
		}
		else {
			//リストのインデックスを入れ替える
			//次の表示行数
			int pageNo = 0;
			// With three quests, 1 gives 2, 2 gives 0, -1 gives 0, -3 gives 1 and -2 gives 3 + 1 -
			// 2 = 2; a single quest always gives 0.
			if ( _curListIdx < 0 )
			{
				if (_questAll.Length == 1)
				{
					pageNo = 0;
				}
				else if ((_curListIdx % _questAll.Length) == -1)
				{
					pageNo = 0;
				}
				else if ((_curListIdx % _questAll.Length) == 0)
				{
					pageNo = 1;

				}
				else
				{
					pageNo = _questAll.Length + 1 + (_curListIdx % _questAll.Length);
				}
			}
			else
			{
				pageNo = (_curListIdx + 1) % _questAll.Length;
			}

			int[] idx = new int[_listNum];
			_listIdx.CopyTo( idx, 0 );
			// Left shift: slot 0's window wraps to slot 2 and the others move one slot left.
			_listIdx[0] = idx[1];
			_listIdx[1] = idx[2];
			_listIdx[2] = idx[0];
			for ( int i = 0; i < _conquestList.Count; i++ )
			{
				PanelConquestWindow list = _conquestList[ _listIdx[ i ] ].GetComponent<PanelConquestWindow>();
				//動かした場合?ソート
				if ( i == 2 )
				{
					// The wrapped window is refilled and placed at slot 2 at once; the others
					// slide -cellSizeX, while _lateTrans stays positive as the distance remaining.
					list.InitWindow(gameObject, _texManager, _questAll[pageNo].status, false, _questAll[pageNo]);
					setListPosition( i );
					//ワープさせる
					_warpIdx = i;
				}
				else
				{
					_targetTrans = -cellSizeX;
					_lateTrans = cellSizeX;
				}
			}
		}
	}

	/// <summary>
	/// リストのセットアップ
	/// </summary>
	/// <param name="idx"></param>
	private void setListPosition( int idx )
	{
		Vector3 boxPos;
		boxPos = new Vector3();
		CasinoRewardSelItem pcw = _conquestList[_listIdx[idx]].GetComponent<CasinoRewardSelItem>();
		// Slot idx sits at cellSizeX × idx in the grid's local space, for example 0, 300 and 600
		// for a 300-wide cell.
		boxPos.x = cellSizeX * (float)idx;
		boxPos.y = 0f;
		boxPos.z = 0f;
		_conquestList[_listIdx[ idx ]].transform.localPosition = boxPos;
	}


	/// <summary>
	/// 報酬一個当たりの表示
	/// </summary>
	private void RewardPanelAnimation()
	{
		// The per-frame step is _targetTrans × deltaTime / _slideTime, signed like _targetTrans:
		// with cellSizeX 300 and a 0.016 s frame it is 300 × 0.016 / 0.2 = 24, so one cell takes
		// about _slideTime.
		if ( isPanelEnable == true )
		{
			//移動座標を算出
			float speed = (_targetTrans * Time.deltaTime) / _slideTime;

			//スライド終了したかどうか
			bool endFlg = false;

			//長い方からsub
			if ( _targetTrans > 0f )
			{

				// endFlg is true while the remaining distance exceeds one whole-unit step, meaning
				// the slide should continue.
				if ( _lateTrans > (int)speed )//totalDistance より 遅延が大きいうち
				{
					endFlg = true;
				}
			}
			else if ( _targetTrans < 0f )
			{
				if ( _lateTrans > (int)( speed * -1f) )//totalDistance より 遅延が大きいうち
				{
					endFlg = true;
				}
			}

			if ( endFlg == true )
			{
				isFixed = false;
				float TotalTime = Time.deltaTime;
				float fixedUpdateTime = Time.fixedDeltaTime;
				//現在表示しているリスト
				for ( int i = 0; i < _listNum; i++ )
				{
					//ワープする方は入れ替わる為、無視スキップする
					if ( _warpIdx == i )
						continue;

					Vector3 boxPos;
					boxPos = new Vector3();
					CasinoRewardSelItem pcw = _conquestList[_listIdx[i]].GetComponent<CasinoRewardSelItem>();
					// Each window except the warped one is moved by the step relative to where it
					// is now.
					boxPos.x += speed;
					boxPos.y = 0f;
					boxPos.z = 0f;
					_conquestList[_listIdx[i]].transform.localPosition += boxPos;
				}
				// _lateTrans drops by the truncated step in both directions, since speed is
				// negative when sliding left. With the numbers above, 300 falls by 24 per frame
				// for 12 frames, leaving 12, and then the snap branch takes over.
				if ( _targetTrans >= 0f )
					_lateTrans -= (int)speed;
				else
					_lateTrans += (int)speed;
			}
			else
			{
				//動かしたパネル。わざと命令をすると経過時iiががくっとしちずがヘンに見えるのでグリットの再宇梶取りはしない。上書きでdisconnectedしたりするから入れ替えれてないが、同じ動作は見える//命令。ずれるから直接位置設定に変更
				if (isFixed == false)
				{
					// Removes the leftover partial step and any drift by placing every window
					// exactly on its slot, then clears the slide so later frames stay idle.
					for ( int i = 0; i < _listNum; i++ )
					{
						setListPosition( i );
					}
					//誤差など生ぬるい表示をしている場合状態が変わるので強制修正する処理が必要
					_targetTrans = 0f;
					_lateTrans = 0f;

					isFixed = true;
				}
			}
		}
	}


	/// <summary>
	/// ボタンが選択されたときに呼ばれるコールバック
	/// </summary>
	public void selectCommand(PanelConquestWindow.ConquestWindowSelectType sel)
	{
		// SendMessage reaches a ConquestSelect method on the _parent given to Initialize.
		_parent.SendMessage("ConquestSelect", sel);
	}
	/// <summary>
	/// 確認ダイアログの生成
	/// </summary>
	private void CreateCommonDialog()
	{
		//ダイアログのアクティブ、非アクティブを切り替える親オブジェクト
		if ( _nullCommonDialog == null )
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		// Only one dialog exists at a time; while _commonDialog is set, Update ignores the back
		// button.
		if ( _commonDialog == null )
		{
			GameObject obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}
	/// <summary>
	/// 押したりフリックしたり押したり
	/// </summary>
	/// <param name="obj"></param>
	private void OnTapArrow( GameObject obj )
	{
		//インデックス値のの操作
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		// Arrow_R yields -1, the same sign as a leftward drag; any other arrow acts like a
		// rightward drag.
		int direction = 1;
		//判定差が逆何なんだけど
		if ( obj.name == "Arrow_R" )
		{
			direction = -1;
		}

		FlickRewardList(direction);
	}
}
