/*
 * Times a gauge effect from PlayAction and reports when it becomes touchable or has finished.
 * PlayAction sets the timer to minus the delay. Update plays a single sound when the timer first
 * goes above zero: the max sound if a whiteout effect is assigned, otherwise the up sound. It
 * advances the timer until 30 seconds. The query methods compare the timer with each particle
 * system's start delay plus duration.
 */
using UnityEngine;

public class UzuGaugeGetEffect : MonoBehaviour
{
    [SerializeField] private ParticleSystem _effectBase;
    [SerializeField] private ParticleSystem _whiteoutEffect;

    private const float TimerMax = 30.0f;

    // タイマーが 4 以上になったら有効
    private const float TouchableTime = 4.0f;

    private bool _initialized;
    private bool _playAction ;
    private float _timer;
    private bool _playSe;

    // Use this for initialization
    void Awake()
    {
        _initialized = false;
    }

    public void Initialize()
    {
        _initialized = true;
        _playAction = false;
    }

    public void PlayAction( float delay )
    {
        _playAction = true;
        // The negative start makes the delay run on the same timer; a delay of 1.5 plays the sound
        // about 1.5 s later.
        _timer = -delay;
        _playSe = false;
    }

    void Update()
    {
        if( !_initialized || !_playAction )
        {
            return;
        }

        if ( !_playSe && _timer  > 0.0f )
        {
            _playSe = true;

            if( IsWhiteout() )
            {
                SoundManager.GetSePlayer().PlaySE("SE_SOUL_GAUGE_MAX");
            }
            else
            {
                SoundManager.GetSePlayer().PlaySE("SE_SOUL_GAUGE_UP_01");
            }
        }

        // The timer stops growing at TimerMax, so the finish checks compare against at most about
        // 30 s.
        if (TimerMax > _timer )
        {
            _timer += Time.deltaTime;
        }
    }

    public bool IsTaouchable()
    {
        return ( _timer >= TouchableTime );
    }

    public bool IsPlayingFinished()
    {
        float time = _effectBase.startDelay;
        time += _effectBase.duration;
        return ( _timer >= time );
    }

    public bool IsWhiteout()
    {
        return ( _whiteoutEffect != null );
    }

    public bool IsWhiteoutFinished()
    {
        if( _whiteoutEffect == null )
        {
            // Without a whiteout effect this reports false.
            return false;
        }

        float time = _whiteoutEffect.startDelay;
        time += _whiteoutEffect.duration;
        return (_timer >= time);
    }
}
