/*
 * Sets up the screen shown when entering an uzu quest from the town. Initialize stores the chosen
 * uzu, area and schedule in DataManager.Uzu, requests the map icon textures, and restores and
 * clamps the stored stage selection. It then creates or reuses the info and quest sub-panels and
 * hands them the data. The stage number is written back to PlayerPrefs before the quest panel
 * receives it. A full-screen touch block is hidden on wake and on Initialize, and
 * SetAllTouchEnable toggles it together with _actionFlag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 天魔クエスト遷移時のパネルの親クラス
/// </summary>
public class PanelUzu : MonoBehaviour
{
    /// <summary>PanelUzuの状態</summary>
    private enum State
    {
        None,           //!< デフォルト状態
        Enter,          //!< 画面遷移時の演出状態
        Wait,           //!< シーケンスの待機状態
        Exit,           //!< 画面終了時の演出状態
        Effect,         //!< 演出中
    }
    /// <summary>Uzu情報Gameobjectのnullオブジェクト</summary>
    [SerializeField]
    private GameObject _nullUzuInfo = null;
    /// <summary>Uzuクエストリスト部分のnullオブジェクト</summary>
    [SerializeField]
    private GameObject _nullUzuQuest = null;
    /// <summary>全体にタッチを効かなくさせるためのタッチブロック</summary>
    [SerializeField]
    private GameObject _allTouchBlock = null;
    /// <summary>天魔へ遷移するための元になるPanelTownクラス</summary>
    private PanelTown _panelTown = null;
    /// <summary>Uzu情報画面</summary>
    private PanelUzuInfo _uzuInfo = null;
    /// <summary>Uzuクエスト画面</summary>
    private PanelUzuQuest _uzuQuest = null;
    /// <summary>Uzu遷移画面の状態</summary>
    private State _state = State.None;
    /// <summary>開始時のアクションは終了しているかどうか</summary>
    private bool _actionFlag = false;
    /// <summary>ボス変化ステージの出現演出状態</summary>
    private bool _stageOpenEffectFlag = false;


    /// <summary>アクティブ時の設定</summary>
    private void Awake()
    {
        // The touch block starts hidden so the panel accepts input from its first frame.
        _allTouchBlock.SetActive(false);
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="uzuId">出現している天魔のID</param>
    /// <param name="uzuScheduleId">天魔のスケジュールID</param>
    public void Initialize(PanelTown panelTown ,MapTextureManager mapTexManager, int uzuId, 
                           int areaId, int uzuScheduleId)
    {
        // Hidden again on each Initialize, since an earlier SetAllTouchEnable(false) may have left
        // it active.
        _allTouchBlock.SetActive(false);

        _panelTown = panelTown;

        // リソースマネージャ取得
        CardResourceManager resourceManager
            = base.gameObject.GetComponent<CardResourceManager>();

        // 天魔データ
        UzuMasterData uzuMaster = DataManager.Uzu.GetUzuMaster(uzuId);
        // Master, user and schedule data are fetched once here and shared by both sub-panels;
        // schedule.data.home becomes the info panel's home ID.
        UzuUserData uzuUser = DataManager.Uzu.GetUzuUser(uzuId);
        UzuMasterSchedule schedule = uzuMaster.GetMasterSchedule(uzuScheduleId);

        List<string> loadList = new List<string>();
        // マップ用テクスチャ（共通部分）
        loadList.Add("QI_Uzu_Default");
        // The boss name is boss_id padded to five digits, e.g. boss_id 42 gives
        // QI_Uzu_chara_00042.
        loadList.Add("QI_Uzu_chara_Default");
        // ボスのキャラ画像
        loadList.Add("QI_Uzu_chara_" + uzuMaster.boss_id.ToString("D5"));

        mapTexManager.CreateUzuIconTextures(loadList);

        // グローバル変数にセット
        DataManager.Uzu.NowUzuId = uzuId;
        // Set before the sub-panels are initialized, because PanelUzuInfo.Initialize reads
        // NowUzuScheduleId to decide whether to refill the challenge keys.
        DataManager.Uzu.NowUzuAreaId = areaId;
        DataManager.Uzu.NowUzuScheduleId = uzuScheduleId;

        // ステージ選択状況取得・不正値補正
        string key = daUzu.GetPlayerPrefsSelectedStageWord(uzuId);
        // A stored -1, which is also the default when the key is absent, means no selection and
        // falls back to daUzu.UzuStageNoMin.
        int stageNo = PlayerPrefs.GetInt(key, -1);
        if (stageNo == -1)
        {
            DataManager.Uzu.SelectedStageNo = daUzu.UzuStageNoMin;
        }
        else
        {
            int max = DataManager.Uzu.GetSelecteableStageNoMax(uzuId, uzuScheduleId, uzuUser);
            // Only the upper bound is enforced: a stored 5 with a max of 3 becomes 3, while values
            // at or below max are kept.
            DataManager.Uzu.SelectedStageNo = (max < stageNo) ? max : stageNo;
        }
        // Written back so the stored key holds the number actually used from now on.
        PlayerPrefs.SetInt(key, DataManager.Uzu.SelectedStageNo);


        // インフォの生成
        if (_uzuInfo == null)
        {
            // The prefab is instantiated only once under _nullUzuInfo; later calls reuse the
            // cached component and only re-initialize it.
            GameObject model = NGUITools.AddChild(_nullUzuInfo, Resources.Load("2D/Prefab/Uzu/Panel_UzuInfo") as GameObject);
            if (model != null)
            {
                _uzuInfo = model.GetComponent<PanelUzuInfo>();
            }
        }
        if (_uzuInfo != null)
        {
            _uzuInfo.gameObject.SetActive(true);
            _uzuInfo.Initialize(resourceManager, mapTexManager, uzuMaster, uzuUser, schedule.data.home);

            // BringIn must follow Initialize: Initialize starts the character texture load, and
            // BringIn skips the character cut-in while that load is pending.
            _uzuInfo.BringIn();
        }


        // 天魔クエストの生成
        if (_uzuQuest == null)
        {
            GameObject model = NGUITools.AddChild(_nullUzuQuest,Resources.Load("2D/Prefab/Uzu/Panel_UzuQuest") as GameObject);
            if (model != null)
            {
                _uzuQuest = model.GetComponent<PanelUzuQuest>();
            }
        }
        if (_uzuQuest != null)
        {
            UzuMasterContentData contentData = DataManager.Uzu.GetMasterContent(uzuId, uzuScheduleId);
            List<UzuMasterStage> stageList = contentData.GetSortedStageList();
            List<int> newStageIdList = DataManager.Uzu.GetResultNewStageList(uzuId, uzuScheduleId);
            bool appeardEffectFlag = DataManager.Uzu.IsNewStageAppear();
            // The quest panel gets the battle result info instead of the user data only when the
            // result lists new stages and IsNewStageAppear is false. In that case IsStageAppeared
            // is set on the result info first.
            if (newStageIdList != null && newStageIdList.Count > 0 && appeardEffectFlag == false)
            {
                // ボス変化ステージの集計を終えたフラグを立てる
                DataManager.Uzu._uzuResultInfo.IsStageAppeared = true;
                // ステージ出現演出に必要なため、とりあえず仕様に合わせて強制ターゲット指定
                _uzuQuest.Initialize(gameObject, mapTexManager, uzuMaster, DataManager.Uzu.SelectedStageNo, DataManager.Uzu._uzuResultInfo, stageList);
            }
            else
            {
                _uzuQuest.Initialize(gameObject, mapTexManager, uzuMaster, DataManager.Uzu.SelectedStageNo, uzuUser, stageList);
            }
            // The same stage number is applied once more through the setter after Initialize.
            _uzuQuest.SetSelectedStageNo(DataManager.Uzu.SelectedStageNo);
            _uzuQuest.gameObject.SetActive(true);
        }


        // Marks the entry action as done; SetAllTouchEnable keeps this flag in step with the touch
        // block.
        _actionFlag = true;
    }

    /// <summary>
    /// 天魔クエストを選択したときに元のPanelTownへ遷移
    /// </summary>
    private void SelectUzuQuest()
    {
        // Passes null to the town panel's SelectUzu.
        _panelTown.SelectUzu(null);
    }

    /// <summary>
    /// 全体のタッチの有効無効の設定
    /// </summary>
    /// <param name="touchEnable">有効かどうか</param>
    private void SetAllTouchEnable(bool touchEnable)
    {
        // Enabling touch hides the block and sets _actionFlag; disabling shows the block over the
        // whole panel and clears the flag.
        if (touchEnable)
        {
            _actionFlag = true;
            _allTouchBlock.SetActive(false);
        }
        else
        {
            _actionFlag = false;
            _allTouchBlock.SetActive(true);
        }
    }
}
