/*
 * Base for NGUI tweens that drive one UV coordinate of the required UITexture; each update lerps
 * from _from to _to by the tween factor and passes the result to the subclass's value setter.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public abstract class TweenUVBase : UITweener
{
    [SerializeField] private float _from;
    [SerializeField] private float _to = 1f;

    UITexture _uiTex;
    protected UITexture uiTex
    {
        get
        {
            if (_uiTex == null) _uiTex = GetComponent<UITexture>();
            return _uiTex;
        }
    }

    public abstract float value
    {
        get;
        set;
    }

    /// <summary>
    /// Tween the value.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(_from, _to, factor); }
}
