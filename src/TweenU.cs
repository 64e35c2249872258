/*
 * Tweens the x of a UITexture's UV rect by copying the Rect, changing x, and assigning it back.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween U")]
public class TweenU : TweenUVBase
{
    public override float value
    {
        get
        {
            return uiTex.uvRect.x;
        }
        set
        {
            Rect rect = uiTex.uvRect;
            rect.x = value;
            uiTex.uvRect = rect;
        }
    }
}
