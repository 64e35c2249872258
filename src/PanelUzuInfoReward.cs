/*
 * Shows the next point reward for the uzu. Initialize stores the data and computes the next reward
 * item and the points still needed at the user's current lap. A tap opens a progress window,
 * created once under the parent object passed in. RewardWindowCloseFinish only deactivates that
 * window so it can be reused.
 */
using UnityEngine;

/// <summary>
/// 天魔情報表示部分の報酬表示部
/// </summary>
public class PanelUzuInfoReward : MonoBehaviour
{
    /// <summary>次の報酬までの必要ポイント数（文字列用）</summary>
    [SerializeField]
    private UILabel _restPointLabel = null;

    [SerializeField]
    private CommonItemIcon _rewardItemIcon = null;

    private CardResourceManager _resourceManager = null;
    private GameObject _nullProgressDetail = null;
    private PanelUzuProgressWindow _uzuProgressWindow = null;
    private UzuMasterData _uzuMaster = null;
    private UzuUserData _uzuUser = null;

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="uzuUser">天魔ユーザーデータ（現在のポイント）</param>
    public void Initialize(GameObject nullProgressDetail, CardResourceManager resourceManager,
                           UzuMasterData uzuMaster, UzuUserData uzuUser ,Texture2D dummyIcon)
    {
        _resourceManager = resourceManager;
        _nullProgressDetail = nullProgressDetail;
        _uzuMaster = uzuMaster;
        _uzuUser = uzuUser;

        // 次の報酬アイテムを探す
        TreasureKind nextRewardType = TreasureKind.item;
        int nextRewardId = 0;
        // These defaults stay when the lap has no reward table or no reward remains, giving 0pt
        // and item ID 0.
        int nextRestPoint = 0;
        UzuMasterPointReward pointReward = uzuMaster.GetOneCyclePointReward(uzuUser.lap);
        if (pointReward != null)
        {
            UzuMasterPointRewardItem nextReward = pointReward.GetNextRewardItem(uzuUser.point);
            if (nextReward != null)
            {
                nextRewardType = nextReward.type;
                nextRewardId = nextReward.id;
                // Points still needed are the border minus the current points, e.g. a border of
                // 500 with 320 points shows 180pt.
                nextRestPoint = nextReward.border - uzuUser.point;
            }
        }
        _restPointLabel.text = nextRestPoint + "pt";
        _rewardItemIcon.Initialize(nextRewardType, nextRewardId, resourceManager, dummyIcon as Texture2D);
    }

    /// <summary>
    /// インフォ部分が押された場合の処理
    /// </summary>
    private void OnTapInfo()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        if (_uzuProgressWindow == null)
        {
            // Created only on the first tap; every tap re-initializes the window with the stored
            // lap and points and plays its bring-in.
            GameObject model = NGUITools.AddChild(_nullProgressDetail, Resources.Load("2D/Prefab/Uzu/Panel_UzuProgressWindow") as GameObject);
            if (model != null)
            {
                _uzuProgressWindow = model.GetComponent<PanelUzuProgressWindow>();
            }
        }
        if (_uzuProgressWindow != null)
        {
            _uzuProgressWindow.gameObject.SetActive(true);
            _uzuProgressWindow.Initialize(base.gameObject ,_resourceManager, _uzuMaster, _uzuUser.lap, _uzuUser.point);
            _uzuProgressWindow.BringIn(true, true, true);
        }
    }

    /// <summary>
    /// Deactivates rather than destroys, so the next OnTapInfo reuses the same window.
    /// </summary>
    private void RewardWindowCloseFinish()
    {
        _uzuProgressWindow.gameObject.SetActive(false);
    }
}
