/*
 * Fades a logo in, holds it on screen, then tells _appInit the logo is finished. Update counts
 * _counter down in two phases. First it allows 0.8 seconds for the fade. If DoneFadeLogo hasn't
 * ended that phase by then, Update stops the tween and forces the texture to full white. Either
 * way _appInit.DoneFadeLogo runs once, guarded by _isLogoDone. The counter then resets to 1 second
 * of display, after which Update calls SetFinishLogo.
 */
using UnityEngine;

public class PanelDorbetorLogo : MonoBehaviour
{
    public AppInit      _appInit;
	public TweenAlpha	_tweenLogo;

    private float _counter = 0f;
    private bool  _isLogoDone;

    // ----------------------------------------------------

	void Awake() 
    {
        // Hidden in Awake so nothing shows before Start turns it on and plays the fade.
        _tweenLogo.cachedGameObject.SetActive(false);
        _counter = 0f;
        _isLogoDone = false;
	}

	void Start() 
    {
        _tweenLogo.cachedGameObject.SetActive(true);
        _tweenLogo.Play(true);

        _isLogoDone = false;
        _counter = 0.8f;    // フェードインが終わる時間を見てロゴを表示時間
	}

	void Update() 
    {
        // A negative counter ends all countdown work for this object.
        if (_counter < 0f)    return;
        _counter -= Time.deltaTime;

        // フェードイン終わっているとき
        if (_isLogoDone)
        {
            // ロゴ表示終わってる
            if (_counter <= 0f)
            {
                _appInit.SetFinishLogo();
            }
        }
        // フェードイン終わっていないとき
        else
        {
            // The fade phase ran out before DoneFadeLogo was reached: the logo is forced fully
            // visible so the display phase starts from a complete image.
            if (_counter <= 0f)
            {
                _tweenLogo.enabled = false;

                UITexture texture = _tweenLogo.cachedGameObject.GetComponent<UITexture>();
                if (texture != null)     
                {
                    texture.color = Color.white;
                }

                _appInit.DoneFadeLogo();
                _isLogoDone = true;
                _counter = 1f;                      // フェードインが終わる時間を見てロゴを表示時間
            }
        }
	}

    // ロゴフェードイン終了
    void DoneFadeLogo()
    {
        // 既にフェードイン終わっている
        if (_isLogoDone)    return;
        
        // notice: 順送りと逆再生はEventReceiverで判別できないらしい
        //         Playのダイレクションで判定するしかないようだ
        if (_tweenLogo.direction == AnimationOrTween.Direction.Forward)
        {
            // Only a forward (fade-in) finish counts; it ends the fade phase early, and Update's
            // fallback branch is then skipped because _isLogoDone is true.
            _appInit.DoneFadeLogo();
            _isLogoDone = true;
            _counter = 1f;                      // フェードインが終わる時間を見てロゴを表示時間
        }
    }
}
