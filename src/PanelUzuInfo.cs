/*
 * Fills the info part of the uzu screen. Initialize starts loading the boss character image, sets
 * the home label, and creates or reuses the reward, challenge-count and gauge children under their
 * parent objects. The image is requested from MapTextureManager and polled by a coroutine.
 * _isLoadingTex and _isBringChara tie that load to BringIn: the cut-in plays from BringIn when the
 * texture is already there, and from SetUzuCharacterTexture when it arrives later. Initialize also
 * refills the player's challenge keys once per schedule before showing the count, and the schedule
 * button opens a web dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Uzu情報表示部分
/// </summary>
public class PanelUzuInfo : MonoBehaviour
{
    /// <summary>情報表示部分のアニメーション名</summary>
    private const string InfoBringInAnimationName = "Uzu_Info_BringIn";

    /// <summary>キャラ表示部分のアニメーション名</summary>
    private const string CharaCutInAnimationName = "UzuChara_CutIn";

    /// <summary>所属している属性</summary>
    [SerializeField]
    private UILabel _advantageLabel = null;

    /// <summary>予約表示ボタン</summary>
    [SerializeField]
    private UIButton _scheduleButton = null;

    /// <summary>ヘルプ表示ボタン</summary>
    [SerializeField]
    private UIButton _helpButton = null;

    /// <summary>情報報酬箇所のオブジェクト（Nullオブジェクト）</summary>
    [SerializeField]
    private GameObject _nullInfoReward = null;

    /// <summary>挑戦回数部分のオブジェクト</summary>
    [SerializeField]
    private GameObject _nullUzuChallengeNum = null;

    /// <summary>
    /// Parent object for the gauge prefab instantiated in Initialize.
    /// </summary>
    [SerializeField]
    private GameObject _nullUzuGauge = null;

    /// <summary>情報表示部分のアニメーション</summary>
    [SerializeField]
    private Animation _infoAnimation = null;

    /// <summary>キャラ表示部分のアニメーション</summary>
    [SerializeField]
    private Animation _charaAnimation = null;

    /// <summary>ボスキャラの描画用</summary>
    [SerializeField]
    private UITexture _character = null;

    /// <summary>
    /// Not used here directly; it is passed to the reward panel, which creates its progress window
    /// under it.
    /// </summary>
    [SerializeField]
    private GameObject _nullProgressDetail = null;

    [Header("ダミー機能")]
    [SerializeField]
    private int _dummyCharacterId = 0;

    private PanelUzuInfoReward _infoReward = null;

    /// <summary>挑戦数の情報</summary>
    private UzuChallengeNum _challengeNum = null;

    private UzuGauge _uzuGauge = null;

    /// <summary>
    /// Kept from Initialize because the loading coroutine polls it.
    /// </summary>
    private MapTextureManager _mapTexManager = null;
    /// <summary>
    /// True while a character texture request is pending; BringIn uses it to hold back the cut-in.
    /// </summary>
    private bool _isLoadingTex = false;
    /// <summary>
    /// Set by Initialize and cleared after SetUzuCharacterTexture plays the cut-in, so the cut-in
    /// plays from there at most once per Initialize.
    /// </summary>
    private bool _isBringChara = false;


    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="resourceManager">リソースマネージャー</param>
    /// <param name="uzuMaster">天魔マスターデータベース</param>
    /// <param name="uzuUser">天魔ユーザーデータベース</param>
    /// <param name="homeId">地域ID</param>
    public void Initialize(CardResourceManager resourceManager ,MapTextureManager mapTexManager, 
                           UzuMasterData uzuMaster, UzuUserData uzuUser, int homeId)
    {
        _mapTexManager = mapTexManager;

        // 天魔キャラクター
        RequestUzuCharacterLoad(mapTexManager, uzuMaster.boss_id);
        // Set after the request: if the texture was already in place, _isLoadingTex is now false
        // and BringIn plays the cut-in itself.
        _isBringChara = true;


        // 自身の所属
        string homeName = "-";
        HomeDesc home = DataManager.home.find(homeId);
        if (home != null)
        {
            homeName = home.name;
        }
        // The label shows "-" when the home ID has no entry.
        _advantageLabel.text = "所属：" + homeName;

        // 情報報酬部分
        if (_infoReward == null)
        {
            GameObject infoRewardGameObject = NGUITools.AddChild(_nullInfoReward, Resources.Load("2D/Prefab/Uzu/Panel_UzuInfoReward") as GameObject);
            if (infoRewardGameObject != null)
            {
                _infoReward = infoRewardGameObject.GetComponent<PanelUzuInfoReward>();
            }
        }
        if (_infoReward != null)
        {
            // The last argument is the dummy icon passed on to the reward item icon.
            _infoReward.Initialize(_nullProgressDetail ,resourceManager, uzuMaster, uzuUser, null);
        }

        // 挑戦回数部分
        if (_challengeNum == null)
        {
            GameObject challengeNumGameObject 
                = NGUITools.AddChild(_nullUzuChallengeNum, Resources.Load("2D/Prefab/Uzu/UzuChallengeNum") as GameObject);
            if (challengeNumGameObject != null)
            {
                _challengeNum = challengeNumGameObject.GetComponent<UzuChallengeNum>();
            }
        }
        if (_challengeNum != null)
        {
            int challengeNumMax = DataManager.Uzu.ChallengeNumMax;

            // 挑戦回数回復処理
            int nowUzuScheduleId = DataManager.Uzu.NowUzuScheduleId;

            // Keys are refilled once per schedule. When the last refill was for another schedule
            // ID, uzu_key is reset to ResetChallengeNum, and the refill ID and update time are
            // moved to this schedule and its start date; a repeat visit within the same schedule
            // skips this.
            if (DataManager.user.player.uzuLastRefilledScheduleId != nowUzuScheduleId)
            {
                DataManager.user.player.uzu_key = DataManager.Uzu.ResetChallengeNum;
                DataManager.user.player.uzuLastRefilledScheduleId = nowUzuScheduleId;
                DataManager.user.player.uzuLastUpdateTime = uzuMaster.GetMasterScheduleStartDate(nowUzuScheduleId);
            }
            // The shown count comes from challengeKeyNow, read after any refill above.
            int challengeNum = DataManager.user.player.challengeKeyNow;

            _challengeNum.Initialize(challengeNum, challengeNumMax);
        }

        if (_uzuGauge == null)
        {
            GameObject go = NGUITools.AddChild(_nullUzuGauge, Resources.Load("2D/Prefab/Uzu/UzuGauge") as GameObject);
            if (go != null)
            {
                _uzuGauge = go.GetComponent<UzuGauge>();
            }
        }
        if (_uzuGauge != null)
        {
            // Same gauge setup as in the result effect but with no added amount, so it shows the
            // current soul count against the maximum for the user's soul_lap.
            int soulMax = uzuMaster.GetOnCycleSoulPieceMax(uzuUser.soul_lap);

            _uzuGauge.Initialize(resourceManager, uzuUser.soul, soulMax, TreasureKind.item, 34, null);
        }
    }

    /// <summary>
    /// スケジュールボタンが押された場合の処理
    /// </summary>
    private void OnTapSchedule()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        // When the prefab cannot be instantiated, only the sound has played.
        if (obj == null)
        {
            return;
        }
        PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();
        // The callback closes the dialog and records the news as shown; it returns early if this
        // panel was destroyed before the callback ran.
        webDialog.SetWebViewDialog((sel) =>
                                  {
                                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                      if (this == null)
                                      {
                                          return;
                                      }

                                      // WebViewダイアログクローズ
                                      webDialog.Dismiss(true);
                                      // 「ニュースを見た」と記録する
                                      DataManager.session.setNewsShown();
                                  }
                                   , daUzu.WebURLScheduleTitle
                                   , DataManager.accessor.getWebURL(daUzu.WebURLSchedule)
                                  );
    }

    /// <summary>
    /// 登場アニメーションのスタートメソッド
    /// </summary>
    public void BringIn()
    {
        // Stop before Play restarts the bring-in from its start even if it is already playing.
        _infoAnimation.Stop();
        _infoAnimation.Play(InfoBringInAnimationName);

        // While the texture is still loading, the cut-in is left to SetUzuCharacterTexture.
        if (_isLoadingTex == false)
        {
            _charaAnimation.Stop();
            _charaAnimation.Play(CharaCutInAnimationName);
        }
    }

    /// <summary>
    /// 無効時の処理
    /// </summary>
    private void OnDisable()
    {
        // 途中キャンセルの場合で、コルーチンが残っている可能性もあるので消しておく
        StopCoroutine("LoadUzuCharacterTexture");
    }

    /// <summary>
    /// 天魔キャラクター画像を読み込み
    /// </summary>
    /// <param name="mapTexManager">マップテクスチャマネージャ</param>
    /// <param name="charaId">キャラクターID</param>
    private void RequestUzuCharacterLoad(MapTextureManager mapTexManager, int charaId)
    {
        _character.cachedGameObject.SetActive(true);

        // 表示用テクスチャは、読み込まれるまでは非表示の状態としておく
        AnimationClip clip = _charaAnimation.GetClip(CharaCutInAnimationName);
        // Sampling the cut-in clip at time 0 puts the character at the clip's first pose before
        // any texture is set. The texture name pads the ID to five digits, e.g. 123 gives
        // cha_2d_whole_00123.
        clip.SampleAnimation(_charaAnimation.gameObject, 0f);

        // テクスチャの情報
        string textureName = "cha_2d_whole_" + charaId.ToString("D5");

        // 現在のテクスチャがすでに目的の物か
        if (_character.mainTexture != null
            && _character.mainTexture.name == textureName)
        {
            // The wanted texture is already set, so it is shown at once and no load is pending.
            _character.enabled = true;
            _isLoadingTex = false;
        }
        else
        {
            _character.enabled = false;
            // The old texture is dropped and hidden; a charaId of 0 or below makes no request, so
            // the character stays hidden.
            _character.mainTexture = null;

            // リクエスト
            if (charaId > 0)
            {
                mapTexManager.LoadUzuCharacterTex(textureName);
                _isLoadingTex = true;
                // Started by name so OnDisable can stop it by the same name.
                StartCoroutine("LoadUzuCharacterTexture");
            }
        }
    }

    /// <summary>
    /// Polls the manager once per frame until it returns a texture, then applies it. There is no
    /// timeout, so it runs until a texture appears or the coroutine is stopped.
    /// </summary>
    private IEnumerator LoadUzuCharacterTexture()
    {
        Texture2D tex = null;
        while (tex == null)
        {
            tex = _mapTexManager.GetUzuCharacterTex();
            yield return null;
        }

        SetUzuCharacterTexture(tex);
        yield return null;
    }

    /// <summary>
    /// Applies the loaded texture and ends the loading state, then plays the cut-in only if
    /// _isBringChara is still set.
    /// </summary>
    private void SetUzuCharacterTexture(Texture2D tex)
    {
        // セット
        _character.mainTexture = tex;
        _character.enabled = true;
        _isLoadingTex = false;

        // アニメーション再生
        if (_isBringChara)
        {
            _charaAnimation.Play(CharaCutInAnimationName);
            _isBringChara = false;
        }
    }
}
