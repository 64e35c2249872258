/*
 * Shows a floating chain-count label. SetInfo places it, picks the number sprite and starts the
 * timer. Update then raises it ever faster and fades the logo and number together, and it destroys
 * the object once _dispTime has elapsed. While the battle is paused it does not move.
 */
using UnityEngine;

public class ChainInfo : MonoBehaviour {
    public UISprite     _numSprite;
    public UISprite     _logoSprite;
    public float        _dispTime;

    /// <summary>
    /// Indexed directly by chain count; slots 0 and 1 are never read because SetInfo rejects counts
    /// below 2.
    /// </summary>
    private static readonly string[] _numTex =
    {
        "",
        "",
        "btl_gui_num1_2",
        "btl_gui_num1_3",
        "btl_gui_num1_4",
        "btl_gui_num1_5",
        "btl_gui_num1_6",
        "btl_gui_num1_7",
        "btl_gui_num1_8",
    };

    private Transform _myTrans;
    private float   _posY;
    private float   _counter;

    //──────────────────────────────────────────────────
    public Transform cachedTransform
    {
        get
        {
            if ( _myTrans == null ) { _myTrans = transform; }
            return _myTrans;
        }
    }

    //------------------------------------------------------------------------
    //	処理
    //
    private void Awake()
    {
        _posY       = 0.0f;
        _counter    = 0.0f;
    }

    private void Update()
    {
        if( BattleManager.Get().IsPause() ) return;
      
        // _counter is 0 until SetInfo runs, so an unset label stays still.
        if( _counter > 0 )
        {
            // _posY is a per-frame step that grows each frame, so the climb speeds up.
            _posY += Time.deltaTime * 5.0f;
            cachedTransform.localPosition += new Vector3( 0, _posY, 0 );
            Color col = _logoSprite.color;
            // With _dispTime 1 and 0.3 s left, alpha is (0.3 + 0.2) / 1 = 0.5; the extra 0.2 keeps
            // it visible near the end.
            col.a = (_counter + 0.2f) / _dispTime;
            _logoSprite.color = col;
            _numSprite.color = col;

            _counter -= Time.deltaTime;
            if ( _counter <= 0 )
            {
                Destroy( gameObject );
                return;
            }
        }
    }

    //──────────────────────────────────────────────────
    //	chainInfo情報を設定する
    public void SetInfo( Vector3 pos, int chainNum )
    {
        if ( chainNum < 2 || chainNum > 8 )
        {
            DebugUtils.Assert(false, "ChainInfo.SetInfo => chainNum = " + chainNum );
            return;
        }

        cachedTransform.localPosition = pos;
        _numSprite.spriteName = _numTex[ chainNum ];
        _posY = 0.0f;
        _counter = _dispTime;
    }
}
