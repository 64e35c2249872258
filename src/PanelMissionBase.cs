/*
 * Drives a scrolling mission list through a state machine that Update advances once per frame,
 * alongside a manual scroll that brings a chosen item into view. Claiming a reward starts in
 * RecieveReward and may first ask the player to confirm through a dialog. A server request
 * follows, and its callback moves to ClearEffect. Then either an item-get effect or an error
 * dialog plays, after which the list is rebuilt and new items are focused, brought in and slid in
 * before the state returns to Update. Subclasses fill the list through CreateMissionList,
 * FocusOnNewItem, IsLastItem and OnUpdate, and share _missionItem, _state and _updateList with
 * this base. Initialize must run before any method that walks _missionItem.
 */
using System.Collections.Generic;
using UnityEngine;


public class PanelMissionBase : MonoBehaviour
{
  #region Serialize

  // ミッションリスト
  public Transform _rootTrans;

  // UIパネル
  public PanelQuickInfo _parentPanel;

  // dialogのベース
  public GameObject _nullCommonDialog;

  // item獲得演出のベース
  public GameObject _nullEffect;

  // パネル
  public GameObject _nullPanel;

  public UIDraggablePanel _dragPanel;
  public UITable _uiTable;

  // Effect
  public GameObject _nullClearEffect;

  // help
  public PanelMissionHelp _panelHelp;

  #endregion


  #region Define

  /// <summary>
  /// Steps of the reward and list-refresh sequence. Update is the idle step, and IsEffectPlaying
  /// treats Update and Max as not playing.
  /// </summary>
  protected enum PanelState
  {
    Update = 0,
    ClearEffect,
    GetReward,
    InfoDialog,
    GetEffect,
    ResetList,
    WaitFocus,
    WaitSlide,
    SlideIn,
    ListChangeEffect,
    Max,
  }

  protected PanelState _state = PanelState.Update;

  #endregion


  #region Private & Protected Vars

  // 確認ダイアログ
  protected PanelCommonDialog _commonDialog = null;

  // Item獲得演出
  protected PanelGetItem _itemGetEffect = null;

  // 移動用
  private Transform _myTrans = null;

  // リストアイテム
  protected List<MissionListItem> _missionItem = null;

  // リストに変化があったか
  protected bool _updateList = false;

  // リストを移動中か
  private bool _moveItem = false;

  // 移動量
  private float _moveDelta = 0;

  // 移動する総量
  private float _moveTotal = 0;

  // スクロールバーの値かValue
  private float _scrollVal = 0;

  // 現在指定しているアイテム
  protected MissionListItem _lastSelected = null;

  // クリアしたミッションID
  protected int _clearedMissionId = -1;

  // 報酬受け取りの結果
  private DP_RESULT _getRewardResult;

  /// <summary>
  /// Local position used while the panel is shown. Dismiss moves the panel back to the origin.
  /// </summary>
  readonly Vector3 _activePos = new Vector3( 0, 0, -1);

  #endregion



  #region NonPublic


  // クエスト中のミッションを判別させるため
  public static int _selectedQuestMission = -1;

  /// <summary>
  /// Puts every field into its idle value and hides the panel. _newItemIdx is created here because
  /// the ResetList state clears and refills it without a null check.
  /// </summary>
  void Awake()
  {
    _commonDialog = null;
    _itemGetEffect = null;
    _myTrans = transform;

    _nullPanel.SetActive( false );
    _missionItem = null;
    _moveItem = false;
    _moveDelta = 0;
    _moveTotal = 0;

    _lastSelected = null;
    _clearedMissionId = -1;
    _newItemIdx = new List<int>();

    _getRewardResult = DP_RESULT.OK;
    _updateList = false;
    _panelTown = null;
    _state = PanelState.Update;
  }

  void Update()
  {
    // Manual scroll set up by FocusOnItem. Each frame moves by _moveDelta, clamped to what is
    // left, until _moveTotal reaches zero, and then dragging is enabled again.
    if (_moveItem)
    {
      if (_moveTotal > 0)
      {
        // 残りが移動できる範囲以下の場合
        float delta = _moveDelta;
        if (_moveTotal < delta)
        {
          delta = _moveTotal;
        }

        _dragPanel.MoveRelative(new Vector3(0, delta, 0));
        // The remainder is reduced by the unclamped step, so a short last step takes it to zero or
        // below and ends the slide. For example, 200 in steps of 20 finishes on the tenth frame.
        _moveTotal -= _moveDelta;
        if (_moveTotal <= 0f)
        {
          _dragPanel.enabled = true;
          _moveTotal = 0;
          _moveItem = false;
        }
      }
      else
      {
        // Reached when a slide was flagged with nothing left to move. Dragging stays disabled
        // while the state is WaitFocus, and ListChangeEffect enables it later.
        if (!_dragPanel.enabled)
        {
          if (_state != PanelState.WaitFocus)
          {
            _dragPanel.enabled = true;
          }
          _moveItem = false;
        }
      }
    }

    bool allReady = false;

    switch (_state)
    {
      // クリア演出
      case PanelState.ClearEffect:
        // GetRewardResult always moves the state on, to GetEffect or InfoDialog, so it runs once
        // after the item's clear effect ends.
        if (_lastSelected.IsEffectEnd())
        {
          GetRewardResult( _lastSelected );
        }
        break;

      // 報酬獲得
      case PanelState.GetEffect:
        // Once the reward effect ends, mission data is refreshed and the list rebuilt before
        // ResetList looks for newly added items.
        if (_itemGetEffect.IsEffectEnd())
        {
          _itemGetEffect.DestroyEffect();
          _itemGetEffect = null;

          _parentPanel.UpdateMission();
          CreateMissionList();
          _state = PanelState.ResetList;
        }
        break;

      // リストリセット
      case PanelState.ResetList:
        // FocusOnNewItem refills _newItemIdx. With no new items, the table is repositioned and
        // touch is unblocked at once; otherwise the states below run in order.
        _newItemIdx.Clear();
        FocusOnNewItem();
        if (_newItemIdx.Count > 0)
        {
          _state = PanelState.WaitFocus;
        }
        else
        {
          RepositionTable();
          _parentPanel.SetTouchBlock( false );
          _state = PanelState.Update;
        }
        break;

      // リストセンタリング
      case PanelState.WaitFocus:
        // Waits for the focus slide to end. Only the first new item gets true.
        if (!_moveItem)
        {
          int idx = 0;
          for (int i = 0; i < _newItemIdx.Count; i++)
          {
            idx = _newItemIdx[i];
            _missionItem[idx].BringIn( i == 0 );
          }

          _state = PanelState.WaitSlide;
        }
        break;

      // アイテムの表示待ち
      case PanelState.WaitSlide:
        allReady = true;
        int idx2 = 0;
        for (int i = 0; i < _newItemIdx.Count; i++)
        {
          idx2 = _newItemIdx[i];
          if (!_missionItem[idx2].IsReadyToSlideIn())
          {
            allReady = false;
            break;
          }
        }

        // _scrollVal is 1 only when the focused item was the last one, so the scroll bar is pinned
        // to the bottom every frame while waiting.
        if (_scrollVal > 0f)
        {
          _dragPanel.verticalScrollBar.scrollValue = 1f;
        }

        if (allReady)
        {
          _state = PanelState.SlideIn;
        }
        break;

      // アイテムの表示
      case PanelState.SlideIn:
        // Starts every new item's slide in the same frame, once all of them reported ready.
        int idx3 = 0;
        for (int i = 0; i < _newItemIdx.Count; i++)
        {
          idx3 = _newItemIdx[i];
          _missionItem[idx3].SlideIn();
        }

        _state = PanelState.ListChangeEffect;
        break;

      // スライド演出終了待ち
      case PanelState.ListChangeEffect:
        // Ends the sequence once every item reports ready, restoring table layout, touch and
        // dragging.
        if (IsListReady())
        {
          RepositionTable();
          _parentPanel.SetTouchBlock(false);
          _dragPanel.enabled = true;
          _state = PanelState.Update;
        }
        break;
    }

    // 子クラスの更新
    OnUpdate();
  }


  // ミッションパネルのイン
  public void BringIn()
  {
    // Shows the panel at _activePos and runs Initialize, so a subclass rebuilds its list each time
    // the panel is brought in.
    _myTrans.localPosition = _activePos;
    _nullPanel.SetActive( true );
    Initialize();
  }

  // ミッションパネルのアウト
  public void Dismiss()
  {
    // Closes any open detail and help and resets the scroll position before moving the panel to
    // the origin and hiding it.
    ResetList();
    _myTrans.localPosition = Vector3.zero;
    _nullPanel.SetActive( false );
  }

  // リストのリセット
  public void ResetList()
  {
    if (_lastSelected != null)
    {
      _lastSelected.CloseDetail();
    }

    if (_panelHelp.IsHelpIn())
    {
      _panelHelp.Dismiss();
    }

    _dragPanel.ResetPosition();
  }

  // 演出中か
  public bool IsEffectPlaying()
  {
    // True in every step of the reward sequence, including InfoDialog while a dialog waits for
    // input.
    return ( _state != PanelState.Update && _state != PanelState.Max ); ;
  }

  // アイテムの選択状態の切り替え
  public void OnSelectMission(MissionListItem item, bool focus)
  {
    // Selectされたら動きを止める
    DisableScrollSpring();

    // Only one item keeps its detail open. Selecting a different item closes the previous one,
    // while selecting the same item again leaves it open.
    if (_lastSelected != null && _lastSelected != item)
    {
      _lastSelected.CloseDetail();
    }

    if (focus)
    {
      FocusOnItem(item);
    }

    _lastSelected = item;
  }

  // ミッションクリア報酬の受け取り
  public void RecieveReward(MissionListItem item)
  {
    // Claims are ignored while any sequence step is running.
    if (_state != PanelState.Update)
    {
      return;
    }

    _lastSelected = item;
    _clearedMissionId = item.GetMissionId();

    // When the present count is above the warning threshold, the player must confirm in a dialog
    // before GetReward runs; otherwise the claim starts at once.
    if( DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum )
    {
      checkPresentBoxRecommend();
    }
    else
    {
      GetReward();
    }
  }

  void GetReward()
  {
    // Blocks touch and enters GetReward until the server answers. The callback stores the result
    // and moves to ClearEffect, which Update handles once the item's clear effect ends.
    _state = PanelState.GetReward;
    _parentPanel.SetTouchBlock( true );
    DisableScrollSpring();

    // 選択されているものがある場合は閉じる
    if (_lastSelected != null)
    {
      _lastSelected.CloseDetail();
    }

    if (_panelHelp.IsHelpIn())
    {
      _panelHelp.Dismiss();
    }

    _lastSelected.SetClearEffect();


    if (_lastSelected.IsRepeatMission())
    {
      RepeatMissionDigest digest = _lastSelected.GetRepMissionDigest();
      // The server gets 0 when the digest is waiting and 1 otherwise.
      int waiting = (digest.isWaiting) ? 0 : 1;

      // オーバーレイON
      SequenceManager.ShowProgressIcon(true);

      DataManager.accessor.setRepeatMissionRecord((ret) => {
        // オーバーレイOFF
        SequenceManager.ShowProgressIcon(false);
        // A destroyed Unity object compares equal to null, so the callback stops here if the panel
        // was destroyed during the request.
        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
        if (this == null)
        {
          return;
        }
        _getRewardResult = ret;
        _state = PanelState.ClearEffect;
      },
      digest.id, digest.type, waiting, digest.limit_time);
    }
    else
    {
      // ミッション達成報酬を受け取る
      int missionId = _lastSelected.GetMissionId();

      // オーバーレイON
      SequenceManager.ShowProgressIcon(true);

      DataManager.accessor.setMissionRecord((ret) => {
        // オーバーレイOFF
        SequenceManager.ShowProgressIcon(false);
        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
        if ( this == null )
        {
          return;
        }
        _getRewardResult = ret;
        _state = PanelState.ClearEffect;
      },
      missionId);
    }
  }

  void GetRewardResult(MissionListItem mission)
  {
    // On success, the clear count goes up only for non-repeat missions whose digest type is
    // NormalMission. The reward dialog then shows the item.
    if (_getRewardResult == DP_RESULT.OK)
    {
      // ミッションクリア回数のインクリメント
      if (!mission.IsRepeatMission())
      {
        MissionDigest digest = DataManager.missionlist.FindDigest(mission.GetMissionId());
        if (digest != null && digest.type == (int)MissionType.NormalMission)
        {
          DataManager.user.player.IncrementMissionClearCnt();
        }
      }

      ShowRewardGetDialog(mission.GetRewardItemDetail());
    }
    else
    {
      // The default message carries the numeric result code. The cases below replace it and change
      // local mission data to match what the server reported.
      string errorMsg = "エラー発生により\n達成報酬が受け取れませんでした。\n(Err: " + (int)_getRewardResult + ")";

      // The server reports the reward as already claimed, so the local entry is marked GotReward.
      if (_getRewardResult == DP_RESULT.ERR_MISSION_ALREADY_COMPLETED)
      {
        errorMsg = "ミッション報酬は\nすでに受け取り済みです。";

        if (mission.IsRepeatMission())
        {
          RepeatMissionDigest digest = mission.GetRepMissionDigest();

          // 繰り返しミッションのインスタンスを取得
          RepeatMissionCurrent repMission =
            DataManager.missionlist.FindRepeatCurrent(digest.id, digest.type, digest.start_time, digest.isWaiting);
          DataManager.missionlist.ChangeRepeatStatus(repMission, MissionStatus.GotReward);
        }
        else
        {
          // ミッションのステータスを変更
          DataManager.missionlist.ChangeStatus(mission.GetMissionId(), MissionStatus.GotReward);
        }
      }
      else if (_getRewardResult == DP_RESULT.ERR_MISSION_ALREADY_ENDED ||
        _getRewardResult == DP_RESULT.ERR_MISSION_MISMATCH_DATA)
      {
        // Missions reported as ended or mismatched are removed from the local list.
        errorMsg = "このミッションは\nすでに終了しています。";

        if (mission.IsRepeatMission())
        {
          RepeatMissionDigest digest = mission.GetRepMissionDigest();

          RepeatMissionCurrent repMission =
            DataManager.missionlist.FindRepeatCurrent(digest.id, digest.type, digest.start_time, digest.isWaiting);
          DataManager.missionlist.RemoveRepeatMission(repMission);
        }
        else
        {
          // ミッションをリストから削除
          DataManager.missionlist.RemoveMission(mission.GetMissionId());
        }
      }

      // Closing this dialog rebuilds the list, so the local changes above show up there.
      ShowErrorDialog(errorMsg);
    }
  }

  /// <summary>
  /// プレゼントボックスくらい警告
  /// </summary>
  void checkPresentBoxRecommend()
  {
    // Holds the state at InfoDialog until the player answers. Yes continues into GetReward; no
    // drops the selection and returns to Update without contacting the server.
    _state = PanelState.InfoDialog;
    CreateCommonDialog();
    string sentence = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";

    sentence += "\n";
    sentence += "アルカナを獲得すると\n";
    sentence += "古いアイテムが失われる可能性があります。\n";
    sentence += "\n";
    sentence += "プレゼントボックスを整理せずに\n";
    sentence += "アルカナを獲得しますか？";
    _commonDialog.SetCommonDialog(
          (bool sel) =>
          {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
              return;
            }
            _commonDialog.Dismiss(true);
            _commonDialog = null;
            if (sel)
            {
              SoundManager.GetSePlayer().PlaySE("SE_FIX");
              GetReward();
            }
            else
            {
              SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
              _lastSelected = null;
              _clearedMissionId = -1;
              _state = PanelState.Update;
            }
          },
          PanelCommonDialog.TitleType.None,
          string.Empty,
          sentence,
          true,
          true);
    _commonDialog.SetOKButtonTxt("はい");
    _commonDialog.SetCancelButtonTxt("いいえ");
  }

  // エラーダイアログの表示
  void ShowErrorDialog(string txt)
  {
    // Closing this dialog refreshes mission data, rebuilds the list and enters ResetList, the same
    // path a successful claim takes after its effect.
    _state = PanelState.InfoDialog;
    CreateCommonDialog();
    _commonDialog.SetCommonDialog(
      (bool ret) =>
      {
        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
        if (this == null)
        {
          return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _commonDialog.Dismiss(true);
        _commonDialog = null;
        _parentPanel.UpdateMission();
        CreateMissionList();
        _state = PanelState.ResetList;
      },
      PanelCommonDialog.TitleType.None,
      string.Empty,
      txt,
      true,
      false);
  }

  // アイテム獲得ダイアログの初期化
  void ShowRewardGetDialog(ItemDetail item)
  {
    // Update watches this effect in the GetEffect state and destroys it when it ends.
    _state = PanelState.GetEffect;
    CreateItemGetEffect();
    _itemGetEffect.InitEffect(item, "クリア報酬をプレゼントボックスに送りました！");
    _itemGetEffect.SetEffect();
  }

  // テーブルの再配置
  public void RepositionTable()
  {
    RepositionTable( true );
  }

  /// <summary>
  /// Only sets the table's repositionNow flag; the table lays itself out later.
  /// </summary>
  public void RepositionTable(bool reposition)
  {
    _uiTable.repositionNow = reposition;
  }

  // リスト移動の禁止
  public void DisableScrollSpring()
  {
    _dragPanel.DisableSpring();
  }

  // チャレンジ詳細クリア演出
  public float SetClearEffect(Vector3 pos)
  {
    // Spawns the clear effect at a world position and sets its local z to zero. It is destroyed
    // after its animation clip's length, or 1 second without a clip, and the returned time lets
    // callers wait for it.
    GameObject effect = NGUITools.AddChild(_nullClearEffect, Resources.Load("2D/Prefab/Map/Effect_MissionClear") as GameObject);
    effect.transform.position = pos;

    Vector3 fPos = effect.transform.localPosition;
    fPos.z = 0;
    effect.transform.localPosition = fPos;

    float animeTime = 1f;
    if (effect.GetComponent<Animation>() != null && effect.GetComponent<Animation>().clip != null)
    {
      animeTime = effect.GetComponent<Animation>().clip.length;
    }


    Destroy(effect, animeTime);

    return animeTime;
  }

  // view area lower bound
  public float GetListBorderPosY()
  {
    // Height 400 minus a zero offset, scaled by the list root. For example, a y scale of 0.5 gives
    // 200.
    const float root_height = 400f;
    const float bottom_ofs = 0f;
    const float bound = root_height - bottom_ofs;

    return (bound * _rootTrans.localScale.y);
  }

  /// <summary>
  /// Found by name on first use in OnClickGo and then kept.
  /// </summary>
  private PanelTown  _panelTown = null;

  // クエスト／ミッション遂行
  public void OnClickGo(int worldId, int areaId, int placeId)
  {
    // When the target area and town are the current ones, the town panel's mission flag is reset
    // and the parent panel closes without a sequence change.
    if (SeqMap._currentAreaID == areaId && SeqMap._currentTownID == placeId)
    {
      if ( _panelTown == null)
      {
        GameObject  townObj = GameObject.Find("Panel_Town");
        _panelTown = townObj.GetComponent<PanelTown>();
      }

      if( _panelTown != null)
      {
        _panelTown.ResetMissionFlg();
      }
      _parentPanel.Dismiss();
      return;
    }

    // Records the destination and stores the world and this area's last from/to places in
    // PlayerPrefs.
    SeqMap._currentMapType = SeqMap.MapType.Town;
    SeqMap._currentWorldID = worldId;
    SeqMap._currentAreaID = areaId;
    SeqMap._currentTownID = placeId;
    PlayerPrefs.SetInt("WorldId", worldId);
    PlayerPrefs.SetInt("LastFrom" + SeqMap._currentAreaID.ToString(), placeId);
    PlayerPrefs.SetInt("LastTo" + SeqMap._currentAreaID.ToString(), -1);

    // The target area has a cover event. Between event_end and dist_end, the player is told the
    // event has ended and no transition happens.
    if (DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.area_id == areaId)
    {
      // イベント終了後は終了を通知して遷移しない
      if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime() && DataManager.gameinfo.cover.dist_end > DataManager.getServerTime())
      {
        SequenceManager.SetErrorWindow((bool res) => {
        }, "戦の年代記イベントは終了しました", "OK", null);
        return;
      }

      // When isPlayable is false, no sequence change happens.
      if (DataManager.cover.isPlayable)
      {

        // A negative point fetches cover data and then the opening drama before switching to the
        // Event sequence. If either request fails, only the progress icon is hidden.
        if (DataManager.cover.point < 0)
        {
          // オーバーレイON
          SequenceManager.ShowProgressIcon(true);

          DataManager.accessor.updateCoverData((ret) => {
            if (ret != DP_RESULT.OK)
            {
              SequenceManager.ShowProgressIcon(false);
              return;
            }
            DataManager.accessor.getCoverOpeninng((res, dramaData) => {
              // オーバーレイOFF
              SequenceManager.ShowProgressIcon(false);

              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
              {
                return;
              }
              if (res != DP_RESULT.OK)
              {
                return;
              }

              SeqEvent.SetDramaInfo(dramaData, "Map");
              SeqMap._currentAreaID = areaId;
              SeqMap._lastAreaID = -1;
              SeqMap._currentMapType = SeqMap.MapType.Area;
              SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
            });
          });
        }
        else
        {
          SeqMap._currentAreaID = areaId;
          SeqMap._lastAreaID = -1;
          SeqMap._currentMapType = SeqMap.MapType.Town;
          SequenceManager.ChangeSequence("Map");
        }
      }
    }
    else
    {

      SequenceManager.ChangeSequence("Map");
    }
  }

  // リストの選択アイテムをフォーカス(画面内に移動)
  public virtual void FocusOnItem(int missionId)
  {
    MissionListItem item = FindListItem(missionId);
    FocusOnItem(item);
  }

  public virtual void FocusOnItem(MissionListItem item)
  {
    // Items at or above world y 0 count as visible and are not scrolled to.
    if (item == null)
    {
      return;
    }

    // 画面に表示されている場合はフォーカスしない
    Vector3 itemPos = item.transform.position;

    if (itemPos.y >= 0)
    {
      return;
    }

    _scrollVal = 0;
    if ( IsLastItem( item ) )
    {
      _scrollVal = 1.0f; //最後の場合はリストを下まで
    }

    // コントロールの移動値を計算
    Vector3 scale = _rootTrans.localScale;
    // Converts the item's world y into list units. For example, y −0.5 with a root scale of 0.0025
    // gives 200 to scroll.
    _moveTotal = -1f * (itemPos.y / scale.y);

    // 移動量
    _moveDelta = 2000.0f * Time.deltaTime ;

    // The step is 2000 units per second at the current frame time, but never more than a tenth of
    // the distance, so a slide takes at least ten frames. At 60 fps, a distance of 200 gives a
    // step of 20 instead of about 33.
    float deltaTmp = _moveTotal / 10;
    if (deltaTmp < _moveDelta)
    {
      _moveDelta = deltaTmp; //あまりに小さい移動を続けるとIF文が回りっぱなしになるのでそういう時は直でMove
    }

    // ぷるぷる防止
    _dragPanel.DisableSpring();

    // Update enables dragging again when the slide ends.
    _dragPanel.enabled = false;  //スクロールを禁止とする

    // スライドの開始
    _moveItem = true;
  }

  // リストからアイテムを表示する
  public virtual void ShowMissionItem(int missionId)
  {
    MissionListItem item = FindListItem(missionId);
    if (item != null)
    {
      item.ShowItem();
    }
  }

  // 確認ダイアログの生成
  protected void CreateCommonDialog()
  {
    // Reuses an existing dialog. Callers set _commonDialog to null after dismissing it, so the
    // next call makes a new one.
    if (_commonDialog != null)
    {
      return;
    }

    GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
    obj.name = "Panel_Common";
    _commonDialog = obj.GetComponent<PanelCommonDialog>();
  }

  // item獲得エフェクトの生成
  protected void CreateItemGetEffect()
  {
    // Only one effect exists at a time. The GetEffect state clears this field after destroying the
    // effect.
    if (_itemGetEffect != null)
    {
      return;
    }

    GameObject obj = NGUITools.AddChild(_nullEffect, Resources.Load("2D/Prefab/Map/Panel_GetItem") as GameObject);
    obj.name = "Panel_GetItem";
    _itemGetEffect = obj.GetComponent<PanelGetItem>();
  }

  public void OnTapHelp(string helpTxt)
  {
    _panelHelp.BringIn(helpTxt);
  }

  public void DismissHelp()
  {
    _panelHelp.Dismiss();
  }


  public void SetItemButtonEnabled(bool enable)
  {
    // Requires Initialize to have created _missionItem.
    for (int i = 0; i < _missionItem.Count; i++)
    {
      _missionItem[i]._btnItem.isEnabled = enable;
    }
  }


  // 初期化
  public virtual void Initialize()
  {
    // Keeps existing list items so a subclass's CreateMissionList can reuse them. Only the
    // selection and the shared quest-mission id are reset.
    if (_missionItem == null)
    {
      _missionItem = new List<MissionListItem>();
    }

    _lastSelected = null;
    _clearedMissionId = -1;

    _selectedQuestMission = -1;
  }

  // バナー表示フラグ
  public virtual bool IsMissionOpen()
  {
    // Base defaults: no banner and no claimable reward; subclasses override both.
    return false;
  }

  // 達成報酬受取フラグ
  public virtual bool IsExistClearedMission()
  {
    return false;
  }

  public virtual void UpdateMissionList()
  {
    // Only sets a flag. Subclasses decide when to rebuild; the event panel waits until the state
    // is Update.
    _updateList = true;
  }

  protected virtual void OnUpdate()
  {

  }

  protected virtual void CreateMissionList()
  {

  }

  protected virtual MissionListItem FindListItem(int missionId)
  {
    // Linear search returning the first item with the id, or null.
    for (int i = 0; i < _missionItem.Count; i++)
    {
      if (_missionItem[i].GetMissionId() == missionId)
      {
        return _missionItem[i];
      }
    }
    return null;
  }

  protected virtual bool IsLastItem(MissionListItem item)
  {
    return false;
  }

  /// <summary>
  /// Indices into _missionItem of newly added items, filled by FocusOnNewItem and walked by the
  /// WaitFocus, WaitSlide and SlideIn states.
  /// </summary>
  List<int> _newItemIdx;

  protected virtual void FocusOnNewItem()
  {
    // Adds every new item's index and focuses the one with the lowest mission id. For example, new
    // items at index 2 (id 30) and 5 (id 12) focus index 5. The ResetList state clears the list
    // first.
    if (_missionItem == null || _missionItem.Count == 0)
    {
      return;
    }

    int topIdx = -1;
    int minId = int.MaxValue;
    for (int i = 0; i < _missionItem.Count; i++)
    {
      if (_missionItem[i].IsNewItem())
      {
        _newItemIdx.Add(i);
        if (_missionItem[i].GetMissionId() < minId)
        {
          topIdx = i;
          minId = _missionItem[i].GetMissionId();
        }
      }
    }

    if (topIdx >= 0)
    {
      FocusOnItem(_missionItem[topIdx]);
    }
  }

  protected virtual bool IsListReady()
  {
    // An empty list counts as ready.
    for (int i = 0; i < _missionItem.Count; i++)
    {
      if (!_missionItem[i].IsItemReady())
      {
        return false;
      }
    }

    return true;
  }
  #endregion
}
