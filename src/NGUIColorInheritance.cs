/*
 * Makes the UIWidgets below this transform follow the color of a separate target widget, and
 * restores their own colors when disabled. OnEnable records each descendant except the target,
 * with its starting color and, for labels, its effect color, then applies the target's color at
 * once. Update reapplies only when the target's color differs from the previous frame. OnDisable
 * writes the saved colors back and empties the list, so ForceUpdateColor, by running OnDisable
 * then OnEnable, re-captures the current colors as the new defaults.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu( "NGUI/Custom/ColorInheritance" )]
public class NGUIColorInheritance : MonoBehaviour {

    /// <summary>
    /// Snapshot of one descendant: its color at collection time and, when it has a UILabel, the
    /// label's effect color, used both for restoring and as the base for grayscale tinting.
    /// </summary>
    private class ChildWidget {
        public UIWidget _widget;
        public UILabel _label;
        public Color _defaultCol;
        public Color _labelCol;
        public ChildWidget( UIWidget widget, Color defaultCol ) {
            _widget = widget;
            _defaultCol = defaultCol;
            _label = widget.cachedGameObject.GetComponent<UILabel>();
            if( _label != null ) {
                _labelCol = _label.effectColor;
            } else {
                // Placeholder when there is no label; it is read only when _label is non-null.
                _labelCol = Color.white;
            }
        }
    }
    
    public UIWidget target; // 参照
    public bool inheritOnlyAlpha = false; // trueならアルファ値のみ継承
    public bool inheritGrayScale = false; // 追加機能：参照先の色のグレイスケールを設定先のグレイスケールに乗算する

    private Transform _myTransform;
    private List<ChildWidget> _children;
    private bool _updateColor;
    
    public Transform cachedTransform {
        get {
            if( _myTransform == null ) _myTransform = transform;
            return _myTransform;
        }
    }
    
    private Color _lastTargetCol;
        
    // Use this for initialization
    void OnEnable() {
        // Without a target OnEnable does nothing and leaves the component enabled; Update then
        // returns early each frame.
        if( target == null ) return;
        int ch = cachedTransform.childCount;
        _updateColor = false;
        if( ch == 0 ) {
            enabled = false;
        } else {
            // The list is reused; OnDisable empties it, so each OnEnable (including
            // ForceUpdateColor) collects the children afresh.
            if( _children == null ) _children = new List<ChildWidget>( ch );
            for( int i = 0; i < ch; ++i ) {
                AddChild( cachedTransform.GetChild( i ) );
            }
            _updateColor = true;
            enabled = true;
            // Recorded before the forced update so later Updates skip until the target's color
            // moves.
            _lastTargetCol = target.color;
            UpdateColor( true );
        }
    }
    
    void OnDisable() {
        // Guards a disable that comes before any OnEnable got past the target check.
        if(_children == null) return;
        for (int i = 0; i < _children.Count; ++i)
        {
            ChildWidget child = _children[i];

            if (child._widget != null)
            {
                // A widget destroyed since collection compares equal to null under Unity's
                // equality and is skipped.
                child._widget.color = child._defaultCol;
            }            
            if (child._label != null)
            {
                child._label.effectColor = child._labelCol;
            }
        }
        _children.Clear();
    }

    // Update is called once per frame
    void Update() {
        // While the target is disabled _lastTargetCol is not updated, so a change made in that
        // time is applied on the first Update after the target is enabled again.
        if( _updateColor == false || target == null || !target.enabled || _children == null ) return;

        UpdateColor( false );
        
        _lastTargetCol = target.color;
    }

    public void ForceUpdateColor()
    {
        OnDisable();
        OnEnable();
    }

	private void UpdateColor( bool force ) {
        // force bypasses the change check, which OnEnable needs to apply the color right after
        // collecting.
        if( force == false && target.color == _lastTargetCol ) return;
        for( int i = 0; i < _children.Count; ++i ) {
            ChildWidget child = _children[ i ];
            // Disabled children keep their current color and catch up only on a later change or a
            // forced update.
            if( child._widget == null || child._widget.enabled == false ) continue;

            if( inheritOnlyAlpha ) {
                child._widget.alpha = target.alpha;
            } else {
                // Grayscale mode scales the child's saved color instead of replacing it: saved (1,
                // 0.5, 0, 1) with target grayscale 0.5 gives (0.5, 0.25, 0, 1); alpha stays from
                // the saved color, and label effect colors are scaled the same way.
                if( inheritGrayScale ) {
                    float grayScale = target.color.grayscale;
                    Color color = child._defaultCol;
                    color.r *= grayScale;
                    color.g *= grayScale;
                    color.b *= grayScale;
                    child._widget.color = color;
                    if( child._label != null ) {
                        color = child._labelCol;
                        color.r *= grayScale;
                        color.g *= grayScale;
                        color.b *= grayScale;
                        child._label.effectColor = color;
                    }
                } else {
                    // The whole target color, alpha included, replaces the child color; label
                    // effect colors stay as they are.
                    child._widget.color = target.color;
                }
            }
        }
    }
    
    private void AddChild( Transform child ) {
        UIWidget widget = child.GetComponent<UIWidget>();
        // The target is excluded so that, if it sits inside this hierarchy, it is not recolored
        // from itself.
        if( widget != null && widget != target )
            _children.Add( new ChildWidget( widget, widget.color ) );

        int ch = child.childCount;
        for( int i = 0; i < ch; ++i )
            AddChild( child.GetChild( i ) ); // 下の階層を調べる。
    }

}
