/*
 * Coordinates the treasure reward presentation. Initialize reads the reward list, sorts the items
 * into buckets by treasure type, counts the non-empty buckets as boxes, and picks either the
 * normal path (boxes, then the item list) or the special path (the item list after an outside
 * fade). Update runs a sequence in which each Start state does its work once and then moves to a
 * Wait state. Wait states are left only through public callbacks: OnTreasureBoxEnd from a box,
 * FinishFade from the caller, and the item-list end callbacks. IsAnimationEnd reports when End is
 * reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelMultiTreasure : MonoBehaviour
{
	private enum Sequense {
		None = 0,
		TreasureBoxStart,
		TreasureBoxWait,
		ItemListNormalStart,
		ItemListNormalWait,
		ItemListSpecialInit,
		ItemListSpecialWaitFade,
		ItemListSpecialStart,
		ItemListSpecialWait,
		End,
		Max
	}

	public GameObject _nullPanelMultiTreasureBox;
	public GameObject _nullPanelTreasureItemList;

	public UITweener _tween;
	
	public GameObject _nullGet;
	
	private PanelTreasureItemList	_panelTreasureItemList;
	
	private PanelMultiTreasureBox	_panelMultiTreasureBox;
	
	private List<ItemDetail> 		_itemDetailList;
	/// <summary>
	/// Buckets indexed by treasure tier: 1 holds None and Normal, 2 holds Silver, and 3 holds Gold.
	/// Bucket 0 is never filled.
	/// </summary>
	private List<ItemDetail>[]		_itemDetailList_Type;
	private int						_treasureBoxNum;

	private Sequense				_seq;
	private float 					_sequenseTime;

	/// <summary>
	/// Boxes are laid out across a 960-unit width centred on x = 0.
	/// </summary>
	private static float			SCREEN_WIDTH = 960f;
	private static float			BOX_OFFSET = 70f;

	private void SetSequence( Sequense seq )
	{
		_seq = seq;
		_sequenseTime = 0.0f;
	}

	public bool IsAnimationEnd()
	{
		if ( _seq < Sequense.End )
		{
			return false;
		}
		
		return true;
	}

	public bool IsTextureReady()
	{
		// Unity's bool conversion is false before any list exists, so the texture counts as ready
		// until a list is created.
		if ( _panelTreasureItemList )
		{
			return _panelTreasureItemList.isTexutureReady();
		}
	
		return true;
	}
	
	/// <summary>
	/// Moves the special path out of ItemListSpecialWaitFade.
	/// </summary>
	public void FinishFade()
	{
		SetSequence( Sequense.ItemListSpecialStart );
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void Initialize( bool isSpecial )
	{
		_itemDetailList = DataManager.reward.GetList();
		
		_itemDetailList_Type = new List<ItemDetail>[ 4 ];
		for ( int i = 0; i < 4; ++i )
		{
			_itemDetailList_Type[ i ] = new List<ItemDetail>();
		}
		
		for ( int i = 0; i < _itemDetailList.Count; ++i )
		{
			ItemDetail item = _itemDetailList[ i ];
			// Treasure types other than these four are left out of every bucket but stay in
			// _itemDetailList for the item list.
			switch ( item.treasure )
			{
			case TreasureType.None:
			case TreasureType.Normal:
				_itemDetailList_Type[ 1 ].Add( item );
				break;
			case TreasureType.Silver:
				_itemDetailList_Type[ 2 ].Add( item );
				break;
			case TreasureType.Gold:
				_itemDetailList_Type[ 3 ].Add( item );
				break;
			}
		}
		
		_treasureBoxNum = 0;
		// Since bucket 0 stays empty, the count ranges from 0 to 3.
		for ( int i = 0; i < 4; ++i )
		{
			if ( _itemDetailList_Type[ i ].Count > 0 )
			{
				++_treasureBoxNum;
			}
		}
		
		if ( isSpecial )
		{
			SetSequence( Sequense.ItemListSpecialInit );
			_nullGet.SetActive( false );
		}
		else
		{
			SetSequence( Sequense.TreasureBoxStart );
			_nullGet.SetActive( true );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch ( _seq )
		{
		case Sequense.None:
			break;
			
			
		case Sequense.TreasureBoxStart:
			// With three boxes the order is normal, gold, silver, which puts gold at index 1, the
			// middle box that CreateMultiTreasureBox raises.
			if ( _treasureBoxNum == 3 )
			{
				CreateMultiTreasureBox( 0, _itemDetailList_Type[ 1 ] );
				CreateMultiTreasureBox( 1, _itemDetailList_Type[ 3 ] );
				CreateMultiTreasureBox( 2, _itemDetailList_Type[ 2 ] );
			}
			else
			{
				int index = 0;
				for ( int i = 0; i < 4; ++i )
				{
					if ( _itemDetailList_Type[ i ].Count > 0 )
					{
						// Otherwise the non-empty buckets get consecutive indexes in tier order.
						CreateMultiTreasureBox( index++, _itemDetailList_Type[ i ] );
					}
				}
			}
			
			_tween.Play( true );
			SetSequence( Sequense.TreasureBoxWait );
			break;
			
		case Sequense.TreasureBoxWait:
			break;
			
			
		case Sequense.ItemListNormalStart:
			CreateTreasureItemList( false );
			
			// The tween played forward for the boxes is played back with no delay once the list
			// appears.
			_tween.delay = 0.0f;
			_tween.Play( false );
			SetSequence( Sequense.ItemListNormalWait );
			break;

		case Sequense.ItemListNormalWait:
			break;
			
		case Sequense.ItemListSpecialInit:
			CreateTreasureItemList( true );
			SetSequence( Sequense.ItemListSpecialWaitFade );
			break;
			
		case Sequense.ItemListSpecialWaitFade:
			break;
			
		case Sequense.ItemListSpecialStart:
			_panelTreasureItemList.FinishFade();
			SetSequence( Sequense.ItemListSpecialWait );
			break;
			
		case Sequense.ItemListSpecialWait:
			break;
			
		case Sequense.End:
			break;
			
		case Sequense.Max:
			break;
		}
	}
	
	private void CreateTreasureItemList( bool isSpecial )
	{
		GameObject prefab = null;
		GameObject go = null;
		if ( prefab == null )
		{
			prefab = Resources.Load( "2D/Prefab/Common/Panel_TreasureItemList" ) as GameObject;
		}
		go = NGUITools.AddChild( _nullPanelTreasureItemList , prefab );
		_panelTreasureItemList = go.GetComponent<PanelTreasureItemList>();
		// The owner gameObject is passed so the list can report back to this panel.
		_panelTreasureItemList.Initialize( gameObject, _itemDetailList, isSpecial );
	}
	
	private void CreateMultiTreasureBox( int index, List<ItemDetail> itemList )
	{
		GameObject prefab = null;
		GameObject go = null;
		if ( prefab == null )
		{
			prefab = Resources.Load( "2D/Prefab/Common/Panel_MultiTreasureBox" ) as GameObject;
		}
		go = NGUITools.AddChild( _nullPanelMultiTreasureBox , prefab );
		_panelMultiTreasureBox = go.GetComponent<PanelMultiTreasureBox>();
		// Only the box at index 0 plays the opening sounds, so they don't stack.
		_panelMultiTreasureBox.Initialize( gameObject, itemList, _treasureBoxNum, ( index == 0 ) ? true : false );
		
		Vector3 pos = _panelMultiTreasureBox.transform.localPosition;
		// Boxes are spaced evenly. With 3 boxes the spacing is 960/4 = 240, giving -240, 0 and
		// 240. With 2 boxes the spacing is 320, giving -160 and 160, which the ±50 below pushes
		// out to -210 and 210. A single box sits at 0.
		pos.x = SCREEN_WIDTH / ( _treasureBoxNum + 1 ) * ( index + 1 ) - SCREEN_WIDTH / 2.0f;
		if ( _treasureBoxNum == 3 )
		{
			// The middle of three boxes moves up 70 units and the two side boxes move down 70.
			pos.y = pos.y + BOX_OFFSET * ( index == 1 ? 1.0f : -1.0f );
		}
		else if ( _treasureBoxNum == 2 )
		{
			pos.x = pos.x + ( index == 0 ? -50.0f : 50.0f );
		}
		_panelMultiTreasureBox.transform.localPosition = pos;
	}

	public void OnTreasureBoxEnd()
	{
		// PanelMultiTreasureBox.OnFinishedUp sends this message to its owner.
		SetSequence( Sequense.ItemListNormalStart );
	}
	
	public void OnItemListNormalEnd()
	{
		SetSequence( Sequense.End );
	}
	
	public void OnItemListSpecialEnd()
	{
		SetSequence( Sequense.End );
	}	
}
