/*
 * Draws one marker on a point gauge. The marker is the start marker (no == -1), the last reward,
 * or a middle reward, and Initialize shows only the matching child group. SetRewardIcon and
 * SetRewardPoint then fill that group using the stored _posType. SetGet and SetBright change only
 * middle and last markers; a start marker ignores them. _no doubles as a draw-depth offset so
 * markers further along stack on top.
 */
using UnityEngine;

public class UzuRewardPoint : MonoBehaviour
{
    /////////////////////////////////////

    // =このクラスのみが列挙型の値を使用するので、ここに集約=

    private enum PosType
    {
        Start ,
        Middle ,
        Last ,
    }

	[Header( "[Start Position]" )]
	[SerializeField]
	private GameObject _startReward;
	[SerializeField]
	private UILabel _startPtLabel;
    
    [Header( "[Middle Reward]" )]
	[SerializeField]
	private GameObject _middleReward;
    [SerializeField]
    private UILabel _middlePtLabel;
	[SerializeField]
	private CommonItemIcon _middleItemIcon;
	[SerializeField]
	private UILabel _middleGet;
	[SerializeField]
	private UILabel _middleItemNum;

    [Header( "[Last Reward]" )]
	[SerializeField]
	private GameObject _lastReward;
    [SerializeField]
    private UILabel _lastPtLabel;
	[SerializeField]
	private CommonItemIcon _lastItemIcon;
	[SerializeField]
	private UILabel _lastGet;
 	[SerializeField]
	private UILabel _lastItemNum;

        /////////////////////////////////////

        private int _no;  // 0開始なので、ポイントのインデックスはこれで分かる
	private int _point;
	private CardResourceManager _resourceManager;

	/// <summary>
	/// Chosen once per Initialize. Every other method branches on it.
	/// </summary>
	PosType _posType = PosType.Start;

    public int No { get { return _no; } }
    public int Point { get { return _point; } }

	/// <summary>
	/// Start-marker shortcut: no = -1 with a zero point, so the label shows "0pt".
	/// </summary>
	public void Initialize( CardResourceManager resourceManager )
	{
		Initialize( resourceManager, -1, false, TreasureKind.item, 0, 0, 0 );
	}
	
	public void Initialize( CardResourceManager resourceManager, int no, bool isLast, TreasureKind kind, int itemId, int num, int point )
	{
		_no = no;
		_point = point;
		_resourceManager = resourceManager;

		// 初期位置のポイントなら、no = -1 の特殊パターン。
		// それ以外ならポイントとして扱う
		if( no == -1 )
		{
			_posType = PosType.Start;

			_startReward.SetActive( true );
			_middleReward.SetActive( false );
			_lastReward.SetActive( false );
		}
		else if( isLast )
		{
            _posType = PosType.Last;

			_startReward.SetActive( false );
			_middleReward.SetActive( false );
			_lastReward.SetActive( true );
		}
		else
		{
            _posType = PosType.Middle;

			_startReward.SetActive( false );
			_middleReward.SetActive( true );
			_lastReward.SetActive( false );		
		}

		// 必要に応じて表示設定
		SetRewardIcon( kind, itemId, num );

		// 現在値の表示設定
		SetRewardPoint( point );
	}

	private void SetRewardIcon( TreasureKind kind, int itemId, int num )
	{
		switch( _posType )
		{
			case PosType.Start:
				break;
			case PosType.Middle:
				_middleItemIcon.Initialize( kind, itemId, _resourceManager, null );
				// Only item 34 shows a count label, which is squeezed to fit its line width.
				if( kind == TreasureKind.item && itemId == 34 )
				{
					_middleItemNum.cachedGameObject.SetActive( true );
					_middleItemNum.text = "×" + num;
					AdjustLabelFontSizeWide( _middleItemNum );
				}
				else
				{
					_middleItemNum.cachedGameObject.SetActive( false );
				}

				// 奥のポイントに隠れないようにしておく
				_middleItemIcon.SetDepth( _no );
				_middleItemNum.depth += _no;
				_middleGet.depth += _no;

				break;
			case PosType.Last:
				_lastItemIcon.Initialize( kind, itemId, _resourceManager, null );
				if( kind == TreasureKind.item && itemId == 34 )
				{
					_lastItemNum.cachedGameObject.SetActive( true );
					_lastItemNum.text = "×" + num;
					AdjustLabelFontSizeWide( _lastItemNum );
				}
				else
				{
					_lastItemNum.cachedGameObject.SetActive( false );
				}

				// 奥のポイントに隠れないようにしておく
				_lastItemIcon.SetDepth( _no );
				_lastItemNum.depth += _no;
				_lastGet.depth += _no;

				break;
		}
	}

	/// <summary>
	/// Shrinks only X scale to fit lineWidth. Example: width 100, printed 125 at scale.y 1 gives
	/// scale.x 0.8.
	/// </summary>
	private void AdjustLabelFontSizeWide( UILabel label )
	{
		int wide = label.lineWidth;
		Vector2 size = label.font.CalculatePrintedSize( label.text, true, UIFont.SymbolStyle.None );

		Vector3 scale = label.cachedTransform.localScale;
		float expect = scale.y * size.x;
		if( expect > wide )
		{
			scale.x = scale.y * ((float)wide / expect);
		}
		else
		{
			scale.x = scale.y;
		}

		label.cachedTransform.localScale = scale;
	}

	private void SetRewardPoint( int point )
	{
		// ポイント表示だけ限定して、マイナスは表示させない
		if( point < 0 )
		{
			// A negative value such as -5 is shown as "0pt". "N0" adds digit grouping with no
			// decimals.
			point = 0;
		}

		string ptText = point.ToString("N0") + "pt";

		switch( _posType )
		{
			case PosType.Start:
				_startPtLabel.text = ptText;
				break;
			case PosType.Middle:
				_middlePtLabel.text = ptText;
				break;
			case PosType.Last:
				_lastPtLabel.text = ptText;
				break;
		}
	}

	public void SetGet( bool enable, bool playSe )
	{
		GameObject go = null;
		switch( _posType )
		{
			case PosType.Start:
				break;
			case PosType.Middle:
				go = _middleGet.cachedGameObject;
				break;
			case PosType.Last:
				go = _lastGet.cachedGameObject;
				break;
		}

		if( go == null )
		{
			return;
		}

		// Leaving early when nothing changes means the sound plays only when the label actually
		// switches on.
		if( go.activeSelf == enable )
		{
			return;
		}

		go.SetActive( enable );
		
		// 取得表示になった場合はSEを鳴らす
		if( enable && playSe )
		{
			SoundManager.GetSePlayer().PlaySE("SE_REWARD_GAUGE_GET");
		}
	}

	/// <summary>
	/// Dims the icon and count to Color.gray when not bright; the get-label keeps its colour.
	/// </summary>
	public void SetBright( bool bright )
	{
		switch( _posType )
		{
			case PosType.Start:
				break;
			case PosType.Middle:
				_middleItemIcon.SetColor( bright ? Color.white : Color.gray );
				_middleItemNum.color = bright ? Color.white : Color.gray;
				break;
			case PosType.Last:
				_lastItemIcon.SetColor( bright ? Color.white : Color.gray );
				_lastItemNum.color = bright ? Color.white : Color.gray;
				break;
		}
	}

}
