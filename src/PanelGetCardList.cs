/*
 * Builds a horizontally scrolled grid of obtained cards and slides the panel in and out with a
 * tween. CreateCardList wraps each CardInfo as a party member and instantiates one prefab per
 * member under the grid root. It records each item so clearListItems can destroy them later; items
 * are appended, not replaced. Item selections and the OK button are forwarded by SendMessage to
 * the parent object that CreateCardList stores, so that call must come first. isReady reports
 * false from BringIn or Dismiss until FinishTween runs.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using CardSortCondition = CardSortModal.SortCondition;

public class PanelGetCardList : MonoBehaviour
{
	public GameObject _panelCharaList;
	public UIGrid _listRoot;
	public Transform _scrollBorderLeft;
	public Transform _scrollBorderRight;
	public GameObject _nullSellItems;
	public TweenPosition _tweenPos;

	private CardResourceManager _resourceManager;
	private GameObject _parentObj;
	private List<CardListItem> _listItems;
	/// <summary>
	/// Starts true, so isReady reports ready before any tween has played.
	/// </summary>
	bool _isAnimationFinish = true;

	void Awake()
	{
		_resourceManager = gameObject.GetComponent< CardResourceManager >();
		_listItems = new List< CardListItem >();
	}

	public void CreateCardList( GameObject parentObj , List< CardInfo > getList )
	{
		_parentObj = parentObj;
		_resourceManager.UnloadResouces(0, false);
		List< PartyManager.MemberData > memberList = new List<PartyManager.MemberData>(getList.Count);
		foreach (var card in getList)
		{
			// Cards with type 0 become plain members and any other type is marked SP. The -1 is
			// passed the same way for every card.
			if(card.type == 0)
			{
				memberList.Add( new PartyManager.MemberData( card, PartyManager.CharacterType.None, -1 ) );
			}
			else
			{
				memberList.Add( new PartyManager.MemberData( card, PartyManager.CharacterType.SP, -1 ) );
			}
		}
		
		//引っ張る幅を出す。最初に座標決めてしまおう
		float scroll_min_x = _scrollBorderLeft.position.x;
		float scroll_max_x = _scrollBorderRight.position.x;

		GameObject itemObj = null;
		CardListItem item = null;
		GameObject root = _listRoot.gameObject;
		GameObject itemPrefab = Resources.Load( "2D/Prefab/Party/CardListItem" ) as GameObject;

		for(int i = 0 ; i < memberList.Count ; i++ )
		{
			itemObj = NGUITools.AddChild(root, itemPrefab);
			// The index is zero-padded to three digits, e.g. item 7 becomes CardListItem_007.
			itemObj.name = string.Format( "CardListItem_{0:D3}", i );
			item = itemObj.GetComponent< CardListItem >();
			item.Initialize( _resourceManager , gameObject , memberList[ i ] );
			item.SetCardTex();
			item.SetNewTag( memberList[i]._cardInfo.is_new );
			item.SetItemForSale( false , false );
			item.SetSupporterBtn( false );
			if(memberList[i]._cardInfo.notOwnedCard)
			{
				item.SetItemForPresentBox();
			}
			// List用のスクロール処理
			item.SetScrollBorder( scroll_min_x , scroll_max_x );
			_listItems.Add( item );
		}
		// item数の分だけ確保するため
		_listRoot.Reposition();
		// もろもろ初期化
		_panelCharaList.transform.localPosition = new Vector3( 0.0f , 0.0f , -2.0f );
		// The panel is reset to the origin at z -2, and repositionClipping is turned on for the
		// newly built content.
		var dragPanel = _panelCharaList.GetComponent< UIDraggablePanel >();
		dragPanel.repositionClipping = true;
	}

	void OnCardTap()
	{

	}

	/// <summary>
	/// Sends the tapped item's card info to the stored parent as a SetCharaInfoPanel message.
	/// </summary>
	void OnButtonSelect( CardListItem item )
	{
		//CharaInfoDialog親を通して送る
		_parentObj.SendMessage("SetCharaInfoPanel",item.GetCardInfo());
	}

	/// <summary>
	/// Destroys every item's GameObject, starts a fresh list and repositions the grid. When
	/// rebuilding, call this before CreateCardList, because CreateCardList only appends.
	/// </summary>
	public void clearListItems(){
		for(int i = 0 ; i < _listItems.Count ; i++ ){
			GameObject.DestroyObject(_listItems[i].cachedGameObject);
		}
		_listItems = null;
		_listItems = new List< CardListItem >();
		//データをクリアしたあとのRepositionはおかしくなる、一回Destroyの後に処理してあげる
		_listRoot.Reposition();
	}

	public void OnTapOK()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage( "ExitRewardSequence" );
	}

	private void FinishTween(){
		_isAnimationFinish = true;
		//トゥイーンが終わったら一回RepositionScrollBorderを呼ぶ、戻るときに
		_listRoot.Reposition();
	}

	public bool isReady(){
		return _isAnimationFinish;
	}

	public void BringIn()
	{
		//TweenPosition.Play(true)で再生、false で逆再生(つまり切るとき)
		_isAnimationFinish = false;
		_tweenPos.Play(true);
	}

	public void Dismiss()
	{
		_isAnimationFinish = false;
		_tweenPos.Play(false);
	}
}
