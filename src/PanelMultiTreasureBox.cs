/*
 * Animates one treasure box and its items. Initialize stores the items and picks the box animation
 * from the first item's treasure type. Update then runs a timed sequence: after 1 s the box is
 * shown and opened, after a further 0.5 s each item is spawned and tweened out along an arc, and
 * after 2 s more the item container is tweened up. When that tween ends, OnFinishedUp sends
 * OnTreasureBoxEnd to the owner. Every SetSequence resets _sequenseTime, which Update increases by
 * deltaTime at the start of each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelMultiTreasureBox : MonoBehaviour
{
	private enum Sequense {
		None = 0,
		Start,
		Open,
		CreateItems,
		Wait,
		Up,
		End,
		Max
	}
	private static float			HEIGHT_DIFF = 10f;
	private static float			WIDTH_DIFF = 50f;

	public GameObject _nullTreasureItem;
	public GameObject _nullBox;
	public Animation _animation;
	/// <summary>
	/// Stays empty until Initialize picks a "TreasurBoxNN" clip.
	/// </summary>
	private string _animName;
	
	private bool _isSound;

	private GameObject				_ownerObject;

	private List<ItemDetail> 		_itemList;
	
	private List<TreasureItemListItem> _treasureItemListItems;
	
	private int						_itemNum;

	private int						_boxNum;
	
	private Sequense				_seq;
	private float					_sequenseTime;
	
	private void SetSequence( Sequense seq )
	{
		_seq = seq;
		_sequenseTime = 0.0f;
	}
	
	public void Awake()
	{
		_nullBox.SetActive( false );
		_animName = string.Empty;
	}
	
	// Update is called once per frame
	void Update ()
	{
		_sequenseTime += Time.deltaTime;

		switch ( _seq )
		{
		case Sequense.None:
			break;
		case Sequense.Start:
			if ( _sequenseTime > 1.0f )
			{
				SetSequence( Sequense.Open );
			}
			break;
		case Sequense.Open:
			// This is always true on the frame after entering Open, because deltaTime is added
			// first, so the box opens one frame after the 1 s wait.
			if ( _sequenseTime > 0.0f )
			{
				_nullBox.SetActive( true );
				_animation.Play( _animName );
				if ( _isSound )
				{
					SoundManager.GetSePlayer().PlaySE( "SE_TAKARA_OPEN" );
					SoundManager.GetSePlayer().PlaySE( "SE_HOUSHU_OPEN_01" );
				}
				SetSequence( Sequense.CreateItems );
			}
			break;
		case Sequense.CreateItems:
			if ( _sequenseTime > 0.5f )
			{
				for ( int i = 0; i < _itemList.Count; i++ )
				{
					CreateTreasureItem( _itemList[ i ], i );
				}
				SetSequence( Sequense.Wait );
			}
			break;
		case Sequense.Wait:
			if ( _sequenseTime > 2.0f )
			{
				SetSequence( Sequense.Up );
			}
			break;
		case Sequense.Up:
			{
				Vector3 pos = _nullTreasureItem.transform.localPosition;
				// Moves the whole item container 480 units up over 0.5 s with a bounce.
				pos.y += 480.0f;
				
	            TweenPosition tweener = _nullTreasureItem.gameObject.AddComponent<TweenPosition>();
				tweener.from = _nullTreasureItem.transform.localPosition;
				tweener.to = pos;
				tweener.duration = 0.5f;
				tweener.method = UITweener.Method.BounceIn;
	            tweener.Play( true );
	            tweener.eventReceiver = this.gameObject;
	            // NGUI sends this message name to eventReceiver when the tween ends, which calls
	            // OnFinishedUp.
	            tweener.callWhenFinished = "OnFinishedUp";
				
				SetSequence( Sequense.End );
			}
			break;
			
		case Sequense.End:
			break;
			
		case Sequense.Max:
		default:
			break;
		}
	}
	
	public void Initialize( GameObject owner, List<ItemDetail> itemList, int boxNum, bool isSound )
	{
		_ownerObject = owner;
		
		_boxNum = boxNum;
		_isSound = isSound;
		
		if ( _treasureItemListItems == null )
		{
			_treasureItemListItems = new List<TreasureItemListItem>();
		}

		// An empty list returns before the sequence starts, so the box stays in None and never
		// reports completion.
		if ( itemList.Count == 0 )
		{
			return;
		}
		_itemList = itemList;
		ItemDetail item = itemList[ 0 ];
		// The treasure value minus one is clamped to 0..2 and formatted with two digits. For
		// example, a value of 3 gives "TreasurBox02", and 0 gives "TreasurBox00".
		int index = Mathf.Min( 2, Mathf.Max( 0, ( (int)item.treasure - 1 ) ) );
		_animName = string.Format( "TreasurBox{0:D2}", index );
		_itemNum = itemList.Count;
		SetTreasureBox( false );

		SetSequence( Sequense.Start );
	}

	private void SetTreasureBox( bool isOpen )
	{
		return;
	}
	
	private void CreateTreasureItem( ItemDetail item, int index)
	{
		GameObject prefab = null;
		GameObject go = null;
		if ( prefab == null )
		{
			prefab = Resources.Load<GameObject>( "2D/Prefab/Common/TreasureItemListItem" );
		}
		go = NGUITools.AddChild( _nullTreasureItem , prefab );
		TreasureItemListItem treasureItemListItem = go.GetComponent<TreasureItemListItem>();
		treasureItemListItem.Initialize( gameObject, item, true );
		// Depth 10 + index draws later items above earlier ones.
		treasureItemListItem.SetDepth( 10 + index );
		_treasureItemListItems.Add( treasureItemListItem );
		
		Vector3 from = new Vector3( 0.0f, 0.0f, 0.0f );
		Vector3 to = new Vector3( 0.0f, 0.0f, 0.0f );
		
		// Items are spaced evenly across the circle's diameter and lifted onto its upper arc. For
		// example, 4 items with 2 boxes give radius 150 and spacing 75, so x is -112.5, -37.5,
		// 37.5 and 112.5, and y is about 99 at the ends and 145 in the middle. A single box uses
		// radius 400 with y halved for a flatter arc.
		float hosuu = ( _itemNum - 1 ) / 2.0f;
		float radius = ( _boxNum == 1 ) ? 400.0f : 150.0f;
		float spanRange = radius * 2 / _itemNum;
		float x = index * spanRange - ( hosuu * spanRange );
		// x stays within ±(radius − spacing/2), so Acos always gets a value between -1 and 1.
		float angle = Mathf.Acos( x / radius );
		float y = ( radius * Mathf.Sin( angle ) ) / ( ( _boxNum == 1 ) ? 2.0f : 1.0f );
		
		TweenPosition tweener = treasureItemListItem.gameObject.AddComponent<TweenPosition>();
		tweener.from = from;
		tweener.to = to;
		tweener.to.x = tweener.to.x + x;
		tweener.to.y = tweener.to.y + y;
		tweener.duration = 1.0f;
		tweener.method = UITweener.Method.EaseInOut;
		tweener.Play( true );
		tweener.eventReceiver = treasureItemListItem.gameObject;
		// Each item is sent OnTreasureBoxFinished when its move ends.
		tweener.callWhenFinished = "OnTreasureBoxFinished";
		
		// Items grow from zero scale over the same second as their move.
		TweenScale tweenerS = treasureItemListItem.gameObject.AddComponent<TweenScale>();
		tweenerS.from = new Vector3( 0.0f, 0.0f, 0.0f );
		tweenerS.to = new Vector3( 1.0f, 1.0f, 1.0f );
		tweenerS.duration = 1.0f;
		tweenerS.method = UITweener.Method.EaseInOut;
		tweenerS.Play( true );
	}
	
	public void OnFinishedUp()
	{
		SetSequence( Sequense.End );
		// The owner's OnTreasureBoxEnd moves it to the item list.
		_ownerObject.SendMessage( "OnTreasureBoxEnd" );
	}
}
