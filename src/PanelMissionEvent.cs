/*
 * Fills the mission panel with event missions and an optional banner. Initialize picks the first
 * mission banner whose time window is open, shows or replaces its texture, and rebuilds the list,
 * reusing item objects by index. A banner texture that is not already shown is requested from an
 * asset bundle, and a coroutine polls for it each frame until it arrives. OnUpdate rebuilds the
 * list when flagged, but only while no reward sequence is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントミッションバナー表示クラス
/// </summary>
public class PanelMissionEvent : PanelMissionBase
{
  private GameObject _bannerObj = null;
  private UITexture _eventBanner = null;

  private Texture2D  _dummyBanner = null;

  public override void Initialize()
  {
    base.Initialize();

    // Stops a poll left from an earlier call before another banner may be requested.
    StopCoroutine("LoadEventBanner");

    // An empty name means no mission banner is active, and then any existing banner object is
    // destroyed.
    string bannerName = GetBannerName();

    // バナーを画像表示する必要がないか
    if ( bannerName.Length > 0 )
    {
      if (_bannerObj == null)
      {
        _bannerObj = NGUITools.AddChild(_uiTable.gameObject, Resources.Load("2D/Prefab/Map/EventMissionItem") as GameObject);
        _bannerObj.name = "00_EventMissionBanner";

      UITexture[] tex_list = _bannerObj.transform.GetComponentsInChildren<UITexture>(true);
      if( tex_list != null && tex_list.Length > 0 )
      {
        _eventBanner = tex_list[0];
      }
      }

      // The wanted texture is already shown, so nothing is loaded.
      if (_eventBanner.mainTexture != null && _eventBanner.mainTexture.name == bannerName )
      {
        _eventBanner.enabled = true;
      }
      else
      {
        // 前回読んだバナーが見えないよう白テクスチャを表示しておく
        if( _dummyBanner == null ){
          _dummyBanner = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
        }

        // A blank texture covers the previous banner until the new one arrives.
        _eventBanner.mainTexture = _dummyBanner;
        _eventBanner.MarkAsChangedLite();

        // AB要求
        AssetBundleManager.Get().LoadRequest(typeof(Texture2D),
         "Bundle/Banner",
         bannerName);

        StartCoroutine("LoadEventBanner", bannerName);
      }
    }
    else
    {
      if (_bannerObj != null)
      {
        _bannerObj.SetActive(false);
        NGUITools.Destroy(_bannerObj);
        _bannerObj = null;
        _eventBanner = null;
      }
    }

    CreateMissionList();
  }

  protected override void OnUpdate()
  {
    // Rebuilds only in the idle state, so item objects are not replaced in the middle of a reward
    // sequence.
    if (_updateList && _state == PanelState.Update)
    {
      CreateMissionList();
      _updateList = false;
    }
  }

  // バナー表示、受取描画用関数
  public override bool IsMissionOpen()
  {
    // True when a mission banner is active or any event mission exists.
    BannerInfo[] bannerInfo = DataManager.gameinfo.banner;
    if (bannerInfo != null)
    {
      for (int i = 0; i < bannerInfo.Length; i++)
      {
        if (bannerInfo[i].type == BannerType.Mission && IsValidTime(bannerInfo[i].start, bannerInfo[i].end))
        {
          return true;
        }
      }
    }

    List<MissionDigest> mission = DataManager.missionlist.GetEventMissionList();
    if (mission != null && mission.Count > 0)
    {
      return true;
    }

    return false;
  }


  string GetBannerName()
  {
    BannerInfo[] bannerInfo = DataManager.gameinfo.banner;
    if (bannerInfo != null)
    {
      for (int i = 0; i < bannerInfo.Length; i++)
      {
        if (bannerInfo[i].type == BannerType.Mission && IsValidTime(bannerInfo[i].start, bannerInfo[i].end))
        {
          return bannerInfo[i].name;
        }
      }
    }

    return string.Empty;
  }

  /// <summary>
  /// A zero start or end leaves that side open; otherwise start is inclusive and end exclusive. For
  /// example, with start 100 and end 200, time 100 is valid and 200 is not.
  /// </summary>
  bool IsValidTime(int start, int end)
  {
    if (start == 0 && end == 0)
    {
      return true;
    }

    int curTime = DataManager.getServerTime();

    if (start == 0 && curTime < end)
    {
      return true;
    }

    if (start <= curTime && end == 0)
    {
      return true;
    }

    if (start <= curTime && curTime < end)
    {
      return true;
    }

    return false;
  }


  // ミッションリスト生成
  protected override void CreateMissionList()
  {
    List<MissionDigest> mission = DataManager.missionlist.GetEventMissionList();
    List<int> newList = DataManager.missionlist.GetNewMissionList(MissionType.EventMission);

    // Existing items are reused by index and extra ones created. Surplus items are removed from
    // the end after layout; for example, 5 old and 3 new removes indices 4 and then 3.
    int prevItemNum = _missionItem.Count;

    GameObject missionObj = null;
    MissionListItem item = null;
    int nextNum = 0;

    GameObject table = _uiTable.gameObject;
    GameObject mcPrefab = null;

    int mcNum = 0;
    if (mission != null)
    {
      mcNum = mission.Count;
      for (int i = 0; i < mcNum; i++)
      {
        // インスタンスの生成
        if (i >= prevItemNum)
        {
          if ( mcPrefab == null){
            mcPrefab = Resources.Load( "2D/Prefab/Map/MissionItem") as GameObject;
          }

          missionObj = NGUITools.AddChild(table, mcPrefab);
          item = missionObj.GetComponent<MissionListItem>();
          _missionItem.Add(item);
        }
        else
        {
          item = _missionItem[i];
        }

        // 詳細情報格納
        if (mission[i].status == MissionStatus.Cleared)
        {
          // Status sets both the item's clear state and the rank 1, 2 or 3 at the front of its
          // object name. For example, cleared mission 42 is named 01_MissionItem_000042.
          item.Initialize(this, i, mission[i], MissionListItem.ClearState.Cleared);
          nextNum = 1;
        }
        else if (mission[i].status == MissionStatus.Challenge)
        {
          item.Initialize(this, i, mission[i], MissionListItem.ClearState.Active);
          nextNum = 2;
        }
        else
        {
          item.Initialize(this, i, mission[i], MissionListItem.ClearState.Finished);
          nextNum = 3;
        }

        // デバッグ用名称入れ替え
        item.name = string.Format("{0:D2}_MissionItem_{1:D6}", nextNum, mission[i].id);

        bool isNew = false;
        if (newList != null)
        {
          for (int j = 0; j < newList.Count; j++)
          {
            if (newList[j] == mission[i].id)
            {
              isNew = true;
              break;
            }
          }
        }

        if (isNew)
        {
          item.SetReady();
        }
      }
    }

    _uiTable.Reposition ();

    // 余っているオブジェクトの削除
    for (int i = prevItemNum - 1; i >= mcNum; i--)
    {
      _missionItem[i].DestroyItem();
      _missionItem.RemoveAt(i);
    }

    // The new-mission set is cleared after marking, so a later rebuild marks none of these items
    // again.
    DataManager.missionlist.ClearNewMissionList(MissionType.EventMission);
    _updateList = false;
  }

  protected override bool IsLastItem(MissionListItem item)
  {
    var children = _uiTable.children;
    if (children == null)
    {
      return false;
    }

    // Compares against the table's last child, which may be the banner object when one exists.
    if (children[children.Count - 1] == item.transform)
    {
      return true;
    }

    return false;
  }

  // 報酬が受け取り可能かどうか
  public override bool IsExistClearedMission()
  {
    // Only a mission in the Cleared state makes a reward claimable; a null or empty list gives
    // false.
    List<MissionDigest> mission = DataManager.missionlist.GetEventMissionList();
    if (mission == null)
    {
      return false;
    }

    for (int i = 0; i < mission.Count; i++)
    {
      if (mission[i].status == MissionStatus.Cleared)
      {
        return true;
      }
    }

    return false;
  }

  IEnumerator LoadEventBanner(string bannerName)
  {
    AssetBundleManager bundleManager = AssetBundleManager.Get();

    Texture2D tex = null;
    // GetObject returns null until the bundle is loaded, so this checks once per frame.
    while (tex == null)
    {
      tex = bundleManager.GetObject(typeof(Texture2D),
            bannerName, null) as Texture2D;
      yield return null;
    }

    _eventBanner.mainTexture = tex;
    _eventBanner.MarkAsChangedLite();

    yield return null;
  }
}
