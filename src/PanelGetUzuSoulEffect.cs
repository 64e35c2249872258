/*
 * Plays the effect shown after a battle result that added soul pieces. Initialize ends at once
 * when nothing was added; otherwise it builds the gauge and starts a short wait. Update then moves
 * a per-frame state machine through the effect. The effect prefab is chosen by IsGetTemma, and the
 * spawned effect's IsWhiteout picks one of two branches: a normal one that waits about three
 * seconds and then for a tap, or a whiteout one that waits for the whiteout and then for the
 * caption tween. TapScreen only records a tap while the touch prompt is up, and callers poll
 * IsFinished until the state reaches End.
 */
using UnityEngine;
/// <summary>
/// 天魔の力獲得演出画面クラス
/// </summary>
public class PanelGetUzuSoulEffect : MonoBehaviour
{
    /// <summary>シーケンス</summary>
    enum Sequense
    {
        /// <summary>
        /// None is the state before Initialize; Update and TapScreen do nothing in it.
        /// </summary>
        None,
        WaitStart,

        /// <summary>
        /// StartEffect lasts a single frame: it spawns the effect, starts the gauge and switches to
        /// the first state of one of the two branches below.
        /// </summary>
        StartEffect,
        NormalWaitFinish,
        NormalWaitTouch,
        WhiteoutWaitStart,
        WhiteoutWaitFinish,

        /// <summary>
        /// ExitEffect has no actions and only hands over to End, the state IsFinished reports.
        /// </summary>
        ExitEffect,
        End,

        Max,
    }
    /// <summary>通常のディスプレイエフェクト</summary>
    [SerializeField]
    private GameObject _nullEffect = null;
    /// <summary>ホワイトアウトエフェクト</summary>
    [SerializeField]
    private GameObject _nullWhiteout = null;
    /// <summary>東魔の力獲得のテロップのトゥイーン</summary>
    [SerializeField]
    private TweenAlpha _whiteoutMessageTween = null;
    /// <summary>東魔の力獲得のテロップ</summary>
    [SerializeField]
    private UILabel _whiteoutMessage = null;
    /// <summary>
    /// Parent object under which the UzuGauge prefab is instantiated.
    /// </summary>
    [SerializeField]
    private GameObject _nullUzuGauge = null;
    private UzuGauge _uzuGauge = null;
    /// <summary>現在のシーケンス</summary>
    private Sequense _seq = Sequense.None;
    /// <summary>ディスプレイエフェクト</summary>
    private UzuGaugeGetEffect _gaugeEffect = null;
    /// <summary>テマ入りフラグ</summary>
    private bool _isGetTemma = false;
    /// <summary>汎用タイム（演出のストップなどに使用）</summary>
    private float _timer = 0f;
    /// <summary>タッチフラグ</summary>
    private bool _isTouch = false;

    /// <summary>
    /// 指定のシーケンス処理に切り替える
    /// </summary>
    /// <param name="seq">シーケンス</param>
    private void SetSequence(Sequense seq)
    {
        // Only stores the state; nothing runs on entry, and the new state's case first executes on
        // the next Update frame.
        _seq = seq;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="resourceManager">リソースマネージャ</param>
    /// <param name="resultInfo">天魔バトル結果情報</param>
    public void Initialize(CardResourceManager resourceManager ,UzuResultInfo resultInfo)
    {
        // A result with no added soul skips the whole effect: the state jumps to End, so
        // IsFinished is true immediately and no gauge or effect is created.
        if (resultInfo.uzu_result.add_soul == 0)
        {
            SetSequence(Sequense.End);
        }
        else
        {
            // テマ単位かそうでないか（エフェクトの違い）
            _isGetTemma = resultInfo.IsGetTemma();

            // The gauge prefab is instantiated only on the first call; later calls reuse the
            // cached component and only re-initialize it.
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
                // The gauge starts from the pre-result user data, so it shows the soul count
                // before this battle, with the maximum taken from that user's soul_lap.
                UzuMasterData uzuMaster = DataManager.Uzu.GetUzuMaster(resultInfo.UzuId);
                UzuUserData uzuUser = resultInfo.PreResultUzuUser;
                int soulMax = uzuMaster.GetOnCycleSoulPieceMax(uzuUser.soul_lap);

                _uzuGauge.Initialize(resourceManager, uzuUser.soul, soulMax, TreasureKind.item, 34, null);
                // The added amount is handed over here, but the gauge action itself only starts
                // later, in the StartEffect state.
                _uzuGauge.SetAddSoulPiece(resultInfo.uzu_result.add_soul);
            }


            // 渦が全部黒くなる演出のためのテロップ
            _whiteoutMessage.text = "深淵の渦より、\n天魔の力がこぼれ落ちた。";

            // タイムを0へ
            _timer = 0f;

            // The timer was reset above because WaitStart counts elapsed time from zero.
            SetSequence(Sequense.WaitStart);
        }
    }

    /// <summary>
    /// 終了したかどうか
    /// </summary>
    /// <returns>演出が終了したかどうか</returns>
    public bool IsFinished()
    {
        // True only at End, which a zero-soul Initialize sets directly, so a caller polling right
        // after such a call sees true at once.
        return (_seq == Sequense.End);
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        switch (_seq)
        {
            case Sequense.None:
                break;

            // 演出開始前に0.3秒ウェイト
            case Sequense.WaitStart:
                // Example: at 60 fps deltaTime is about 0.0167 s, so the timer passes 0.3 after
                // roughly 18 to 19 frames.
                _timer += Time.deltaTime;
                if (_timer > 0.3f)
                {
                    SetSequence(Sequense.StartEffect);
                }
                break;

            // Both branches create the effect under _nullEffect, initialize it and play it from
            // time 0; they differ only in the prefab, and the fade-out one is used when IsGetTemma
            // was true.
            case Sequense.StartEffect:
                // ディスプレイエフェクト出現
                if (_isGetTemma)
                {
                    // いわゆるフェードアウトタイプの演出
                    GameObject obj = Resources.Load("Effect/Prefab/UE_Uzu_Get_FadeOut_a") as GameObject;
                    GameObject model = NGUITools.AddChild(_nullEffect, obj);

                    _gaugeEffect = model.GetComponent<UzuGaugeGetEffect>();
                    _gaugeEffect.Initialize();
                    _gaugeEffect.PlayAction(0f);
                }
                else
                {
                    // 通常フェードインタイプの演出
                    GameObject go = Resources.Load("Effect/Prefab/UE_Uzu_Get_a") as GameObject;
                    GameObject model = NGUITools.AddChild(_nullEffect, go);

                    _gaugeEffect = model.GetComponent<UzuGaugeGetEffect>();
                    _gaugeEffect.Initialize();
                    _gaugeEffect.PlayAction(0f);
                }

                // ゲージが動く演出の開始
                _uzuGauge.StartAction(0.5f);

                // 画面演出がホワイトアウトするタイプかどうか？
                if (_gaugeEffect.IsWhiteout())
                {
                    // The timer is not reset on this branch: WhiteoutWaitStart polls the effect
                    // instead, and the timer is reset only once the whiteout has finished.
                    SetSequence(Sequense.WhiteoutWaitStart);
                }
                else
                {
                    // Reset because NormalWaitFinish counts its three seconds from this frame.
                    _timer = 0f;
                    SetSequence(Sequense.NormalWaitFinish);
                }
                break;

            // ゲージが動く演出？
            case Sequense.NormalWaitFinish:
                _timer += Time.deltaTime;
                // Once more than 3 seconds have passed, the prompt is shown and taps start to
                // count. TapScreen ignores earlier taps, so the gauge animation cannot be cut
                // short.
                if (_timer > 3.0f)
                {
                    // タッチを促す表示
                    SequenceManager.ShowTouchPlease(true);
                    SetSequence(Sequense.NormalWaitTouch);
                }
                break;

            // タッチされるのを待つ
            case Sequense.NormalWaitTouch:
                if (_isTouch)
                {
                    // The flag is consumed and the shared touch prompt hidden before leaving, so
                    // the prompt does not stay on after the effect.
                    _isTouch = false;
                    // タッチを促す表示
                    SequenceManager.ShowTouchPlease(false);
                    SetSequence(Sequense.ExitEffect);
                }
                break;

            // 画面が黒から元に戻るのを待つ
            case Sequense.WhiteoutWaitStart:
                // Polls the effect each frame; after its whiteout ends, the whiteout layer is
                // activated and the caption tween is played forward.
                if (_gaugeEffect.IsWhiteoutFinished())
                {
                    _nullWhiteout.SetActive(true);
                    _whiteoutMessageTween.Play(true);
                    _timer = 0f;
                    SetSequence(Sequense.WhiteoutWaitFinish);
                }
                break;

            // テロップ表示が終わるまでウェイト
            case Sequense.WhiteoutWaitFinish:
                _timer += Time.deltaTime;
                // Time is measured from when the tween was played; e.g. with a 2 s duration the
                // state exits on the first frame where the accumulated time reaches 2 s.
                if (_timer >= _whiteoutMessageTween.duration)
                {
                    SetSequence(Sequense.ExitEffect);
                }
                break;

            case Sequense.ExitEffect:
                SetSequence(Sequense.End);
                break;

            case Sequense.End:
                break;
        }
    }

    /// <summary>
    /// 画面がタッチされた
    /// </summary>
    public void TapScreen()
    {
        // Only NormalWaitTouch records a tap. Every other state, including the whole whiteout
        // branch, ignores it, and Update reads the flag on its next frame.
        switch (_seq)
        {
            case Sequense.None:
                break;

            case Sequense.WaitStart:
                break;

            case Sequense.StartEffect:
                break;

            case Sequense.NormalWaitFinish:
                break;

            case Sequense.NormalWaitTouch:
                _isTouch = true;
                break;

            case Sequense.WhiteoutWaitStart:
                break;

            case Sequense.WhiteoutWaitFinish:
                break;

            case Sequense.ExitEffect:
                break;

            case Sequense.End:
                break;

            case Sequense.Max:
                break;

            default:
                break;
        }
    }
}
