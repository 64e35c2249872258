/*
 * Turns the button's input on or off through isEnabled and fades every assigned sprite to the
 * matching frame color. It returns early when the state is unchanged, so no tween restarts.
 */
using UnityEngine;

// ボタンの入力状態切り替えに合わせて色を変えるために使う
[AddComponentMenu("UI/CommonColorButton")]
public class CommonColorButton : UIButton
{
    // ボタンの入力状態に合わせて色を変えるスプライト
    public UISprite[]   _sprites = null;

    // ボタンの入力状態毎のカラー
    public Color   _enableSpriteFrameColor = Color.white;
    public Color   _disableSpriteFrameColor = Color.gray;
    
    // isEnabledプロパティの変更
    public void SetEnable(bool enable)
    {
        // 現在と同じであれば何もしない
        if (isEnabled == enable) {return;}

        isEnabled = enable;

        if (_sprites != null && _sprites.Length > 0){
            foreach (UISprite sprite in _sprites) {
                Color color = enable ? _enableSpriteFrameColor : _disableSpriteFrameColor;
                // Each sprite tweens over 0.15 seconds from the color it has now, so a quick
                // toggle fades from a half-changed color.
                TweenColor.Begin(sprite.cachedGameObject, 0.15f, color);
            }
        }
    }
}
