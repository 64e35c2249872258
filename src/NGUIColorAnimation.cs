/*
 * Pushes this component's public color down to every UIWidget beneath this transform, so animating
 * that one field recolors a whole hierarchy. OnEnable walks all descendants once through the
 * recursive AddChild and caches them in a list. Update compares each widget against the color from
 * the previous frame and overwrites only widgets that still matched it, so a widget recolored
 * elsewhere is left alone. The widget list is built only in OnEnable.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu( "NGUI/Custom/NullColorAnimation" )]
public class NGUIColorAnimation : MonoBehaviour {
    public bool inheritOnlyAlpha = false; // true=アルファ値のみ継承
    private Color _lastColor;
    private List<UIWidget> _children; // 階層下のウィジェット
    private bool _updateColor; // 色の更新を許可するか
    private Transform _myTransform;

    public Transform cachedTransform {
        get {
            if( _myTransform == null ) _myTransform = transform;
            return _myTransform;
        }
    }
    
    public Color color = Color.white;
    
    // Use this for initialization
    void OnEnable() {
        // Seeding with the current color means nothing visibly changes until the color field
        // itself changes.
        _lastColor = color;
        _children = null;
        int ch = cachedTransform.childCount;
        // With no children there is nothing to drive, so the component switches itself off.
        if( ch == 0 ) {
            _updateColor = false;
            enabled = false;
        } else {
            _children = new List<UIWidget>();
            for( int i = 0; i < ch; ++i ) {
                AddChild( cachedTransform.GetChild( i ) );
            }
            _updateColor = true;
            enabled = true;
        }
    }

    // Update is called once per frame
    void Update() {
        if( _updateColor == false ) return;
        if(_children != null) {
            for (int i = 0; i < _children.Count; ++i)
            {
                UIWidget widget = _children[i];
                if (inheritOnlyAlpha)
                {
                    // In alpha-only mode the match uses exact float equality on alpha alone, e.g.
                    // last alpha 0.5 and widget alpha 0.5 makes the widget follow color.a, while a
                    // widget at 0.3 is skipped.
                    if (_lastColor.a.Equals(widget.alpha))
                    {
                        widget.alpha = color.a;
                        widget.MarkAsChangedLite();
                    }
                }
                else
                {
                    // Every channel must equal last frame's color exactly; a widget that differs
                    // in any channel counts as overridden and is not touched.
                    if (_lastColor.r.Equals(widget.color.r) &&
                        _lastColor.g.Equals(widget.color.g) &&
                        _lastColor.b.Equals(widget.color.b) &&
                        _lastColor.a.Equals(widget.color.a))
                    {
                        widget.color = color;
                        widget.MarkAsChangedLite();
                    }
                }
            }
        }

        // Stored after the loop so the next frame compares against the color just applied.
        _lastColor = color;
    }
    
    /// <summary>
    /// Depth-first walk that adds this transform's UIWidget if it has one, then recurses into each
    /// child; _children must already be non-null.
    /// </summary>
    private void AddChild(Transform child) {
        UIWidget widget = child.GetComponent<UIWidget>();
        if (widget != null)
            _children.Add(widget);

        int ch = child.childCount;
        for (int i = 0; i < ch; ++i)
            AddChild(child.GetChild(i));
    }
    
}
