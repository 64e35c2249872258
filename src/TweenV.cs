/*
 * Tweens the y of a UITexture's UV rect by copying the Rect, changing y, and assigning it back.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween V")]
public class TweenV : TweenUVBase
{
    public override float value
    {
        get
        {
            return uiTex.uvRect.y;
        }
        set
        {
            Rect rect = uiTex.uvRect;
            rect.y = value;
            uiTex.uvRect = rect;
        }
    }
}
