/*
 * Animates a gauge filling toward a maximum, with an item icon and a label counting what is still
 * needed. Initialize sets the starting count, the maximum and the first fill. SetAddSoulPiece sets
 * the target and a 0.5 second duration, and returns any surplus beyond the maximum. StartAction
 * then lets Update move the shown count linearly from the start to the target after an optional
 * delay, stopping when it arrives.
 */
using UnityEngine;

public class UzuGauge : MonoBehaviour
{
    [SerializeField] private CommonItemIcon _itemIcon;
    [SerializeField] private UILabel _restNumLabel;
    [SerializeField] private UISprite _gauge;

    private bool _initialized;
    private int _startSoulPieceNum;
    private int _soulPieceNumMax;
    private int _nowSoulPieceNum;
    private int _targetSoulPieceNum;

    ////// Elapsed Timer /////

    private float _targetTimer;
    private float _timer;
    private bool _playAction;
    private float _playActionDelay;

    // Debug
    public int _debugSoulPiece;

    // Use this for initialization
    void Awake()
    {
        _initialized = false;
    }

    public void Initialize(CardResourceManager resourceManager,int nowSoulPieceNum, int soulPieceNumMax, TreasureKind itemKind, int itemId, Texture2D dummyIcon)
    {
        _startSoulPieceNum = nowSoulPieceNum;
        _nowSoulPieceNum = _startSoulPieceNum;
        _soulPieceNumMax = soulPieceNumMax;
        _itemIcon.Initialize(itemKind, itemId, resourceManager, dummyIcon);

        // The remaining count is clamped at zero when the start already meets the maximum, e.g.
        // 120 of 100 shows 0.
        int restSoulPieceNum = soulPieceNumMax - nowSoulPieceNum;
        if (restSoulPieceNum < 0)
        {
            restSoulPieceNum = 0;
        }

        SetRestNumLabel(restSoulPieceNum);
        // The fill is the plain ratio, e.g. 30 of 120 gives 0.25.
        float gaugeAmount = (float)nowSoulPieceNum / (float)soulPieceNumMax;
        _gauge.fillAmount = gaugeAmount;
        _playAction = false;
        _initialized = true;
    }

    /// <summary>
    /// 値のセット
    /// </summary>
    void SetRestNumLabel(int restPoint)
    {
        _restNumLabel.text = restPoint.ToString();
    }

    /// <summary>
    /// フレーム処理（値を累加算していく）
    /// </summary>
    void Update()
    {
        if (_initialized && _playAction)
        {
            // The delay counts down first; the frame that takes it to zero or below still does not
            // advance the timer.
            if (_playActionDelay > 0)
            {
                _playActionDelay -= Time.deltaTime;
            }
            else
            {
                _timer += Time.deltaTime;
                float lerp = Mathf.Clamp(_timer / _targetTimer, 0.0f, 1.0f);
                // Progress is truncated to whole pieces. Going from 30 to 50 at 60% of the time
                // gives 12, so the gauge shows 42 with 78 left of 120.
                float increase = ((float)(_targetSoulPieceNum - _startSoulPieceNum) * lerp);
                int increaseInt = (int)increase;
                int nowSoulPiece = increaseInt + _startSoulPieceNum;
                int restSoulPiece = _soulPieceNumMax - nowSoulPiece;
                // Stops once the target is reached; since lerp hits 1 at _timer >= 0.5, this takes
                // about half a second.
                if (nowSoulPiece >= _targetSoulPieceNum)
                {
                    _playAction = false;
                    nowSoulPiece = _targetSoulPieceNum;
                }
                SetGaugeDisp(nowSoulPiece, restSoulPiece);
            }
        }
    }

	/// <summary>
    /// ゲージ類の再表示
    /// </summary>
    /// <param name="soulPiece"></param>
    /// <param name="restSoulPiece"></param>
    void SetGaugeDisp(int soulPiece, int restSoulPiece)
    {
        //残りポイント
        SetRestNumLabel(restSoulPiece >= 0 ? restSoulPiece : 0);

        //ゲージ
        float gaugeTargetAmount = (float)soulPiece / (float)_soulPieceNumMax;
        // The fill is clamped to 0..1, so an overshoot cannot overfill the sprite.
        gaugeTargetAmount = Mathf.Clamp(gaugeTargetAmount, 0.0f, 1.0f);
        _gauge.fillAmount = gaugeTargetAmount;
    }

    /// <summary>
    /// 加算ポイントの変更。
    /// </summary>
    public int SetAddSoulPiece(int addSoulPieceNum)
    {
        int overPoint = 0;
        int restSoulPoint = _soulPieceNumMax - _nowSoulPieceNum;
        _targetSoulPieceNum = _nowSoulPieceNum + addSoulPieceNum;

        // Past the maximum, the target is capped and the surplus returned. Adding 40 at 90 of 100
        // targets 100 and returns 30.
        if (addSoulPieceNum > restSoulPoint)
        {
            overPoint = addSoulPieceNum - restSoulPoint;
            _targetSoulPieceNum = _soulPieceNumMax;
        }

        _targetTimer = 0.5f;
        _timer = 0.0f;
        return overPoint;
    }

    /// <summary>
    /// 動かし開始（遅延時間あり）
    /// </summary>
    public void StartAction(float delay = 0.0f)
    {
        // Does nothing unless SetAddSoulPiece has set a positive duration and a target above zero.
        if (_targetTimer > 0.0f && _targetSoulPieceNum > 0)
        {
            _playAction = true;
            _playActionDelay = delay;
        }
    }
}
