/*
 * Fades a UISprite's alpha in or out over a duration after an optional delay, with Update doing
 * the work once FadeIn or FadeOut arms it. Each public method fetches the sprite on demand,
 * because Awake clears the reference and Update does nothing while it is null. A finished fade-out
 * leaves the sprite disabled, and IsFading reports whether a fade is still running.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
[AddComponentMenu( "NGUI/Custom/SpriteFader" )]
public class NGUISpriteFader : MonoBehaviour {

    private UISprite _sprite;
    private float _duration;
    private float _delay;
    private float _counter;
    private int _mul;   // +:フェードイン、-:フェードアウト
    private bool _isFading;

    void Awake() {
        _sprite = null;
        _isFading = false;
    }

    void Update() {
        if(_sprite == null || _isFading == false)
            return;
        // The delay counts down in whole frames; the frame in which it reaches zero spends no fade
        // time.
        if(_delay > 0) {
            _delay -= Time.deltaTime;
            return;
        }
        if(_counter > 0) {
            // The step equals deltaTime/duration, so alpha moves by about 1 over the duration,
            // e.g. 0.5 seconds at 60 fps adds about 0.033 per frame.
            float step = _mul * ( 1.0f / ( _duration / Time.deltaTime ) );
            _sprite.alpha += step;

            _counter -= Time.deltaTime;
            // Snapping to exactly 1 or 0 removes the drift left by summing frame steps.
            if(_counter <= 0) {
                if(_mul > 0) {
                    _sprite.alpha = 1;
                } else {
                    _sprite.alpha = 0;
                    _sprite.enabled = false;
                }
                _isFading = false;
            }
        }
    }
    
    /// <summary>
    /// 即時表示
    /// </summary>
    public void SetVisible() {
        if (_sprite == null)
        {
            _sprite = gameObject.GetComponent<UISprite>();
        }
        _sprite.enabled = true;
        _sprite.alpha = 1.0f;
        // Showing at once cancels any running fade.
        _isFading = false;
    }
    
    /// <summary>
    /// 即時非表示
    /// </summary>
    public void Hide() {
        if (_sprite == null)
        {
            _sprite = gameObject.GetComponent<UISprite>();
        }
        _sprite.enabled = false;
        // Hiding at once also cancels any running fade.
        _isFading = false;
    }
    

    public void FadeIn( float duration, float delay ) {
        if (_sprite == null)
        {
            _sprite = gameObject.GetComponent<UISprite>();
        }
        _sprite.enabled = true;
        _sprite.alpha = 0.0f;
        _duration = duration;
        _delay = delay;
        _counter = duration;
        _mul = 1;
        _isFading = true;
    }
    
    public void FadeOut( float duration, float delay ) {
        if (_sprite == null)
        {
            _sprite = gameObject.GetComponent<UISprite>();
        }
        _sprite.enabled = true;
        _sprite.alpha = 1.0f;
        _duration = duration;
        _delay = delay;
        _counter = duration;
        _mul = -1;
        _isFading = true;
    }
    
    /// <summary>
    /// フェード中かの確認
    /// </summary>
    public bool IsFading() {
        return _isFading;
    }
    
}
