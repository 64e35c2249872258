/*
 * Shows one party as four main slots and two sub slots of CardListItem objects, each created once
 * under a fixed parent and reused on later rebuilds, with an empty-slot board that forwards taps
 * to the card item in that slot. InitPartyList must run first to supply the PartyManager and the
 * sequence object, and CreatePartyList then fills each slot from the manager's member lists. The
 * enabled and select state of each slot depends on conquest mode and on whether this party, or
 * another party holding the same card, is out on an expedition. Tap, lock, info and supporter
 * callbacks do nothing while _updatePanel is off; otherwise they record the target in PartyManager
 * and forward to the sequence object by SendMessage. The auto-party flow clears the party, fills
 * each slot with the first candidate that passes rarity, duplicate and cost checks, then adds
 * supporters, and it restores the saved members and shows a dialog when no main slot could be
 * filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// パーティリストの表示
public class PanelPartyList : MonoBehaviour {
    /// <summary>
    /// Passed to each card item in Initialize, and unloaded before every rebuild and before the
    /// supporter screen opens, so card textures have to be set again afterwards.
    /// </summary>
    public CardResourceManager _resourceManager;			// テクスチャリソースマネージャ

    /// <summary>
    /// Repositioned at the end of CreatePartyList, after the empty boards have been shown or
    /// hidden.
    /// </summary>
    public UITable _uiTable = null;							// UITable
    /// <summary>
    /// Opening plays this tween in reverse and closing plays it forward; TweenReceiverPartyList
    /// acts on the direction once the tween ends.
    /// </summary>
    public UITweener _tweenParty = null;					// ツイーン
    /// <summary>
    /// Parents for the card items: indices 0 to 3 hold the main slots and 4 to 5 the sub slots, so
    /// the array needs at least six entries.
    /// </summary>
    public GameObject[] _nullPartyItem = null;				// アイテムのNull(4+2)
    /// <summary>
    /// Boards shown in place of an empty slot, indexed like _nullPartyItem; each board's
    /// UIButtonMessage and UIButtonColor are switched on and off together with its slot.
    /// </summary>
    public GameObject[] _emptyBox = null;					// 未所持ボックス(4+2)
    /// <summary>
    /// Labels on the boards, indexed like _emptyBox; in an expedition party the text of an empty
    /// slot is changed so the slot reads as not selectable.
    /// </summary>
    public UILabel[] _emptyLabel = null;					// 未所持ボックス上のラベル

	/// <summary>
	/// Moved back to its origin by ResetListPositon after each rebuild; DisableScrollList turns
	/// dragging on and off.
	/// </summary>
	public UIDraggablePanel _dragPanel = null;				// 一覧部分のドラッグ
	/// <summary>
	/// Shown disabled when the current party is already the main party, shown enabled when another
	/// party has members, and hidden in conquest mode.
	/// </summary>
	public UIButton _btnSetMainParty = null;				// メインパーティ設定へ移動ボタン
	/// <summary>
	/// Shown only while the button offers to make the current party the main party.
	/// </summary>
	public GameObject _mainBtnAnim = null;					// メインパーティへの移動ボタンアニメ
	/// <summary>
	/// Its sprite name switches between _spriteSetMain and _spriteMainParty to match the button
	/// state.
	/// </summary>
	public UISprite _btnSprite = null;						// ボタン書き換え用スプライト
    /// <summary>
    /// Parent for both the auto-party panel and the common dialog, which are created on first use.
    /// </summary>
    public GameObject _nullAutoParty = null;				// アイテムのNull
    /// <summary>
    /// Enabled on every rebuild and switched off in conquest mode when the current party is on an
    /// expedition.
    /// </summary>
    public UIButton _btnAutoParty = null;					// オートパーティボタン
    /// <summary>
    /// Created on the first BringAutoParty call and kept afterwards, so the panel is built at most
    /// once.
    /// </summary>
    PanelAutoParty _panelAutoParty = null;                  // オートバパーティパネル
    /// <summary>
    /// Filter last confirmed in the auto-party panel. It stays null until the first ExecAutoParty,
    /// and it is passed back to the panel so the next opening shows the same choice.
    /// </summary>
    List<int> _curFilter = null;
    /// <summary>
    /// Receives every SendMessage call from this panel: member change, card info, lock, supporter
    /// selection and cost updates.
    /// </summary>
    GameObject _seqObj = null;								// シーケンスオブジェクト
    PartyManager _partyManager = null;						// パーティマネージャ
    /// <summary>
    /// Grows to four items on the first CreatePartyList and is reused afterwards; list index i is
    /// always main slot i.
    /// </summary>
    List<CardListItem> _listItemsMain = null;               // クエスト挑戦リストのアイテムクラス(4)
    /// <summary>
    /// Grows to two items on the first CreatePartyList; list index i is sub slot i, which is slot
    /// 4+i in the shared arrays.
    /// </summary>
    List<CardListItem> _listItemsSub = null;                // クエスト挑戦リストのアイテムクラス(2)

    /// <summary>
    /// Set only by CreatePartyList. Most other methods act on this party, so they refer to the
    /// party that was built last.
    /// </summary>
    int _curPartyIdx = 0;									// パーティインデックス

	/// <summary>
	/// Gate for the tap callbacks. BringIn and SetUpdateState set it, Dismiss clears it, and Hide
	/// sets it to the opposite of its argument.
	/// </summary>
	bool _updatePanel = false;								// 更新フラグ
	/// <summary>
	/// Read once in InitPartyList and applied to every item's supporter button; a change in
	/// availability after that is not picked up here.
	/// </summary>
	bool _isSupporterOpen = false;							// サポーターを開放しているか

    /// <summary>
    /// Created by CreateCommonDialog on first use and set back to null when its OK button closes
    /// it.
    /// </summary>
    private PanelCommonDialog _commonDialog = null;         // エラーダイアログ
    
	// メインパーティ選択
	readonly string _spriteSetMain = "main_gui_ButtonParty_01";
	
	/// <summary>
	/// _spriteSetMain is used while the button can make the current party main, and
	/// _spriteMainParty while the current party already is main and the button is disabled.
	/// </summary>
	readonly string _spriteMainParty = "main_gui_ButtonParty_02";

    // オートパーティ判定用
    public bool IsAutoParty( )
    {
        // True from the first time the auto-party panel is created, even while the panel is
        // closed.
        return (_panelAutoParty != null);
    }

	/// <summary>
	/// Clears the manager and both flags before any setup call; _mainBtnAnim has to be assigned
	/// beforehand because it is deactivated here.
	/// </summary>
	void Awake()
	{
		// 初期化
        _partyManager = null;		// パーティマネージャ
        _updatePanel = false;		// 更新フラグ
		_isSupporterOpen = false;
		_mainBtnAnim.SetActive(false);
	}
	
	// パーティリストの初期化
	public void InitPartyList( GameObject sequenceObj, PartyManager partyManager )
    {
        // 各データ設定
        _partyManager = partyManager;				// パーティマネージャ
        // Must run before CreatePartyList, which adds to these lists. A second call swaps in empty
        // lists, so the next rebuild adds new items under the same parents.
        _seqObj = sequenceObj;						// シーケンスオブジェクト
        _listItemsMain = new List<CardListItem>();	// キャラクターリストクラス(4)
        _listItemsSub = new List<CardListItem>();	// キャラクターリストクラス(2)
		// Supporter availability is cached once here and not read again by the rebuild methods.
		_isSupporterOpen = PartyManager.IsSupporterSkillOpen();
    }
	
	// パーティリストの作成
	public void CreatePartyList( int partyIdx )
    {
        // ロード済みリソースをクリーンアップ
        _resourceManager.UnloadResouces(0, false);

        // 表示更新
        _tweenParty.gameObject.SetActive( true );

        // 現在のパーティインデックス設定
        _curPartyIdx = partyIdx;

        // パーティ編成リスト情報取得
        List<PartyManager.MemberData> memberCard = null;
        List<PartyManager.MemberData> memberSub = null;

        // Either list may be null; the counts below then stay 0, so every slot of that group is
        // built as an empty slot.
        memberCard = _partyManager.GetPartyMember( partyIdx );  // メイン4人
        memberSub = _partyManager.GetSubMember( partyIdx );     // サブ2人

        // メンバー数取得
        int memberCardNum = 0;
        int memberSubNum = 0;

        // メイン
        if ( memberCard != null )
        {
            memberCardNum = memberCard.Count;
        }

        // サブ
        if ( memberSub != null )
        {
            // Members past the fourth main or second sub are not shown, because the loops below
            // are fixed at 4 and 2 passes.
            memberSubNum = memberSub.Count;
        }

        // メインパーティか
        bool isMain = _partyManager.MainPartyIdx == partyIdx && !SeqParty._isConquestParty ? true : false;

        // 通常パーティ
        GameObject obj = null;
        // isMain, computed just above, is true only for the main party outside conquest mode, and
        // it is passed to SetPartyTag for every slot.
        CardListItem cardItem = null;
        PartyManager.MemberData memberData = null;
        UIButtonMessage btnMessage = null;
		UIButtonColor btnColor = null;
       
		// The prefab is loaded at most once per call, and only when some slot still needs a new
		// item; rebuilds that reuse every item never load it.
		GameObject prefCardItem = null;
		
        // Main slots 0 to 3 use _emptyBox, _emptyLabel and _nullPartyItem indices 0 to 3. Sub
        // slots below use the same arrays offset by 4.
        for (int i = 0; i < 4; i++)
        {
            // メンバーが居るかどうか
            if (i < memberCardNum)
            {
                // 所持カードのデータ
                memberData = memberCard[i];

                // The label is reset on every pass because the expedition branch below may have
                // changed it on an earlier rebuild.
                _emptyLabel[i].text = "選択する";
                // An occupied slot hides its board so the card item is what the player touches.
                _emptyBox[i].SetActive(false);
            }
            else
            {
                // 未所持耕納
                memberData = new PartyManager.MemberData(null, PartyManager.CharacterType.Party, -1);

                _emptyLabel[i].text = "選択する";
                // The placeholder has a null card and supporter index -1, and the board over it is
                // shown, so the slot reads as empty.
                _emptyBox[i].SetActive(true);
            }

            // リストの作成
            if (i >= _listItemsMain.Count)
            {
				 if(prefCardItem == null)
				 {
					// Loaded from the Resources folder by path; a missing prefab gives null here.
					prefCardItem = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				 }
				 
                // 生成
                obj = NGUITools.AddChild( _nullPartyItem[i], prefCardItem );
                // The slot number in the name tells the items apart in the hierarchy.
                obj.name = "CardListItem_Main_" + i;

                // カードアイテムに情報を入れる
                cardItem = obj.GetComponent<CardListItem>();
                // Items are added in slot order, so list index i matches slot i on later calls.
                _listItemsMain.Add( cardItem );

                // Only a new item is fully initialized; later rebuilds reach the else branch and
                // only swap its card data.
                cardItem.Initialize( _resourceManager, gameObject, memberData, true );
            }
            else
            {
                cardItem = _listItemsMain[i];
                // Reuse keeps the game object and swaps in the new member or placeholder.
                cardItem.SetCardInfo( memberData, true );
            }

            // パーティ編成タグ切り替え
            cardItem.SetPartyTag( PartyManager.CharacterType.Party, i, isMain );

            // ロック状態にして表示
            cardItem.SetLockState( true );

            // 所持しない場合のボタンの有効状態
            btnMessage = _emptyBox[i].GetComponent<UIButtonMessage>();
            // Re-enabled each pass because the expedition branch below may have disabled it.
            btnMessage.enabled = true;
            // Tapping the empty-slot board forwards the message to the card item in the same slot.
            btnMessage.target = cardItem.cachedGameObject;

		 
			btnColor = _emptyBox[i].GetComponent<UIButtonColor>();
			// Re-enabled for the same reason as the message above; the two are switched together
			// in every branch.
			btnColor.enabled = true;

            // 売却が許可されていない場合は無効なアイテムとして
            // グレーアウトにして表示する
            cardItem.SetItemForSale( false, false );
			// Supporter button follows the cached flag; an expedition party overrides it below.
			cardItem.SetSupporterBtn( _isSupporterOpen );

            // コライダーを有効にして常時選択状態
            cardItem.EnableCollider( true );

            // スクロールバーの設定
            cardItem.SetScrollBorder( 0.0f, 0.0f );
            // Default enabled state. The conquest branch below may turn these off again.
            cardItem.enabled = true;
            // The item's own button message is the tap target when the slot is occupied.
            cardItem.GetComponent<UIButtonMessage>().enabled = true;

            // 有効状態
			_btnAutoParty.isEnabled = true;

            // 探索
            if ( SeqParty._isConquestParty )
            {
                // 有効状態設定
				_btnAutoParty.isEnabled = !DataManager.conquest.isExpeditionParty( _curPartyIdx );

                // 探索編成中のパーティか
                if ( DataManager.conquest.isExpeditionParty( _curPartyIdx ) )
                {
                    // 位置情報設定
                    if ( i < memberCardNum )
                    {
                        // A member of a party on an expedition is marked as sortied with a message
                        // and cannot be tapped, though its supporter button is set differently
                        // below.
                        cardItem.SetSelectState( CardSelectState.SelectState.SameCharacter, "出撃中です" );

                        UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        // Disabling the item's message stops the tap from reaching OnCardTap.
                        btn.enabled = false;
                        // サポーターボタン有効化
                        cardItem.SetSupporterBtn( true, false );
                    }
                    else    // 選択不可
                    {
                        // 選択状態
                        _emptyLabel[i].text = "選択不可";

                        // 未所持板コライダー無効
                        btnMessage.enabled = false;
                        // With board message and color both off, the empty slot shows no press
                        // feedback and sends nothing.
                        btnColor.enabled = false;

                        UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        // The hidden item under the board is disabled too, so nothing in the slot
                        // reacts.
                        btn.enabled = false;
                    }

                    // コライダー無効
                    cardItem.enabled = false;
                }
                else    // 探索外パーティ
                {
                    // 該当キャラがメンバーにいる場合は、選択扱い
                    if ( (i < memberCardNum && memberData._cardInfo != null &&
                        (_partyManager.IsExistInOtherParty( memberData._cardInfo.ID, _curPartyIdx ) ||
                         _partyManager.IsExistInOtherPartySupporter( _curPartyIdx, memberData._cardInfo.ID ) ) ) ||
                         ( _partyManager.IsExistInOtherParty( memberData._supporterCharaId, _curPartyIdx ) ||
                           _partyManager.IsExistInOtherPartySupporter( _curPartyIdx, memberData._supporterCharaId ) ) )
                    {
                        // 探索編成中のキャラがいないかどうか
                        bool existCharaExped = false;
                        // When a member is in another party, the code checks whether any party
                        // holding the card or its supporter, as member or as supporter, is out on
                        // an expedition.
                        int[] existParty = _partyManager.getInPartyIdx( memberData._cardInfo.ID );
                        // getInPartyIdx returns the indexes of the parties holding the card as a
                        // member; the first one on an expedition ends the search, and each later
                        // check runs only while nothing has been found.
                        for (int c = 0; c < existParty.Length; c++)
                        {
                            if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                            {
                                existCharaExped = true;
                                break;
                            }
                        }

                        // スーパーターも含めて調べる
                        if ( !existCharaExped )
                        {
                            // Second check: parties where the same card is set as a supporter.
                            existParty = _partyManager.getInPartySupporterIdx( memberData._cardInfo.ID );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }

                        if ( !existCharaExped )
                        {
                            // Third check: parties holding this slot's supporter as a member.
                            existParty = _partyManager.getInPartyIdx( memberData._supporterCharaId );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }

                        if ( !existCharaExped )
                        {
                            // Fourth check: parties holding this slot's supporter as a supporter.
                            existParty = _partyManager.getInPartySupporterIdx( memberData._supporterCharaId );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }
                        
                        // 探索編成にいる
                        if ( existCharaExped )
                        {
                            // A card held by a party out on an expedition is marked, yet board and
                            // item stay tappable in this branch.
                            cardItem.SetSelectState( CardSelectState.SelectState.InExpeditionrParty, string.Empty );

                            // サポート情報
                            UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                            btn.enabled = true;
                            cardItem.SetSupporterBtn( _isSupporterOpen );

                            // 未所持板コライダー有効
                            btnMessage.enabled = true;
                            btnColor.enabled = true;

                            // コライダー有効
                            cardItem.enabled = true;
                        }
                        else
                        {
                            // Found only in parties at rest, so the slot is shown with no mark and
                            // stays selectable.
                            cardItem.SetSelectState( CardSelectState.SelectState.None );

                            // サポート情報
                            UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                            btn.enabled = true;
                            cardItem.SetSupporterBtn( _isSupporterOpen );

                            // 未所持板コライダー有効
                            btnMessage.enabled = true;
                            btnColor.enabled = true;

                            // コライダー有効
                            cardItem.enabled = true;

                            // 選択状態
                            _emptyLabel[i].text = "選択する";
                        }
                    }
                    else    // メンバー外
                    {
                        // Neither the card nor its supporter is in another party, so the slot is
                        // shown plainly and stays selectable.
                        cardItem.SetSelectState( CardSelectState.SelectState.None );

                        // サポート情報
                        UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        btn.enabled = true;
                        cardItem.SetSupporterBtn( _isSupporterOpen );

                        // 未所持板コライダー有効
                        btnMessage.enabled = true;
						btnColor.enabled = true;
						
                        // コライダー有効
                        cardItem.enabled = true;

                        // 選択状態
                        _emptyLabel[i].text = "選択する";
                    }
                }
            }
        }

        // サブパーティ
        int type = 4;

        // The sub loop repeats the main loop's steps with indices offset by type. In the
        // other-party test only the card itself is checked, not its supporter, and the auto-party
        // button is not touched here.
        for (int i = 0; i < 2; i++)
        {
            // メンバーが居るかどうか
            if (i < memberSubNum)
            {
                // 所持カードのデータ
                memberData = memberSub[i];
                // An occupied sub slot hides its board at slot 4+i.
                _emptyBox[i+type].SetActive(false);
            }
            else
            {
                // 未所持板
                memberData = new PartyManager.MemberData(null, PartyManager.CharacterType.Sub, -1);
               
                // Empty sub placeholder uses the Sub type with supporter index -1.
                _emptyBox[i + type].SetActive(true);
            }

            // リストの作成
            if (i >= _listItemsSub.Count)
            {
				if(prefCardItem == null)
				{
					// The prefab may already be loaded by the main loop in the same call.
					prefCardItem = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				}
				
                // 生成
                obj = NGUITools.AddChild(_nullPartyItem[i+type], prefCardItem);
                // Named by sub position 0 or 1, while it sits under parent 4+i.
                obj.name = "CardListItem_Sub_" + i;

                // カードアイテムに情報を入れる
                cardItem = obj.GetComponent<CardListItem>();
                // Added in order, so list index i is sub slot i.
                _listItemsSub.Add(cardItem);

                // Same setup as a new main item.
                cardItem.Initialize(_resourceManager, gameObject, memberData, true);
            }
            else
            {
                cardItem = _listItemsSub[i];
                // Reused item gets only the new member data.
                cardItem.SetCardInfo(memberData, true);
            }

            // パーティ編成タグ切り替え
            cardItem.SetPartyTag(PartyManager.CharacterType.Sub, i + type, isMain);

            // ロック状態にして表示
            cardItem.SetLockState(true);
            
            // 所持しない場合のボタンの有効状態
            btnMessage = _emptyBox[i+type].GetComponent<UIButtonMessage>();
            // Taps on the sub board are sent to the sub card item in the same slot.
            btnMessage.target = cardItem.cachedGameObject;
			
            btnColor = _emptyBox[i + type].GetComponent<UIButtonColor>();
			// Board color is enabled by default; the expedition branch may turn it off.
			btnColor.enabled = true;

            // 売却が許可されていない場合は無効なアイテムとして
            // グレーアウトにして表示する
            cardItem.SetItemForSale( false, false );
            // Supporter button follows the cached flag unless an expedition overrides it.
            cardItem.SetSupporterBtn( _isSupporterOpen );

            // コライダーを有効にして常時選択状態
            cardItem.EnableCollider( true );

            // スクロールバーの設定
            cardItem.SetScrollBorder( 0.0f, 0.0f );
            // Default enabled state, which the conquest branch can turn off.
            cardItem.enabled = true;
            // The item's own button message is enabled by default as well.
            cardItem.GetComponent<UIButtonMessage>().enabled = true;

            // 探索
            if ( SeqParty._isConquestParty )
            {
                // 探索編成中のパーティか
                if ( DataManager.conquest.isExpeditionParty( _curPartyIdx ) )
                {
                    // 位置情報設定
                    if ( i < memberSubNum )
                    {
                        // Same sortied marking as for main members of an expedition party.
                        cardItem.SetSelectState( CardSelectState.SelectState.SameCharacter, "出撃中です" );

                         UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        // The tap is stopped at the item, as in the main loop.
                        btn.enabled = false;
                        // サポーターボタン有効化
                        cardItem.SetSupporterBtn( true, false );
                    }
                    else    // 選択不可
                    {
                        // 選択状態
                        _emptyLabel[i + type].text = "選択不可";

                        // 未所持板コライダー無効
                        btnMessage.enabled = false;
                        // Empty sub slot of an expedition party: board message and color are both
                        // off.
                        btnColor.enabled = false;

                        UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        // The item under the board is disabled as well.
                        btn.enabled = false;
                    }

                    // コライダー無効
                    cardItem.enabled = false;
                }
                else
                {
                    // 該当キャラがメンバーにいる場合は、選択扱い
                    if ( i < memberSubNum && memberData._cardInfo != null &&
                         ( _partyManager.IsExistInOtherParty( memberData._cardInfo.ID, _curPartyIdx ) ||
                           _partyManager.IsExistInOtherPartySupporter( _curPartyIdx, memberData._cardInfo.ID ) ) )
                    {
                        bool existCharaExped = false;
                        // The same four lookups as in the main loop, in the same order, each run
                        // only while no expedition party has been found.
                        int[] existParty = _partyManager.getInPartyIdx( memberData._cardInfo.ID );
                        for (int c = 0; c < existParty.Length; c++)
                        {
                            if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                            {
                                existCharaExped = true;
                                break;
                            }
                        }

                        if ( !existCharaExped )
                        {
                            // Parties where the card is set as a supporter.
                            existParty = _partyManager.getInPartySupporterIdx( memberData._cardInfo.ID );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }

                        if ( !existCharaExped )
                        {
                            // Parties holding this slot's supporter as a member.
                            existParty = _partyManager.getInPartyIdx( memberData._supporterCharaId );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }

                        if ( !existCharaExped )
                        {
                            // Parties holding this slot's supporter as a supporter.
                            existParty = _partyManager.getInPartySupporterIdx( memberData._supporterCharaId );
                            for (int c = 0; c < existParty.Length; c++)
                            {
                                if ( DataManager.conquest.isExpeditionParty( existParty[c] ) )
                                {
                                    existCharaExped = true;
                                    break;
                                }
                            }
                        }

                        // 探索編成にいる
                        if ( existCharaExped )
                        {
                            // Marked as held by an expedition party, but still selectable.
                            cardItem.SetSelectState( CardSelectState.SelectState.InExpeditionrParty, string.Empty );

                            // サポート情報
                            UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                            btn.enabled = true;
                            cardItem.SetSupporterBtn( _isSupporterOpen );

                            // 未所持板コライダー有効
                            btnMessage.enabled = true;
                            btnColor.enabled = true;

                            // コライダー有効
                            cardItem.enabled = true;
                        }
                        else
                        {
                            // No expedition party holds it, so it is shown plainly.
                            cardItem.SetSelectState( CardSelectState.SelectState.None );

                            // サポート情報
                            UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                            btn.enabled = true;
                            cardItem.SetSupporterBtn( _isSupporterOpen );

                            // 未所持板コライダー有効
                            btnMessage.enabled = true;
                            btnColor.enabled = true;

                            // コライダー有効
                            cardItem.enabled = true;

                            // 選択状態
                            _emptyLabel[i + type].text = "選択する";
                        }
                    }
                    else
                    {
                        // Not in another party, or an empty slot: plain and selectable.
                        cardItem.SetSelectState( CardSelectState.SelectState.None );

                        // サポート情報
                        UIButtonMessage btn = cardItem.GetComponent<UIButtonMessage>();
                        btn.enabled = true;
                        cardItem.SetSupporterBtn( _isSupporterOpen );

                        // 未所持板コライダー有効
                        btnMessage.enabled = true;
						btnColor.enabled = true;

                        // コライダー有効
                        cardItem.enabled = true;

                        // 選択状態
                        _emptyLabel[i + type].text = "選択する";
                    }
                }
            }
        }

        // メインパーティ編成画面時には表示しない
		_mainBtnAnim.SetActive(false);
		
		// ドラッグを消す
		_dragPanel.DisableSpring();
		
        // UITable再配置
        _uiTable.Reposition();
		
		// リストポジションリセット
		ResetListPositon();
		
		// Card textures are reloaded because UnloadResouces at the start released them.
		SetAllCardTex(true);
    }
    
    // 所持情報を設定
    public void SetCardInfo(long cardIdx, int partyIdx)
    {
        // メインパーティか
        bool isMain = _partyManager.MainPartyIdx == partyIdx && !SeqParty._isConquestParty ? true : false;

        // Refreshes the one item whose card index equals cardIdx: main items are searched first
        // and sub items only if none match; with no match nothing changes. The member data is read
        // again for partyIdx, which need not be the party on screen.
        bool isExists = false;

        // 更新させるカードが、メインにあるかどうか
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            // Empty slots hold null card info and are skipped.
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                if ( _listItemsMain[i].GetCardInfo().idx == cardIdx )
                {
                    // Fresh member data, including any supporter change, comes from the manager
                    // for the given party.
                    PartyManager.MemberData member = _partyManager.GetMemberDataFromIndex( cardIdx, partyIdx );
                    _listItemsMain[i].SetCardInfo( member, true );
                    _listItemsMain[i].SetPartyTag(PartyManager.CharacterType.Party, i, isMain);
					_listItemsMain[i].SetLockState(true);
					_listItemsMain[i].SetItemForSale( false, false );
					_listItemsMain[i].SetSupporterBtn( _isSupporterOpen );
                    // Only the first matching item is updated; the flag also stops the sub search.
                    isExists = true;
                    break;
                }
            }
        }

        // なかった
        if ( !isExists )
        {
            // 情報再読み込み
            int type = 4;

            // Sub items are searched only when no main item matched.
            for (int i = 0; i < _listItemsSub.Count; i++)
            {
                if ( _listItemsSub[i].GetCardInfo() != null )
                {
                    if ( _listItemsSub[i].GetCardInfo().idx == cardIdx )
                    {
                        PartyManager.MemberData member = _partyManager.GetMemberDataFromIndex( cardIdx, partyIdx );
                        _listItemsSub[i].SetCardInfo( member, true );
                        // type follows i, increasing each pass, so sub item i gets tag position
                        // 4+i.
                        _listItemsSub[i].SetPartyTag(PartyManager.CharacterType.Sub, type, isMain);
						_listItemsSub[i].SetLockState(true);
						_listItemsSub[i].SetItemForSale( false, false );
						_listItemsSub[i].SetSupporterBtn( _isSupporterOpen );
                        isExists = true;
                        break;
                    }
                }
                type++;
            }
        }
    }
	
	// サポーター表示情報調整
	public void ResetSupporterBtn()
	{
		// パーティ編成リスト情報取得
        List<PartyManager.MemberData> memberCard = null;
        // Re-reads the current party from the manager and applies card data, tags, lock, sale and
        // supporter state to the existing items without rebuilding them or touching the boards.
        List<PartyManager.MemberData> memberSub = null;

        // Either list may be null; the items are then left with their old card data but still get
        // tags and states.
        memberCard = _partyManager.GetPartyMember( _curPartyIdx );  // メイン4人
        memberSub = _partyManager.GetSubMember( _curPartyIdx );     // サブ2人
		
		// メインパーティか
        bool isMain = _partyManager.MainPartyIdx == _curPartyIdx && !SeqParty._isConquestParty ? true : false;

        // メイン4人
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            // Items past the member count keep whatever card data they last had.
            if ( memberCard != null && i < memberCard.Count )
            {
                _listItemsMain[i].SetCardInfo( memberCard[i], true );
            }
            // Main items take tag positions 0 to 3.
            _listItemsMain[i].SetPartyTag(PartyManager.CharacterType.Party, i, isMain);
			_listItemsMain[i].SetLockState(true);
			_listItemsMain[i].SetItemForSale( false, false );
			_listItemsMain[i].SetSupporterBtn( _isSupporterOpen );
        }
		
		// サブ2人
        int type = 4;
		
        // Sub items take tag positions 4 and up, counted by type.
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( memberSub != null && i < memberSub.Count )
            {
                _listItemsSub[i].SetCardInfo( memberSub[i], true );
            }
            // Type starts at 4, so sub item 0 is tagged 4 and item 1 is tagged 5.
            _listItemsSub[i].SetPartyTag(PartyManager.CharacterType.Sub, type, isMain);
			_listItemsSub[i].SetLockState(true);
			_listItemsSub[i].SetItemForSale( false, false );
			_listItemsSub[i].SetSupporterBtn( _isSupporterOpen );
			// type is incremented on every pass, in step with i.
			type++;
        }
    }
    
    // リストの初期位置に戻す
    private void ResetListPositon()
    {
        // ドラッグ無効
        _dragPanel.DisableSpring();

        // 再配置
        Vector3 direct = _dragPanel.cachedTransform.localPosition;
        // Moving by the negated local position returns the drag panel to its origin.
        direct *= -1.0f;
        // Spring is disabled first so the move is not pulled back toward the old position.
        _dragPanel.MoveRelative( direct );
    }

    // オープン
    public void BringIn()
    {
		// Reactivates the panel first if Hide or a finished closing tween had turned it off.
		if(!_tweenParty.gameObject.activeSelf)
		{
			_tweenParty.gameObject.SetActive(true);
		}
		// The collider is on while the tween runs; TweenReceiverPartyList turns it off at the end.
		_tweenParty.GetComponent<Collider>().enabled = true;
        // Play(false) runs the tween in reverse, which is the opening direction here.
        _tweenParty.Play( false );
		// The main-party button is refreshed for the party shown at the time of opening.
		SetMainPartyTagState();
        // Callbacks are accepted from here on.
        _updatePanel = true;
    }
	
	// 終了
	public void Dismiss()
	{
		// The collider is on while closing; the end callback turns it off and hides the panel.
		_tweenParty.GetComponent<Collider>().enabled = true;
        // Play(true) runs forward, the closing direction that TweenReceiverPartyList checks for.
        _tweenParty.Play( true );
		_mainBtnAnim.SetActive(false);
		// Taps during and after closing are ignored.
		_updatePanel = false;
	}
	
	// 非表示
	public void Hide(bool hide)
	{
		// Hiding skips the tween and turns the panel off at once.
		_tweenParty.gameObject.SetActive(!hide);
		_updatePanel = !hide;
		if (!hide) {
			// Showing again reloads card textures, since they may have been unloaded while hidden.
			SetAllCardTex(true);
		}
	}
    
    // 更新状態設定
    public void SetUpdateState( bool update )
    {
        // Lets the caller block or allow the tap callbacks without opening or closing the panel.
        _updatePanel = update;
    }

    // リーダータグの設定
    public void SetLeaderTag( bool flag = true )
    {
        // Searches the main items only; at most one item is updated.
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            // Only the item whose party index is 0, the leader slot, gets its tag changed.
            if ( _listItemsMain[i].GetPartyIdx() == 0 )
            {
                // The flag is passed as the main-party argument of SetPartyTag, turning the leader
                // choice on or off.
                _listItemsMain[i].SetPartyTag( PartyManager.CharacterType.Party, 0, flag );
                break;
            }
        }
    }

    // サブ編成中のカードを返す
    public GameObject GetSubCardItem( int idx )
    {
        // Returns the empty-slot board of a sub slot, not the card item, using the same offset of
        // 4.
        if ( idx < 0 || idx >= _listItemsSub.Count )
        {
            // Any index outside the sub items returns null, so nothing is returned until the first
            // rebuild has made them.
            return null;
        }

        int type = 4;
        // Sub slot idx is array entry 4+idx.
        return _emptyBox[idx + type].gameObject;
    }
    
    // ドラックによるスクロールを有効、無効にする
    public void DisableScrollList(bool disable)
    {
        // Disabling the drag panel stops scrolling by drag; the list stays where it is.
        _dragPanel.enabled = !disable;
    }

    // カードデータの押下コールバック
    public void OnCardTap(CardListItem listItem)
    {
        // Ignored while the panel is closed or blocked.
        if ( !_updatePanel )
        {
            return;
        }

        // SE再生
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

        // ターゲットの全情報
        _partyManager.SetChangeTarget( listItem );

        // オブジェクトに対してSendMessage
        _seqObj.SendMessage( "ChangePartyMember" );
    }
    
    // カードデータの押下コールバック
    public void OnButtonSelect(CardListItem listItem)
    {
        if ( !_updatePanel )
        {
            return;
        }

        // An empty slot may still return placeholder data; the check below only rules out null.
        PartyManager.MemberData memberData = listItem.GetMemberData();

        // Sends the member data itself as the message argument.
        if ( memberData != null )
        {
            // オブジェクトに対してSendMessage
            _seqObj.SendMessage( "ShowCardInfo", memberData );
        }
    }
    
    // カードロックの選択コールバック
    public void OnLockSelect( CardListItem listItem )
    {
        // The item itself is passed on to the sequence object's handler of the same name.
        if ( !_updatePanel )
        {
            return;
        }

        // オブジェクトに対してSendMessage
        _seqObj.SendMessage( "OnLockSelect", listItem );
    }
    
    // カードサポーター選択コールバック
    public void OnSupporterSelect( CardListItem listItem )
    {
        // メンバーレスバーを呼んでいる可能性があるため
        // 対象キャラID情報は削除する
        PartyManager.SetSupportTarget( null );

        // The support target is cleared first, even when callbacks are blocked.
        if ( !_updatePanel )
        {
            return;
        }

        PartyManager.MemberData memberData = listItem.GetMemberData();
        // Empty slots have no card, so tapping their supporter button does nothing.
        if ( memberData != null && memberData._cardInfo != null )
        {
            // 選択したカードのサポートIDをセットする
            PartyManager.SetSupportTarget( memberData );
			
			// Textures are released before the supporter screen opens; they are reloaded when this
			// list is shown again.
			_resourceManager.UnloadResouces(0, false);

            // The sequence object opens supporter selection for the target set above.
            _seqObj.SendMessage( "SelectSupporter" );
        }
    }
    
    // メインパーティ有効か
    public void SetMainPartyTagState()
    {
        // 現在のメインパーティを取得する
        int mainPartyIdx = _partyManager.MainPartyIdx;
        // Three outcomes: the current party is main, so the button is shown disabled with the main
        // sprite; it has members, so the button is enabled with the animation; or it is empty, so
        // the button is hidden. Conquest mode then hides it in every case. The animation is not
        // switched off in the first case.
        if ( mainPartyIdx == _curPartyIdx )
        {
            _btnSetMainParty.gameObject.SetActive( true );
            _btnSetMainParty.isEnabled = false;
            _btnSprite.spriteName = _spriteMainParty;
        }
        else
        {
            // 選択されたパーティの人数を取得する
            int num = _partyManager.GetPartyMemberNum( _curPartyIdx );
            // 表示
            if ( num > 0 )
            {
                // At least one member is needed before a party can be offered as main.
                _btnSetMainParty.gameObject.SetActive( true );
                _btnSetMainParty.isEnabled = true;
                _btnSprite.spriteName = _spriteSetMain;
				// The animation shows only while the party can be made main.
				_mainBtnAnim.SetActive(true);
            }
            else
            {
                // そうじゃない場合は非表示
                _btnSetMainParty.gameObject.SetActive( false );
            }
        }

        // 探索の場合は非表示
        if ( SeqParty._isConquestParty )
        {
            // Conquest mode overrides the three outcomes above.
            _btnSetMainParty.gameObject.SetActive( false );
        }
    }
    
    // メインパーティ有効か
    public void SetTargetMainPartyTagState(int partyIdx)
    {
        // 現在のメインパーティを取得する
        int mainPartyIdx = _partyManager.MainPartyIdx;
        // Same three outcomes as SetMainPartyTagState, but for partyIdx; _curPartyIdx is left
        // unchanged.
        if ( mainPartyIdx == partyIdx )
        {
            _btnSetMainParty.gameObject.SetActive( true );
            _btnSetMainParty.isEnabled = false;
            _btnSprite.spriteName = _spriteMainParty;
        }
        else
        {
            // 選択されたパーティの人数を取得する
            int num = _partyManager.GetPartyMemberNum( partyIdx );
            // 表示
            if ( num > 0 )
            {
                // A party with members, other than the main one, can be made main.
                _btnSetMainParty.gameObject.SetActive( true );
                _btnSetMainParty.isEnabled = true;
                _btnSprite.spriteName = _spriteSetMain;
				// The animation signals that the button can be pressed.
				_mainBtnAnim.SetActive(true);
            }
            else
            {
                // そうじゃない場合は非表示
                _btnSetMainParty.gameObject.SetActive( false );
            }
        }

        // 探索の場合は非表示
        if ( SeqParty._isConquestParty )
        {
            // Hidden in conquest mode whatever the outcome above.
            _btnSetMainParty.gameObject.SetActive( false );
        }
    }

    // チームにキャラクターが編成されているかどうか
    public bool IsPartyMemberExists()
    {
        // Reads the items as last rebuilt, not the manager; any card in any slot gives true.
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                return true;
            }
        }

        // Sub slots count as members too.
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( _listItemsSub[i].GetCardInfo() != null )
            {
                return true;
            }
        }

        return false;
    }

    // 初期リーダーしかいないか
    public bool IsReaderOnly()
    {
        // Only the main party outside conquest mode can answer true.
        bool isMain = _curPartyIdx == _partyManager.MainPartyIdx && !SeqParty._isConquestParty ? true : false;
        if ( !isMain )
        {
            // Any other party is never leader-only.
            return false;
        }

        // Starts at 1: the leader in slot 0 is ignored, and only the main party counts.
        for (int i = 1; i < _listItemsMain.Count; i++)
        {
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                return false;
            }
        }

        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( _listItemsSub[i].GetCardInfo() != null )
            {
                return false;
            }
        }
        
        // True also when slot 0 is empty, since only slots 1 to 3 and the subs are checked.
        return true;
    }

    // 現在編成中のパーティメンバーをすべて解除する
    public bool RemoveAllPartyMember()
    {
        // メインパーティか
        bool isMain = _curPartyIdx == _partyManager.MainPartyIdx && !SeqParty._isConquestParty ? true : false;
        // An expedition party cannot be emptied. The return value still reports whether this is
        // the main party.
        if ( SeqParty._isConquestParty && DataManager.conquest.isExpeditionParty( _curPartyIdx ) )
        {
            return isMain;
        }

        // Each occupied item is made the change target before RemoveFromParty, which acts on that
        // target.
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                // メインで0番は除外する
                if ( isMain && _listItemsMain[i].GetPartyIdx() == 0 )
                {
                    // The leader of the main party is kept, so the party is never emptied
                    // completely.
                    continue;
                }

                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsMain[i] );

                // 編成から削除
                _partyManager.RemoveFromParty( _curPartyIdx );
            }
        }

        // Sub members are all removed; no slot is kept.
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( _listItemsSub[i].GetCardInfo() != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsSub[i] );

                // 編成から削除
                _partyManager.RemoveFromParty( _curPartyIdx );
            }
        }

        // ヘッダ情報を更新する
        CreatePartyList( _curPartyIdx );

        // The list has just been rebuilt for the emptied party; the result tells the caller
        // whether it was the main party.
        return isMain;
    }
    
    
    // 現在編成中の指定番号のパーティメンバーをすべて解除する
    public bool RemoveAllTargetPartyMember(int partyIdx)
    {
        // メインパーティか
        bool isMain = partyIdx == _partyManager.MainPartyIdx && !SeqParty._isConquestParty ? true : false;
        // The same as RemoveAllPartyMember but for partyIdx. The removal targets still come from
        // the items on screen, and the list is not rebuilt here.
        if ( SeqParty._isConquestParty && DataManager.conquest.isExpeditionParty( partyIdx ) )
        {
            // Nothing is removed from an expedition party.
            return isMain;
        }

        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                // メインで0番は除外する
                if ( isMain && _listItemsMain[i].GetPartyIdx() == 0 )
                {
                    // The leader is kept when partyIdx is the main party.
                    continue;
                }

                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsMain[i] );

                // 編成から削除
                _partyManager.RemoveFromParty( partyIdx );
            }
        }

        // Every occupied sub item is removed from partyIdx.
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( _listItemsSub[i].GetCardInfo() != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsSub[i] );

                // 編成から削除
                _partyManager.RemoveFromParty( partyIdx );
            }
        }

        // Reports whether partyIdx was the main party.
        return isMain;
    }

    // メインパーティ設定ボタン -> 解除
    private void SelectSetMain()
    {
        // SE再生
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

        // Makes the party on screen the main party: the button is disabled, the sprite switched
        // and the animation stopped, then the manager and the leader tag are updated.
        _btnSetMainParty.isEnabled = false;
        
        // 切り替え
        _btnSprite.spriteName = _spriteMainParty;
		// No animation while the shown party is main.
		_mainBtnAnim.SetActive(false);

        // メインパーティ登録
        _partyManager.ResetMainPartyList( _curPartyIdx );
        
        // リーダー選択肢を有効にする
        SetLeaderTag( true );
    }

    // メインパーティ編成ボタン制御
    public void SelectSetMain( int partyIndex )
    {
        // Another party becomes main: the shown party's button is offered again and its leader
        // choice is turned off.
        if ( partyIndex != _curPartyIdx )
        {
            // The shown party can again be set as main.
            _btnSetMainParty.isEnabled = true;
            // 切り替え
            _btnSprite.spriteName = _spriteSetMain;
			_mainBtnAnim.SetActive(true);
            
            // メインパーティ登録
            _partyManager.ResetMainPartyList( partyIndex );
            
            // リーダー選択肢を無効にする
            SetLeaderTag( false );
        }
        else
        {
            // The shown party becomes main: same button state as the parameterless SelectSetMain.
            _btnSetMainParty.isEnabled = false;
            // 切り替え
            _btnSprite.spriteName = _spriteMainParty;
			_mainBtnAnim.SetActive(false);
            
            // メインパーティ登録
            _partyManager.ResetMainPartyList( partyIndex );
            
            // リーダー選択肢を有効にする
            SetLeaderTag( true );
        }
    }

    // オートーボタンがタップされた時
    void OnTouchAuto()
    {
        // オートパーティパネルを呼ぶ
        BringAutoParty();
    }
    
    /// <summary>
    /// Builds the dialog under _nullAutoParty on first use; after OK clears the field, the next
    /// call builds a new one.
    /// </summary>
    private void CreateCommonDialog()
    {
        if ( _commonDialog == null )
        {
            // The prefab is loaded from Resources and added as a child.
            GameObject obj = NGUITools.AddChild( _nullAutoParty, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
            _commonDialog = obj.GetComponent<PanelCommonDialog>();
        }
    }

    // オートパーティパネルを呼び出し
    private void BringAutoParty()
    {
        // SE再生
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

        // Built once and reused on later taps.
        if ( _panelAutoParty == null )
        {
            // The auto-party panel shares the parent used by the common dialog.
            GameObject obj = NGUITools.AddChild( _nullAutoParty, Resources.Load("2D/Prefab/Party/Panel_AutoParty") as GameObject );
            _panelAutoParty = obj.GetComponent<PanelAutoParty>();
        }

        // Guards against a prefab without a PanelAutoParty component.
        if ( _panelAutoParty != null )
        {
            // The last filter chosen is passed back, so the panel reopens with the previous
            // selection.
            _panelAutoParty.Initialize( gameObject, _curFilter );

            // オートパーティ起動
            _panelAutoParty.BringIn( ( ret ) =>
            {
                //Is this destroyed?
                DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
                // The callback can run after this object is destroyed. Unity's overloaded null
                // check stops further work in that case.
                if ( this == null ) return;
                // ダイアログ閉じる
                _panelAutoParty.Dismiss( true );

                // ret is true only for OK; the panel is closed above in both cases.
                if ( ret )
                {
                    // OK
                    ExecAutoParty();
                }
                else
                {
                    // キャンセル処理はなし
                }
            } );
        }
    }

    // 全てのメンバーを設定する
    private void SetAllMembers(long[] mainList, long[] subList, long[] mainSupList, long[] subSupList)
    {
        // メインに設定
        for (int i = 0; i < mainList.Length; i++)
        {
            // Negative index means that slot was empty when saved, so it is skipped.
            if ( mainList[i] < 0 )
            {
                continue;
            }

            // メンバーを取得する
            CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex( mainList[i] );
            // Index i of each saved array is slot i: the slot's item is made the target and the
            // card is placed there, together with its saved supporter index; indexes that no
            // longer resolve to a card are skipped.
            if ( cardInfo != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsMain[i] );
                
                // キャラクター情報とパーティ情報
                PartyManager.MemberData member = new PartyManager.MemberData( cardInfo, PartyManager.CharacterType.Party, mainSupList[i] );
                
                // 編成デッキにセット
                _partyManager.ChangeTypeParty( _curPartyIdx, member );
            }
        }
        
        // サポーター設定を追加
        if ( PartyManager.IsSupporterSkillOpen() )
        {
            // Supporters are set again from the saved array once all main members are placed.
            List<PartyManager.MemberData> members = _partyManager.GetPartyMember( _curPartyIdx );
            if ( members != null )
            {
                // Saved arrays are read at index i, so they must be at least as long as the member
                // list.
                for (int i = 0; i < members.Count; i++)
                {
                    // SetSupporter acts on the target set just before it.
                    PartyManager.SetSupportTarget( members[i] );
                    // The supporter index for member i comes from the saved array at the same
                    // position, assuming members come back in saved order.
                    members[i].SetSupporter( mainSupList[i] );
                }
            }
        }

        // サブに設定
        for (int i = 0; i < subList.Length; i++)
        {
            // Empty saved sub slots are skipped.
            if ( subList[i] < 0 )
            {
                continue;
            }

            // メンバーを取得する
            CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex( subList[i] );
            // The sub slot's item is made the target and the saved card placed into it.
            if ( cardInfo != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsSub[i] );
                
                // キャラクター情報とパーティ情報
                PartyManager.MemberData member = new PartyManager.MemberData( cardInfo, PartyManager.CharacterType.Party, subSupList[i] );
                
                // 編成デッキにセット
                _partyManager.ChangeTypeParty( _curPartyIdx, member );
            }
        }
        
        // サポーター設定を追加
        if ( PartyManager.IsSupporterSkillOpen() )
        {
            // The sub supporters are restored the same way as the main ones.
            List<PartyManager.MemberData> members = _partyManager.GetSubMember( _curPartyIdx );
            if ( members != null )
            {
                for (int i = 0; i < members.Count; i++)
                {
                    PartyManager.SetSupportTarget( members[i] );
                    // Index i of the saved sub supporter array goes to sub member i.
                    members[i].SetSupporter( subSupList[i] );
                }
            }
        }
    }

    // オートパーティ実行
    private void ExecAutoParty()
    {
        // 現在のメインパーティ情報を保存しておく
        long[] mainList = _partyManager.GetMainMemberArray( _curPartyIdx );
        // The party is saved into arrays before it is cleared; they are used only if no main slot
        // gets a pick.
        long[] subList = _partyManager.GetSubMemberArray( _curPartyIdx );
        long[] mainSupList = _partyManager.GetSupMainMemberArray( _curPartyIdx );
        // Supporter indexes are saved per slot alongside the members.
        long[] subSupList = _partyManager.GetSupSubMemberArray( _curPartyIdx );

        // Stays true unless at least one main slot gets a recommendation. Sub and supporter
        // results do not clear it.
        bool isSetOld = true;

        // フィルター情報をパネルより取得する
        _curFilter = _panelAutoParty.GetSelectedFilter();
        
        // 現在編成中のメンバーをすべて解除する
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            // Every occupied main slot is cleared before picking, so the picks start from an empty
            // party and the full cost budget.
            if ( _listItemsMain[i].GetCardInfo() != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsMain[i] );

                // 編成から削除
                _partyManager.RemoveFromParty( _curPartyIdx );
            }
        }

        // After the sub slots are cleared, the list is rebuilt so every item holds an empty
        // placeholder before the picks are placed into it.
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            if ( _listItemsSub[i].GetCardInfo() != null )
            {
                // ターゲットの全情報
                _partyManager.SetChangeTarget( _listItemsSub[i] );

                // 編成から解除
                _partyManager.RemoveFromParty( _curPartyIdx );
            }
        }

        // コスト情報を再度設定する
        CreatePartyList( _curPartyIdx );

        // メインに登録
        for (int i = 0; i < _listItemsMain.Count; i++)
        {
            // ターゲットの全情報
            _partyManager.SetChangeTarget( _listItemsMain[i] );
            
            // オートパーティより推奨を取得する
            PartyManager.MemberData member = GetRecommendData( false, i );
            
            // 編成デッキにセット
            _partyManager.ChangeTypeParty( _curPartyIdx, member );

            // ChangeTypeParty is called even when member is null, so an empty slot is passed
            // through as well.
            if ( member != null )
            {
                // One main pick is enough to keep the new party.
                isSetOld = false;
            }
        }
        
        // サポーターをセットする
        if ( PartyManager.IsSupporterSkillOpen() )
        {
            // Supporters are added after all main picks, so the cost checks include every main
            // member.
            List<PartyManager.MemberData> members = _partyManager.GetPartyMember( _curPartyIdx );
            if ( members != null )
            {
                for (int i = 0; i < members.Count; i++)
                {
                    // The support target is set before SetSupporter, so the recommendation and the
                    // assignment apply to this member.
                    PartyManager.SetSupportTarget( members[i] );
                    
                    // オートパーティより推奨を取得する
                    PartyManager.MemberData member = GetRecommendSupporterData();
                    
                    if ( member != null )
                    {
                        // Stores the card index of the picked supporter on this member.
                        members[i].SetSupporter( member._cardInfo.idx );
                    }
                }
            }
        }

        // サブに登録
        for (int i = 0; i < _listItemsSub.Count; i++)
        {
            // ターゲットの全情報
            _partyManager.SetChangeTarget( _listItemsSub[i] );
            
            // オートパーティより推奨を取得する
            PartyManager.MemberData tmp = GetRecommendData( true, i );
            
            // 編成デッキにセット
            _partyManager.ChangeTypeParty( _curPartyIdx, tmp );
        }
        
        // サポーターをセットする
        if ( PartyManager.IsSupporterSkillOpen() )
        {
            // Sub supporters are picked last, against the remaining cost.
            List<PartyManager.MemberData> members = _partyManager.GetSubMember( _curPartyIdx );
            if ( members != null )
            {
                for (int i = 0; i < members.Count; i++)
                {
                    PartyManager.SetSupportTarget( members[i] );
                    
                    // オートパーティより推奨を取得する
                    PartyManager.MemberData member = GetRecommendSupporterData();
                    
                    if ( member != null )
                    {
                        // Stores the picked supporter's card index on the sub member.
                        members[i].SetSupporter( member._cardInfo.idx );
                    }
                }
            }
        }
        
        // パーティに誰も居なかった場合は元のメンバーをセットする
        if ( isSetOld )
        {
            // No main pick succeeded, so the saved party is put back, sub and supporter picks
            // included.
            SetAllMembers( mainList, subList, mainSupList, subSupList );
        }
        
        // 画面に反映する
        CreatePartyList( _curPartyIdx );
        
        // パーティマネージャへの反映
        _partyManager.ClearChangedFlgParty();
        
        // メインパーティタグ切り替え
        SetMainPartyTagState();

        // 推奨コスト表示
        _seqObj.SendMessage( "SetPartyCostInfo" );
        // The sequence object refreshes cost and reset-button display after the manager's changed
        // flag has been cleared.
        _seqObj.SendMessage( "UpdateResetButton" );

        if ( isSetOld )
        {
            // ダイアログ表示
            CreateCommonDialog();
            // Only when the saved party was restored, a dialog reports that no character matched;
            // its callback closes it on OK.
            _commonDialog.SetCommonDialog( (res) =>
            {
                //Is this destroyed?
                DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
                // The dialog callback may run after this object is destroyed.
                if ( this == null ) return;
                if ( res )
                {
                    // SE再生
                    SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
                    if ( _commonDialog != null )
                    {
                        _commonDialog.Dismiss( true );
                        // Cleared so CreateCommonDialog builds a new dialog next time.
                        _commonDialog = null;
                    }
                }
            }, PanelCommonDialog.TitleType.None, string.Empty, "該当するキャラクターがいないため選択できません", true, false );
            // The OK label is set after the dialog is configured.
            _commonDialog.SetOKButtonTxt( "OK" );
        }
    }

    // オートパーティの推奨値を取得する
    private PartyManager.MemberData GetRecommendData(bool sub, int index)
    {
        // Picks a candidate for one slot: sort type from the server options, filter from the
        // panel, candidates from GetPartySelectMember, and then the first one passing the rarity,
        // duplicate, expedition and cost checks. The order of the list therefore decides the pick.
        PartyManager.SortType type = PartyManager.SortType.Total_Evaluation;

        // パーティ種類設定を行う
        if ( DataManager.gameinfo.party_opt != null )
        {
            switch ( DataManager.gameinfo.party_opt.type )
            {
                // Sort types 1, 2 and 3 come from server party options. Any other value, and a
                // missing option, falls back to total evaluation.
                case 1:
                default:  // 総合
                    type = PartyManager.SortType.Total_Evaluation;
                    break;

                case 2:     // 攻撃力
                    type = PartyManager.SortType.Atk_High;
                    break;

                case 3:     // HP
                    type = PartyManager.SortType.HP_High;
                    break;
            }
        }

        // フィルター値を数値に変換
        List<int> filter = getPartyFilter( _curFilter );

        // 対象となるキャラクターの一覧を取得する
        List<PartyManager.MemberData> memberDatas = _partyManager.GetPartySelectMember( _curPartyIdx, type, 
                                                                                        PartyManager.FilterCategoryType.Filter_Normal,
                                                                                        filter, null );
        // No candidate list leaves the slot empty.
        if ( memberDatas == null )
        {
            return null;
        }

        // チームで出せるの最大・現在コスト
        int maxCost = _partyManager.GetPartyMaxCost();
        // Cost already spent by the members placed so far.
        int partyCost = _partyManager.GetTotalPartyCost( _curPartyIdx );
        // Budget left for this pick. It is recomputed on every call, so each earlier pick in
        // ExecAutoParty lowers it for the next slot.
        int cost = maxCost - partyCost;

        // 配置順で移すのをどうするか
        int mulLimit = 1;
        // The rarity cap starts at 5, and only slots 1 and 2 of the main party can lower it.
        int rarity = 5;

        // Default borders, replaced below by server party options when they exist. cost1000 should
        // stay above cost2000 for the two-step cap to work.
        int cost1000 = 16;      // 1000M以上は高レア度制限 16以下
        int cost2000 = 12;      // 2000M以上はさらに高レア度制限12以下

        // 設定を上書き
        if ( DataManager.gameinfo.party_opt != null )
        {
            // Server options replace both borders together.
            cost1000 = DataManager.gameinfo.party_opt.cost_border1;
            cost2000 = DataManager.gameinfo.party_opt.cost_border2;
        }

        //２番目と３番目のキャラ対象
        if ( !sub && !IsRarityFilter( _curFilter ) )
        {
            // With a rarity filter chosen, or for sub slots, the multiplier and cap are left
            // unchanged.
            switch ( index )
            {
                case 1:
                    mulLimit = 3;
                    break;

                case 2:
                    mulLimit = 2;
                    // Slot 2 divides by 2: with 20 cost left, 20/2 = 10 is below 12, so the cap is
                    // 3.
                    break;

                default:
                    break;
            }

            // 現在所持金と残りパーティスペースに応じてレア度を制限する
            if ( index == 1 || index == 2 )
            {
                // Remaining cost is divided by the slot's multiplier before comparing with the
                // borders. For example, with 30 cost left in slot 1 (mulLimit 3), 30/3 = 10 is
                // below cost2000 (12 by default), so rarity is capped at 3; with 42 left, 42/3 =
                // 14 is below cost1000 (16), giving a cap of 4.
                if ( cost / mulLimit < cost2000 )
                {
                    // Integer division: with 35 left in slot 1, 35/3 = 11, below 12, so the cap is
                    // 3.
                    rarity = 3;
                }
                else if ( cost / mulLimit < cost1000 )
                {
                    // Only reached when the quotient is at least cost2000 and below cost1000.
                    rarity = 4;
                }
            }
        }
        
        // 結果の中から、パーティにおらず、かつ、キャラ数条件を満たしている最もレアリティが高い人を取得する
        for (int i = 0; i < memberDatas.Count; i++)
        {
            // コスト最大から1000で引いたら低いレアリティを選ぶ
            if ( memberDatas[i]._charaParam.rarity <= rarity )
            {
                // リーダー以外にも入っているか
                if ( !_partyManager.IsExistInParty(_curPartyIdx, memberDatas[i]._cardInfo.ID, false) &&
                     !_partyManager.IsExistSameCharaInSupporter(_curPartyIdx, memberDatas[i]._cardInfo.ID, false ) )
                {
                    // 探索で探索編成済みかどうか
                    if ( !SeqParty._isConquestParty || !_partyManager.isExpendition(memberDatas[i]._cardInfo.ID) )
                    {
                        // コスト条件を満たしているか
                        if ( memberDatas[i]._charaParam.cost <= cost )
                        {
                            // The first candidate passing every check is returned.
                            return memberDatas[i];
                        }
                    }
                }
            }
        }
        
        // Null when no candidate passes; the caller still passes it to ChangeTypeParty.
        return null;
    }
    
    /// <summary>
    /// オートパーティのサポーター推奨値を取得する
    /// </summary>
    /// <returns></returns>
    private PartyManager.MemberData GetRecommendSupporterData()
    {
        // Two passes, each over a supporter list sorted by the type chosen below: the first with
        // categories 0 and 1, and a fallback with category 0 alone. A candidate needs the required
        // level, must not already be in the party in either role, must not be on an expedition in
        // conquest mode, and must fit the remaining cost.
        PartyManager.SupportSortType type = PartyManager.SupportSortType.Total_Evaluation;

        // パーティ種類設定を行う
        if ( DataManager.gameinfo.party_opt != null )
        {
            switch ( DataManager.gameinfo.party_opt.type )
            {
                case 1:
                default:        // 総合
                    type = PartyManager.SupportSortType.Total_Evaluation;
                    break;
                
                case 2:         // 攻撃力
                    type = PartyManager.SupportSortType.Atk_High;
                    break;
                    
                case 3:         // HP
                    type = PartyManager.SupportSortType.HP_High;
                    break;
            }
        }

        // オートパーティから取得したのをフィルターに変換
        List<int> filter = new List<int>();

        // Fixed filter string: each comma-separated field set to "1" adds its position to the
        // filter, so "1,1,0" yields categories 0 and 1 for the first supporter search.
        const string para = "1,1,0";
        if ( para != null && para.Length > 0 )
        {
            // ,で区切る
            string[] tmp = para.Split( ',' );

            if ( tmp != null && tmp.Length > 0 )
            {
                // TryParse writes 0 on failure, so a field that does not parse is not added.
                int val = 0;
                for (int j = 0; j < tmp.Length; j++)
                {
                    // 数値に変換
                    int.TryParse( tmp[j], out val );

                    // Field position j becomes the category number.
                    if ( val == 1 )
                    {
                        // 種別
                        filter.Add( j );
                    }
                }
            }
        }
        
        // サポーター一覧を取得する
        List<PartyManager.MemberData> memberData2 = _partyManager.GetSupporterList( type, filter, null, _curPartyIdx );

        // 入れるのと同じキャラがいないか
        for(int i = 0; i < memberData2.Count; i++)
        {
            // Only supporters at or above the required level, not in this party in either role,
            // and within the remaining cost are accepted.
            if ( memberData2[i]._cardInfo.lv >= PartyManager._supporterReqLv )
            {
                // Passing true here, where GetRecommendData passes false, changes how the manager
                // checks the party for this supporter search.
                if ( !_partyManager.IsExistInParty( _curPartyIdx, memberData2[i]._cardInfo.ID, true ) &&
                     !_partyManager.IsExistSameCharaInSupporter( _curPartyIdx, memberData2[i]._cardInfo.ID, true ) )
                {
                    // 探索で探索編成済みかどうか
                    if ( !SeqParty._isConquestParty || !_partyManager.isExpendition(memberData2[i]._cardInfo.ID) )
                    {
                        // コストの足りているかどうか
                        int maxPartyCost = _partyManager.GetPartyMaxCost();
                        // Cost is read again for each candidate, after the picks already made.
                        int nowPartyCost = _partyManager.GetTotalPartyCost( _curPartyIdx );
                        
                        // Supporter cost is added to the current total and must not exceed the
                        // party maximum.
                        if ( nowPartyCost + memberData2[i]._charaParam.sup_cost <= maxPartyCost )
                        {
                            // The first supporter that fits is returned.
                            return memberData2[i];
                        }
                    }
                }
            }
        }

        // 入れるのと同じキャラがいないか
        List<int> filter2 = new List<int>();

        // 無属性キャラで再度取りに行く

        const string para2 = "1,0,0";
        // Fallback search used only when the first pass found no supporter; "1,0,0" yields
        // category 0 alone.
        if ( para2 != null && para2.Length > 0 )
        {
            // ,で区切る
            string[] tmp = para2.Split( ',' );

            // 無属性のみ取る
            if ( tmp != null && tmp.Length > 0 )
            {
                // str is read but never used; only the loop below builds filter2.
                string str = tmp[0];
                // Same parsing as the first pass.
                int val = 0;
                for (int j = 0; j < tmp.Length; j++)
                {
                    // 数値に変換
                    int.TryParse( tmp[j], out val );

                    if ( val == 1 )
                    {
                        // 種別
                        filter2.Add( j );
                    }
                }
            }
        }

        // サポーター一覧を取得する
        List<PartyManager.MemberData> memberData = _partyManager.GetSupporterList( type, filter2, null, _curPartyIdx );

        // 入れるのと同じキャラがいないか
        for(int i = 0; i < memberData.Count; i++)
        {
            // Same level requirement as the first pass.
            if ( memberData[i]._cardInfo.lv >= PartyManager._supporterReqLv )
            {
                if ( !_partyManager.IsExistInParty( _curPartyIdx, memberData[i]._cardInfo.ID, true ) &&
                     !_partyManager.IsExistSameCharaInSupporter( _curPartyIdx, memberData[i]._cardInfo.ID, true ) )
                {
                    // 探索で探索編成済みかどうか
                    if ( !SeqParty._isConquestParty || !_partyManager.isExpendition(memberData[i]._cardInfo.ID) )
                    {
                        // コストの足りているかどうか
                        int maxPartyCost = _partyManager.GetPartyMaxCost();
                        int nowPartyCost = _partyManager.GetTotalPartyCost( _curPartyIdx );
                        
                        // Same cost limit as the first pass.
                        if ( nowPartyCost + memberData[i]._charaParam.sup_cost <= maxPartyCost )
                        {
                            // The fallback pass also returns the first supporter that fits.
                            return memberData[i];
                        }
                    }
                }
            }
        }
        
        // Null when neither pass finds one; the member then keeps its supporter.
        return null;
    }

    // パーティ編成のフィルター
    private List<int> getPartyFilter(List<int> filter)
    {
        List<int> list = new List<int>();

        for (int i = 0; i < filter.Count; i++)
        {
            // Filter values from the auto-party panel are mapped to filter category numbers for
            // the party manager's selection. Unknown values are dropped.
            PanelAutoParty.FilterType filterType = (PanelAutoParty.FilterType)filter[i];   

            // オートパーティのフィルター
            switch ( filterType )
            {
                case PanelAutoParty.FilterType.Type1:       // 剣士
                    // Job types map to 7 through 11 and rarities to 12 through 16; for example, a
                    // filter of Type2 and Rare4 yields 8 and 13.
                    list.Add( 7 );
                    break;

                case PanelAutoParty.FilterType.Type2:       // 盾役
                    list.Add( 8 );
                    break;
                
                case PanelAutoParty.FilterType.Type3:       // 弓兵
                    list.Add( 9 );
                    break;
                
                case PanelAutoParty.FilterType.Type4:       // 魔道士
                    list.Add( 10 );
                    break;

                case PanelAutoParty.FilterType.Type5:       // ヒーラー
                    list.Add( 11 );
                    break;
                
                case PanelAutoParty.FilterType.Rare5:       // Ｌレア
                    list.Add( 12 );
                    break;
                
                case PanelAutoParty.FilterType.Rare4:       // ＳＳＲ
                    list.Add( 13 );
                    break;
                
                case PanelAutoParty.FilterType.Rare3:       // ＳＲ
                    list.Add( 14 );
                    break;
                
                case PanelAutoParty.FilterType.Rare2:       // Ｒ
                    list.Add( 15 );
                    break;
                
                case PanelAutoParty.FilterType.Rare1:       // Ｎ
                    list.Add( 16 );
                    break;

				default:
                    break;
            }
        }

        // An empty filter yields an empty list.
        return list;
    }

    // レアリティフィルターかどうか
    private bool IsRarityFilter(List<int> filter)
    {
        // Any rarity value in the filter makes the whole filter count as a rarity filter.
        for (int i = 0; i < filter.Count; i++)
        {
            PanelAutoParty.FilterType filterType = (PanelAutoParty.FilterType)filter[i];   

            // オートパーティのフィルター
            switch ( filterType )
            {
                case PanelAutoParty.FilterType.Rare5:       // Ｌレア
                case PanelAutoParty.FilterType.Rare4:       // ＳＳＲ
                case PanelAutoParty.FilterType.Rare3:       // ＳＲ
                case PanelAutoParty.FilterType.Rare2:       // Ｒ
                case PanelAutoParty.FilterType.Rare1:       // Ｎ
                    // One rarity value is enough; the loop stops at the first.
                    return true;

				default:
                    break;
            }
        }

        // Job-only or empty filters give false, so the rarity cap can apply.
        return false;
    }

    // フィルターに該当するかチェックする
    private bool CheckFilter(PartyManager.MemberData memberData, List<int> filter)
    {
        // Returns false only when the filter holds at least one job type and the member's job
        // matches none of them; rarity and other values never exclude a member.
        bool isJobFilter = false;
        bool isJob = false;

        // Indexed by (int)filterType, so Type1 to Type5 have to cast to 0 to 4 in this order.
        JOB_TYPE[] jobType = new JOB_TYPE[]
            {
                JOB_TYPE.WARRIOR,
                JOB_TYPE.SHIELD,
                JOB_TYPE.ARCHERY,
                JOB_TYPE.WIZARD,
                JOB_TYPE.HEALER
            };

        for (int i = 0; i < filter.Count; i++)
        {
            PanelAutoParty.FilterType filterType = (PanelAutoParty.FilterType)filter[i];   

            // オートパーティのフィルター
            switch ( filterType )
            {
                // 職業フィルター
                case PanelAutoParty.FilterType.Type1:
                case PanelAutoParty.FilterType.Type2:
                case PanelAutoParty.FilterType.Type3:
                case PanelAutoParty.FilterType.Type4:
                case PanelAutoParty.FilterType.Type5:
                    // 職業が違ったら除外
                    if ( memberData._charaParam.jobtype == jobType[(int)filterType] )
                    {
                        // Any one matching job is enough.
                        isJob = true;
                    }
                    // Set for every job value, matched or not.
                    isJobFilter = true;
                    break;

				default:
                    break;
            }
        }

        // 条件をクリアしていないが職業指定だったら次に進む
        if ( isJobFilter && !isJob )
        {
            // Job filter present and no job matched.
            return false;
        }

        // No job filter, or a job matched.
        return true;
    }

	// 全てのカードのテクスチャ設定状態を取得設定する
	private void SetAllCardTex(bool set)
	{
		// The null checks cover calls from Hide or a tween end that come before InitPartyList.
		if(_listItemsMain != null)
		{
			foreach(CardListItem item in _listItemsMain)
			{
				// Every caller shown passes true, so textures are set again after an unload.
				item.SetCardTex(set);
		    	item.SetLockState(true);
                // Lock state is reapplied for every item whenever textures are set.
                item.SetBGMState(true);
			}
		}
		if(_listItemsSub != null)
		{
			foreach(CardListItem item in _listItemsSub)
			{
				item.SetCardTex(set);
		    	// Sub items get the same three settings as the main items.
		    	item.SetLockState(true);
                item.SetBGMState(true);
			}		
		}
	}
	
	// パーティリストの開閉アニメが終了したときのコールバック
	private void TweenReceiverPartyList()
	{
		// The tween has ended, so the collider turned on by BringIn or Dismiss is turned off
		// again.
		_tweenParty.GetComponent<Collider>().enabled = false;
		// Forward direction is the closing tween; Dismiss plays it forward. Closing deactivates
		// the panel, and opening reloads card textures.
		if(_tweenParty.direction == AnimationOrTween.Direction.Forward)
		{
			_tweenParty.gameObject.SetActive(false);
		}
		else
		{
			SetAllCardTex(true);
		}
	}
}
