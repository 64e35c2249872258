/*
 * Builds and drives the item list screen. InitItemList turns the player's item data into a reused
 * pool of ItemListItem rows. Tapping a row goes through OnTapItem to either a read-only
 * description dialog or a use-confirmation dialog. Confirming a use sends one server request: AP,
 * soul or brave recovery, generic item use, or BRAVELY TIME entry. Every response handler
 * dismisses the confirmation dialog, and most paths then call InitItemList again so counts match
 * the server. One PanelCommonDialog is shared through _commonDialog, and each close path sets it
 * back to null so CreateCommonDialog builds a new one next time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテムリスト画面内の全パーツ・ロジックを管轄するクラス
/// </summary>
public class PanelItemList : MonoBehaviour {
#region Public変数
	/// <summary>
	/// Editorからアタッチ：所持アイテムゼロ時に表示するメッセージオブジェクト
	/// </summary>
	public GameObject _msgItemNone;
	/// <summary>
	/// Editorからアタッチ：リストのスクロールを管轄するパネル
	/// </summary>
	public UIDraggablePanel _dragPanel;
	/// <summary>
	/// Editorからアタッチ：アイテムリストのXYソートを管轄するUIGrid
	/// </summary>
	public UIGrid _listRoot;
	/// <summary>
	/// Editorからアタッチ：NullEffectのルートオブジェクト
	/// </summary>
	public GameObject _nullEffect;
#endregion // Public変数

#region Private変数
	/// <summary>
	/// 製作したダイアログオブジェクトの参照
	/// </summary>
	private PanelCommonDialog _commonDialog;
	/// <summary>
	/// 製作したウェブダイアログオブジェクトの参照
	/// </summary>
	private PanelWebDialog _webDialog;
	/// <summary>
	/// リストアイテム一覧
	/// </summary>
	private List<ItemListItem> _listItems;
	/// <summary>
	/// FEVER演出のポインタ
	/// </summary>
	private PanelFeverEffect _feverEffect;
	/// <summary>
	/// 作成しているリストの高さ
	/// </summary>
	private float _listBorderY;
#endregion // Private変数

/*************************************************
 * 
 *	デフォルトメソッド
 * 
 *************************************************/
#region デフォルトメソッド
	/// <summary>
	/// 初期化処理：コンポーネント取得等
	/// </summary>
	private void Awake() {
		// Resetting both references means the first CreateCommonDialog and the first
		// ShowCoverFeverEffect each build fresh objects, and the empty _listItems makes the first
		// InitItemList create every row.
		_commonDialog = null;
		_feverEffect = null;
		_listItems = new List<ItemListItem>();
		GameObject UI_Root = GameObject.Find("UI_Root");
		if( UI_Root != null ) {
			// The row limit position is 400 times UI_Root's Y scale, so a scale of 0.5 gives 200.
			// Without a UI_Root object it falls back to 0, the same value later used to release
			// the first and last rows.
			_listBorderY = 400f * UI_Root.transform.localScale.y;
		}
		else {
			_listBorderY = 0f;
		}
	}
#endregion // デフォルトメソッド

#region 関数
	/// <summary>
	/// アイテムリストを更新する
	/// </summary>
	public void InitItemList() {
		GameObject work = null;
		ItemListItem item = null;
		// 個数指定の追加・更新・削除を行うのでリストの生成前に個数を記録しておく
		int listIndex = _listItems.Count;
		// itemIndex counts the rows filled so far in this pass and is also the next slot to reuse
		// or create. After both loops it equals the number of visible rows.
		int itemIndex = 0;
		GameObject root = _listRoot.gameObject;
		// The prefab is loaded at most once per call, and only when at least one new row must be
		// created.
		GameObject resObj = null;
		// 最初にソウルストーン系の精霊石を登録していく
		int stone = DataManager.user.player.soulStone;
		// When the soul stone count is positive, its row always takes slot 0. If the pool already
		// has rows, slot 0 is reused instead of creating a new one.
		if( stone > 0 ) {
			// 足りない場合は新規に生成
			if( listIndex == 0 ) {
				if( resObj == null ) {
					resObj = Resources.Load( "2D/Prefab/Option/ItemListItem" ) as GameObject;
				}
				// NGUITools.AddChild parents the new row under the grid, so Reposition lays it out
				// with the others.
				work = NGUITools.AddChild( root, resObj );
				work.name = "ItemListItem_000";
				item = work.GetComponent<ItemListItem>();
				_listItems.Add( item );
			}
			else {
				item = _listItems[0];
			}
			// Unlike the other rows, no SetListLimitPos is applied here; slot 0 is set to 0 after
			// the loops anyway.
			item.InitSoulStone( this.gameObject, stone );
			itemIndex++;
		}
		// 常に精霊石以外のアイテム個数指定を更新
		for( int i = 0 ; i < DataManager.user.player.item.Length ; i++ ) {
			// Every slot in the player's item array is visited; coins and the excluded ID range
			// are filtered out before visibility is decided.
			PlayerItemData itemData = DataManager.user.player.GetItemData(i);
			if( itemData.item_id == (int)ItemCode.COIN_01	// 金
			 || itemData.item_id == (int)ItemCode.COIN_02	// 銀
			 || itemData.item_id == (int)ItemCode.COIN_03	// 銅
			 ){
				// カジノゴールドは表示しない
				continue;
			}
			if( 5000 <= itemData.item_id && itemData.item_id <= 6999 ) {
				// この範囲のアイテムは表示しない
				continue;
			}
			// 効果中のランタン像は所持数がなくても表示する
			bool boxInUZU = (itemData.item_id == (int)ItemCode.STATUE_01 && DataManager.user.player.onStatueAffect);
			// A row is shown when its count is positive, or for STATUE_01 while its effect is
			// active even at count 0. In that case InitItem receives a count of 0.
			if(  itemData.cnt > 0
			  || boxInUZU ) {
				// 足りない場合は新規に生成
				if( itemIndex >= listIndex ) {
					if( resObj == null ) {
						resObj = Resources.Load( "2D/Prefab/Option/ItemListItem" ) as GameObject;
					}
					work = NGUITools.AddChild( root, resObj );
					// Names carry a three-digit index, so itemIndex 7 becomes ItemListItem_007, in
					// the same pattern as the soul stone row's _000.
					work.name = string.Format( "ItemListItem_{0:D3}", itemIndex );
					item = work.GetComponent<ItemListItem>();
					_listItems.Add( item );
				}
				else {
					// Existing rows are reinitialised in place, so after counts change a slot can
					// show a different item than before.
					item = _listItems[itemIndex];
				}
				item.InitItem( this.gameObject, itemData.item_id, itemData.cnt );
				// Every non-stone row gets the border limit; the first and last are reset to 0
				// after the loop.
				item.SetListLimitPos( _listBorderY );
				itemIndex++;
			}
		}
		// 記録上の数より総数が少ない場合は余った要素をすべて削除
		for( int i = listIndex - 1 ; i >= itemIndex ; i-- ){
			// Trimming runs from the tail, so RemoveAt never shifts an index still to be visited.
			// For example, 5 old rows and 3 new ones remove indices 4, then 3. DestroyImmediate
			// removes the object now rather than at frame end, so the Reposition below sees only
			// live rows.
			GameObject.DestroyImmediate( _listItems[i].gameObject );
			_listItems.RemoveAt( i );
		}
		// リストアイテムの個数ゼロ
		if( itemIndex == 0 ) {
			// With no rows, the grid is hidden and the empty message is shown; the trimming loop
			// above has already destroyed every old row.
			_listRoot.gameObject.SetActive( false );
			_msgItemNone.SetActive( true );
		}
		else {
			// 最初と最後はリスト牽引ガイドがかかるようにリミットを解除する
			_listItems[0].SetListLimitPos( 0f );
			// With a single row, index 0 and itemIndex - 1 are the same entry, so it is released
			// once from each side.
			_listItems[itemIndex - 1].SetListLimitPos( 0f );
			_msgItemNone.SetActive( false );
			_listRoot.gameObject.SetActive( true );
			// コンテンツ生成完了後にソートをかける
			_listRoot.Reposition();
			// ぐるぐるスクロールを回避するためのためにバネを無効化する
			_dragPanel.DisableSpring();
			// ResetPosition runs after Reposition, so the scroll view returns to its start using
			// the freshly laid-out rows.
			_dragPanel.ResetPosition();
		}
	}
#endregion // 関数

/*************************************************
 * 
 *	コールバック
 * 
 *************************************************/
#region コールバック
#region アイテムリストタップ時のコールバック
	/// <summary>
	/// アイテムリストアイテムのタップコールバック
	/// </summary>
	/// <param name="item">タップ操作を受けたアイテムリストのアイテム</param>
	private void OnTapItem( ItemListItem item ) {
		// 精霊石の場合は専用の説明を表示
		if( item.IsSoulStone() ) {
			// Soul stone rows skip the ItemCode switch entirely; SetStoneInfo builds its own
			// dialog.
			SetStoneInfo( item );
		}
		else {
			// 精霊石以外は通常のアイテム処理へ
			ItemCode code = (ItemCode)item.GetItemId();
			// Each case either shows a read-only description through SetItemInfo or, when
			// item.IsUseable() is true, a use prompt through UseRecoverItem. Codes below 1001 with
			// no case open no dialog.
			switch( code ) {
			case ItemCode.STAMINA_01:	// 体力草
			case ItemCode.GUTS_01:		// 気合草
			case ItemCode.STAMINA_02:	// 超スタミナの実
			case ItemCode.GUTS_02:		// 超ガッツの実
			case ItemCode.STAMINA_03:	// 超スタミナの実・小
				// アイテム説明＋使用確認メッセージを構築
				// 使用効果説明文の構築・共通部分
				string effectInfo = "使用すると、";
				if( code == ItemCode.STAMINA_01 ) {
					effectInfo += "APが回復する不思議な実。\n\n";
				}
				else if( code == ItemCode.STAMINA_02 ) {
					effectInfo += "APが回復し\n";
					effectInfo += "FEVER TIME の発生または延長ができる\n";
					effectInfo += "超不思議な実。";
					// The STAMINA_02 note depends on DataManager.cover: a present and playable
					// cover gives the AP cap note, and anything else gives the outside-event note.
					if( DataManager.cover != null && DataManager.cover.isPlayable ) {
						effectInfo += NGUIFontColorTag.red + "\n\n※APは最大値の2倍まで回復できますが\n";
						effectInfo += "それ以上は回復しません。" + NGUIFontColorTag.ColorEnd;
					}
					else {
						effectInfo += NGUIFontColorTag.red + "\n\n※踏破型イベント期間外は\n";
						effectInfo += "使用することができません。" + NGUIFontColorTag.ColorEnd;
					}
				}
				else if( code == ItemCode.STAMINA_03 ) {
					effectInfo +=  "APが少し回復するよ！\n\n";
				}
				else if( code == ItemCode.GUTS_01 ) {
					effectInfo +=  "ソウルが３回復する不思議な実。\n\n";
				}
				else {
					effectInfo +=  "ソウルが全回復する超不思議な実。\n\n";
				}
				// 現在の状態(それによっては使用不可)を記述
				// 現在完全に回復している
				if( !item.IsUseable() ) {
					// APが最大量
					if( code == ItemCode.STAMINA_01 || code == ItemCode.STAMINA_03 ) {
						// Unusable AP items append the current and maximum AP, for example
						// 120/120, right after the description.
						int nowAp = DataManager.user.player.staminaNow;
						int maxAp = DataManager.user.player.staminaMax;
						effectInfo += "（現在のAP "+nowAp+"/"+maxAp+"）";
					}
					// 超スタミナの実は
					else if( code == ItemCode.STAMINA_02 ) {
						// 踏破型かつ開催中
						if( DataManager.cover != null && DataManager.cover.isPlayable ) {
							// For STAMINA_02, the AP line is added only during a playable cover
							// event; otherwise the outside-event note stands alone.
							int nowAp = DataManager.user.player.staminaNow;
							int maxAp = DataManager.user.player.staminaMax;
							effectInfo += "\n\n（現在のAP "+nowAp+"/"+maxAp+"）";
						}
					}
					// ソウル最大量
					else {
						// GUTS_01 and GUTS_02 reach this branch, and the line prints powerMax as
						// both numbers.
						int maxSoul = DataManager.user.player.powerMax;
						effectInfo += "（現在のソウル "+maxSoul+"/"+maxSoul+"）";
					}
					// Both unusable cases end at SetItemInfo, which only shows the text and
					// re-enables the row's button when closed.
					SetItemInfo( item, effectInfo );
				}
				// 使用可能
				else {
					// The text built so far becomes the head of the prompt; UseRecoverItem appends
					// the fever banner, the item name and the status line.
					UseRecoverItem( item, effectInfo );
				}
				break;
			case ItemCode.REVIVAL_01:	// 復活草
			case ItemCode.REVIVAL_02:	// 小さなライフ
				// Revival items only get a description; this screen offers no use path for them.
				string help01 = "傷ついた者を癒す不思議な実。\n\n";
				help01 += "バトルでコンティニューするときに\n";
				help01 += "使用することができるよ！\n\n";
				help01 += NGUIFontColorTag.red + "※メインクエストで使うと\n";
				help01 += "パーティ全員のHPと攻撃力が大幅に増加！" + NGUIFontColorTag.ColorEnd;
				SetItemInfo( item, help01 );
				break;
			case ItemCode.TICKET_01:	// スーパーガチャチケット
			case ItemCode.TICKET_03:	// ガチャチケット
				string helpTcek01 = "酒場でガチャを引くときに\n";
				helpTcek01 += "使用することができるよ！";
				SetItemInfo( item, helpTcek01 );
				break;
			case ItemCode.TICKET_02:	// スタミナの巻物
				string helpTcket02 = "専用のガチャを引くときに\n";
				helpTcket02 += "使用することができるよ！";
				SetItemInfo( item, helpTcket02 );
				break;
			case ItemCode.TICKET_04:	// スーパーガチャチケット_S
				string helpTcket04 = "専用の特設ページに記載されている\n";
				helpTcket04 += "ＳＳＲアルカナと交換できるチケット！";
				SetItemInfo( item, helpTcket04 );
				break;
			// TICKET_04 and TICKET_05 show identical text through separate cases.
			case ItemCode.TICKET_05:	// スーパーガチャチケット_SS
				string helpTcket05 = "専用の特設ページに記載されている\n";
				helpTcket05 += "ＳＳＲアルカナと交換できるチケット！";
				SetItemInfo( item, helpTcket05 );
				break;
			case ItemCode.RING_01:		// リング
				string helpRing1 = "リングSHOPでアイテムやアルカナと\n";
				helpRing1 += "交換するときに使用することができるよ。";
				SetItemInfo( item, helpRing1 );
				break;
			case ItemCode.COIN_04:		// カジノコイン
				string helpCCoin = "カジノで挑戦するときに\n";
				helpCCoin += "使用することができるよ！";
				SetItemInfo( item, helpCCoin );
				break;
			case ItemCode.HORNOR_01:	// 名誉ポイント　
				string helpHornor = "討伐戦ショップでアイテムやアルカナと\n";
				helpHornor += "交換するときに使用することができるよ。";
				SetItemInfo( item, helpHornor );
				break;
			case ItemCode.PIPE_01:	// 輝く笛
			case ItemCode.PIPE_02:	// 速攻Ｂ変換笛
				string helpPipe = "使用すると、";
				if( code == ItemCode.PIPE_01 ) {
					helpPipe += "ブレイブが３回復する不思議な笛。\n\n";
				}
				else if( code == ItemCode.PIPE_02 ) {
					helpPipe += NGUIFontColorTag.red + "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ" + NGUIFontColorTag.ColorEnd + "が発動します。\n";
					helpPipe += "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ中は\n";
					helpPipe += "・ブレイブを消費せずに討伐に挑戦でき、\n　常に全力攻撃が可能\n";
					helpPipe += "・バトルで獲得する名誉ポイントが増加\n";
					helpPipe += "・ボーナス拠点の出現率が上昇\n";
					helpPipe += "・ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ終了後、ブレイブが全回復\n\n";
				}
				// Usable pipes go to the prompt, whose confirm step later sends PIPE_01 to
				// UseConquestItem and PIPE_02 to EntryBraveryTime.
				if( item.IsUseable() ) {
					// 実使用処理へ
					UseRecoverItem( item, helpPipe );
				}
				else {
					// 現在のブレイブ m_conquest_cmd_max
					int cmdMax = 6;
					// The brave maximum defaults to 6 and is replaced by cmdMax when a current
					// conquest event exists. The line prints that maximum on both sides.
					if( DataManager.conquest.getCurrentCoquestEventData() != null ) {
						cmdMax = DataManager.conquest.getCurrentCoquestEventData().cmdMax;
					}
					helpPipe += "（現在のブレイブ "+cmdMax+"/"+cmdMax+"）";
					SetItemInfo( item, helpPipe );
				}
				break;
			case ItemCode.STONE_PIECE:	// ガチャの欠片
				string helpGPiece = "５００枚集めると\n";
				helpGPiece += "ガチャを１回引くことができるよ！";
				SetItemInfo( item, helpGPiece );
				break;
			case ItemCode.EXP_UP_01:	// 結晶像 
			case ItemCode.EXP_UP_02:	// ラン
				string helpExpUp = "使用すると、";
				helpExpUp += "２時間、APを消費するクエストの\n";
				helpExpUp += "キャラクター経験値が上昇する不思議な像。\n\n";
				helpExpUp += NGUIFontColorTag.red + "※チャレンジクエストと監獄カジノでは、\n";
				helpExpUp += "キャラクター経験値が入りません。" + NGUIFontColorTag.ColorEnd + "\n\n";
				helpExpUp += "出撃パーティを選択する時に使用できるよ！";
				SetItemInfo( item, helpExpUp );
				break;
			case ItemCode.COST_UP_SILVER_01:	// 銀の巻物小
			case ItemCode.COST_UP_SILVER_02:	// 銀の巻物中
			case ItemCode.COST_UP_SILVER_03:	// 銀の巻物大
				string helpCostUpSilver = "使用すると、";
				// Only the duration differs across the three scroll sizes; the target cost of 70
				// and the note are shared.
				if( code == ItemCode.COST_UP_SILVER_01) {
					helpCostUpSilver += "３日間、パーティの最大コストが\n";
				}
				else if( code == ItemCode.COST_UP_SILVER_02) {
					helpCostUpSilver += "７日間、パーティの最大コストが\n";
				}
				else if( code == ItemCode.COST_UP_SILVER_03) {
					helpCostUpSilver += "３０日間、パーティの最大コストが\n";
				}
				helpCostUpSilver += "７０になる不思議な巻物。\n\n";
				helpCostUpSilver += NGUIFontColorTag.red + "※現在の最大コストが７０以上の場合、\nパーティの最大コストが１増える効果になります。" + NGUIFontColorTag.ColorEnd + "\n\n";
				helpCostUpSilver += "パーティ編成時に使用できるよ！";
				SetItemInfo( item, helpCostUpSilver );
				break;
			case ItemCode.COST_UP_GOLD_01:	// 金の巻物小
			case ItemCode.COST_UP_GOLD_02:	// 金の巻物中
			case ItemCode.COST_UP_GOLD_03:	// 金の巻物大
				string helpCostUpGold = "使用すると、";
				// As with the silver scrolls, only the duration varies; the target cost here is
				// 110.
				if( code == ItemCode.COST_UP_GOLD_01) {
					helpCostUpGold += "３日間、パーティの最大コストが\n";
				}
				else if( code == ItemCode.COST_UP_GOLD_02) {
					helpCostUpGold += "７日間、パーティの最大コストが\n";
				}
				else if( code == ItemCode.COST_UP_GOLD_03) {
					helpCostUpGold += "３０日間、パーティの最大コストが\n";
				}
				helpCostUpGold += "１１０になる不思議な巻物。\n\n";
				helpCostUpGold += NGUIFontColorTag.red + "※現在の最大コストが１１０以上の場合、\nパーティの最大コストが１増える効果になります。" + NGUIFontColorTag.ColorEnd + "\n\n";
				helpCostUpGold += "パーティ編成時に使用できるよ！";
				SetItemInfo( item, helpCostUpGold );
				break;
			case ItemCode.ATK_UP_01:	// 火の秘薬
			case ItemCode.DEF_UP_01:	// 水の秘薬
			case ItemCode.SPD_UP_01:	// 風の秘薬
				string helpBoran = "使用すると、";
				// The three potions share the duration, the note and the closing line; only the
				// boosted stat differs.
				if( code == ItemCode.ATK_UP_01) {
					helpBoran += "１０分間パーティ全員の\n";
					helpBoran += "ATKが上昇する不思議な薬。\n\n";
					helpBoran += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n";
					helpBoran += "出撃パーティを選択する時に使用できるよ！";
				}
				else if( code == ItemCode.DEF_UP_01) {
					helpBoran += "１０分間パーティ全員の\n";
					helpBoran += "HPが上昇する不思議な薬。\n\n";
					helpBoran += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n";
					helpBoran += "出撃パーティを選択する時に使用できるよ！";
				}
				else {
					helpBoran += "１０分間パーティ全員の\n";
					helpBoran += "移動速度が上昇する不思議な薬。\n\n";
					helpBoran += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n";
					helpBoran += "出撃パーティを選択する時に使用できるよ！";
				}
				SetItemInfo( item, helpBoran );
				break;
			case ItemCode.STATUE_01: // 大きなランタン像
				string time = string.Empty;
				// exp_up is treated as seconds and shown in the largest whole unit using integer
				// division. For example, 172800 gives 2日間, 7200 gives 2時間, 1800 gives 30分間, and
				// 90000 truncates to 1日間.
				int expUpTime = DataManager.config.exp_up;
				if( expUpTime >= 60*60*24 ) {
					time = (expUpTime / (60*60*24) ) + "日間";
				}
				else if( expUpTime >= 60*60 ) {
					time = (expUpTime / (60*60) ) + "時間";
				}
				else {
					time = (expUpTime / (60) ) + "分間";
				}
				string help14 = "バトルで獲得できるキャラクター経験値が増加！\n";
				help14 += "効果は、使用直後から" + NGUIFontColorTag.red + time + NGUIFontColorTag.ColorEnd + "です。";
				// Unlike the fruits, the statue appends its own blank lines before handing the
				// text to UseRecoverItem.
				if( item.IsUseable() ) {
					help14 += "\n\n";
					UseRecoverItem( item, help14 );
				} else {
					SetItemInfo( item, help14 );
				}
				break;
			case ItemCode.UZU_CHALLENGE_RECOVER: // 深淵の渦挑戦者
				string help15 = "使用すると、深淵の渦に挑戦できる\n";
				help15 += "不思議な宝玉。";
				SetItemInfo( item, help15 );
				break;
			default:
				// 1001番以降のガチャチケットには所属名を表記する
				if( (int)code >= 1001 ) {
					string helpSupGcha = string.Empty;
					// placeID is the offset from 1001, so code 1003 gives 2. For placeID 7 or 8
					// the lookup uses placeID + 1, so code 1008 asks for place 8 and code 1009 for
					// place 9.
					int placeID = ((int)code - 1001);
					if( placeID == 7 || placeID == 8 ) {
						helpSupGcha = DataManager.map.getCharaPlaceName( placeID + 1 );
					}
					else {
						helpSupGcha = DataManager.map.getCharaPlaceName( placeID );
					}
					helpSupGcha += "のガチャで\n";
					helpSupGcha += "ＳＲ以上のアルカナを引くことができるよ！";
					SetItemInfo( item, helpSupGcha );
				}
				break;
			}
		}
	}

	/// <summary>
	/// アイテム説明ダイアログを作成する
	/// </summary>
	/// <param name="item">対象のアイテム</param>
	/// <param name="msg">表示する説明文</param>
	private void SetItemInfo( ItemListItem item, string msg ) {
		// ダイアログと表示情報を作成
		CreateCommonDialog();
		// Any open common dialog is reused and filled with this text; the callback ignores ret and
		// treats every close the same way.
		_commonDialog.SetCommonDialog( (bool ret) => {	// OK
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			// DebugUtils.Assert only reports. This check relies on Unity's overloaded equality,
			// which treats a destroyed component as null, and ends the callback when the panel is
			// gone.
			if( this == null ) { return; }
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			// ダイアログを削除
			_commonDialog.Dismiss( true );
			// Clearing the field after Dismiss lets the next CreateCommonDialog build a new dialog
			// instead of handing back a dismissed one.
			_commonDialog = null;
			// アイテムのボタンを再度有効にする
			item.EnableButton( true );
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false );
		// The button text is set after SetCommonDialog, on the dialog that call just configured.
		_commonDialog.SetOKButtonTxt( "OK" );
	}

	/// <summary>
	/// SoulStone系精霊石イベントで参照するダイアログを作成する
	/// </summary>
	/// <param name="item">使用するアイテム</param>
	private void SetStoneInfo( ItemListItem item ) {
	// アイテム説明＋使用確認メッセージを構築
		string help14 = "精霊の力が宿った不思議な石。\n\n";
		help14 += "APを回復するときや、ガチャを引くときなどに\n";
		help14 += "使用することができるよ！";
		// ダイアログと表示情報を作成
		CreateCommonDialog();
		// ret is false when the second button, labelled 内訳 below, is pressed. Either way the
		// dialog is closed and the row re-enabled first.
		_commonDialog.SetCommonDialog( (bool ret) => {	// OK
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			// ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// アイテムのボタンを再度有効にする
			item.EnableButton( true );
			// 内訳が選択されていればWebウィンドウを立ち上げて内訳ページを表示する
			if( !ret ) {
				// The web dialog is a separate object from _commonDialog, so it opens after the
				// common dialog has already been dismissed and cleared.
				CreateWebDialog();
				_webDialog.SetWebViewDialog( (bool sel) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					// A close callback arriving after _webDialog has been cleared returns early
					// instead of dismissing twice.
					if( _webDialog == null ) { return; }
					_webDialog.Dismiss( true );
					_webDialog = null;
				}, "精霊石の内訳", DataManager.accessor.getWebURL("web/support/stone_info") );
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, help14, true, true );
		_commonDialog.SetOKButtonTxt( "OK" );
		_commonDialog.SetCancelButtonTxt( "内訳" );
	}
	/// <summary>
	/// 回復アイテムを使用できる状態になっていた場合の使用確認を行う
	/// </summary>
	/// <param name="item">使用するアイテム</param>
	/// <param name="effectInfo">アイテムの説明文</param>
	private void UseRecoverItem( ItemListItem item, string effectInfo ) {
		// useItemID is captured before the dialog is built, so the confirm callback dispatches on
		// the ID shown in the prompt.
		int useItemID = item.GetItemId();
		string help = effectInfo;
		bool feverReset = false;
		if( useItemID == (int)ItemCode.STAMINA_02 ) {	// 超スタミナの実
			// Only STAMINA_02 gets a banner, for GreatFever or Fever; with FeverType.None nothing
			// is added.
			if( DataManager.cover.feverMode == FeverType.GreatFever ) {
				help += NGUIFontColorTag.red + "GREAT FEVER TIME 中！" + NGUIFontColorTag.ColorEnd + "\n";
				feverReset = true;
			}
			else if( DataManager.cover.feverMode == FeverType.Fever ) {
				help += NGUIFontColorTag.red + "FEVER TIME 中！" + NGUIFontColorTag.ColorEnd + "\n";
				feverReset = true;
			}
		}
		// ステータスも記述
		help += NGUIFontColorTag.green +  DataManager.item.GetName(useItemID) + NGUIFontColorTag.ColorEnd +  "を使用しますか？\n";
		// 現在の状態を記述
		if( useItemID == (int)ItemCode.STAMINA_01 					// 体力草
			|| useItemID == (int)ItemCode.STAMINA_02 				// 超スタミナの実
			|| useItemID == (int)ItemCode.STAMINA_03 ) {			// 超スタミナの実・小
			// The status line follows the item family: AP for STAMINA_01/02/03, soul for
			// GUTS_01/02, brave for PIPE_01/02. STATUE_01 gets none.
			int nowAp = DataManager.user.player.staminaNow;
			int maxAp = DataManager.user.player.staminaMax;
			help += "（現在のAP "+nowAp+"/"+maxAp+"）\n";
		}
		else if( useItemID == (int)ItemCode.GUTS_01 			// 気合草
				  || useItemID == (int)ItemCode.GUTS_02 ) {		// 超ガッツの実
			int nowBp = DataManager.user.player.powerNow;
			int maxBp = DataManager.user.player.powerMax;
			help += "（現在のソウル "+nowBp+"/"+maxBp+"）";
		}
		else if( useItemID == (int)ItemCode.PIPE_01 			// 輝く笛
				  || useItemID == (int)ItemCode.PIPE_02 ) {		// 速攻Ｂ変換笛
			// 現在のブレイブ
			int nowCp = DataManager.conquest.braveNow;
			// As in OnTapItem, the brave maximum is 6 unless the current conquest event provides
			// cmdMax; the current value comes from braveNow.
			int maxCp = 6;
			if( DataManager.conquest.getCurrentCoquestEventData() != null ) {
				maxCp = DataManager.conquest.getCurrentCoquestEventData().cmdMax;
			}
			help += "（現在のブレイブ "+nowCp+"/"+maxCp+"）";
		}
		// ダイアログと表示情報を作成
		CreateCommonDialog();
		// The prompt is not dismissed when 使う is pressed. Each request handler dismisses it once
		// the server answers, so it stays on screen behind the progress icon.
		_commonDialog.SetCommonDialog( (bool sel) => {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			if( sel ) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// 体力草、超スタミナの実、超スタミナの実・小、秘伝で分岐
				if( useItemID == (int)ItemCode.STAMINA_01 				// 体力草
					|| useItemID == (int)ItemCode.STAMINA_03 ) {		// 超スタミナの実・小
					RecoverAP( useItemID );
				}
				else if( useItemID == (int)ItemCode.GUTS_01 			// 気合草
						  || useItemID == (int)ItemCode.GUTS_02 ) {		// 超ガッツの実
					RecoverSoul( useItemID );
				}
				else if( useItemID == (int)ItemCode.STAMINA_02 			// 超スタミナの実
						  || useItemID == (int)ItemCode.STATUE_01 ) { 	// 大きなランタン像
					// Usability is checked again at confirm time. STATUE_01 proceeds only if still
					// usable, while STAMINA_02 always goes to UseItem and relies on the server's
					// answer.
					bool use = item.IsUseable();
					bool validCover = false;
					if( useItemID == (int)ItemCode.STAMINA_02 ) { 		// 超スタミナの実
						validCover = DataManager.cover != null && !(DataManager.cover.feverMode == FeverType.None);
					}
					
					if( (useItemID == (int)ItemCode.STATUE_01 && use ) || useItemID == (int)ItemCode.STAMINA_02 ) {
						UseItem( useItemID );
					} else {
						// On refusal the prompt is closed here, because no request handler will
						// run to do it; the error window's OK re-enables the row.
						_commonDialog.Dismiss( true );
						_commonDialog = null;
						help = "アイテムが使用できませんでした。\n再度選択してみてください。";
						SequenceManager.SetErrorWindow( (bool isOK) => {
							DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
							if( this == null ) { return; }
							// アイテムのボタンを再度有効にする
							item.EnableButton( true );
						}, help, "OK", null );
					}
						
				}
				else if( useItemID == (int)ItemCode.PIPE_01 ) {			// 輝く笛
					UseConquestItem( useItemID );
				}
				else if( useItemID == (int)ItemCode.PIPE_02 ) {			// 速攻Ｂ変換笛
					EntryBraveryTime();
				}

			}
			else {
				// Cancelling closes the dialog without sending any request, and the list is not
				// rebuilt.
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				// ダイアログを削除
				_commonDialog.Dismiss( true );
				_commonDialog = null;
				// アイテムのボタンを再度有効にする
				item.EnableButton( true );
			}
			
		}, PanelCommonDialog.TitleType.None, string.Empty, help, true, true );
		_commonDialog.SetOKButtonTxt( "使う" );
		_commonDialog.SetCancelButtonTxt( "やめる" );
	}

	/// <summary>
	/// 汎用ダイアログを作成する
	/// </summary>
	private void CreateCommonDialog() {
		// ダイアログが存在しない場合は作成する
		if( _commonDialog == null ) {
			// The dialog is added under this panel's parent rather than the panel itself, and
			// placed at local z -10. A non-null _commonDialog means a dialog already exists and is
			// reused.
			GameObject dialog = NGUITools.AddChild( this.transform.parent.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			dialog.name = "Panel_Common";
			Vector3 pos = dialog.transform.localPosition;
			pos.z = -10;
			dialog.transform.localPosition = pos;
			_commonDialog = dialog.GetComponent<PanelCommonDialog>();
		}
	}
	
	/// <summary>
	/// ウェブダイアログを作成する
	/// </summary>
	private void CreateWebDialog() {
		// ダイアログが存在しない場合は作成する
		if( _webDialog == null ) {
			// Unlike the common dialog, the web dialog is instantiated without a parent.
			GameObject dialog = (GameObject)Instantiate( Resources.Load( "2D/Prefab/Common/Panel_Web" ) );
			dialog.name = "Panel_Web";
			_webDialog = dialog.GetComponent<PanelWebDialog>();
		}
	}

	/// <summary>
	/// AP 回復アイテムを使用する
	/// </summary>
	/// <param name="useItemID">アイテムのコード</param>
	private void RecoverAP( int useItemID ) {
		// The progress icon stays up until the response callback hides it. The callback hides it
		// before the null guard, so the icon clears even when the panel is gone.
		SequenceManager.ShowProgressIcon( true );
		// レスポンスの内容に関わらず処理を終了したいのでクロージャを作る
		DataManager.accessor.recoverAP( (DP_RESULT res) => {
			// インジケータを非表示にして操作可に戻す
			SequenceManager.ShowProgressIcon( false );
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			// Past this guard, the prompt still open from UseRecoverItem is dismissed and cleared
			// before the result is examined.
			if( this == null ) { return; }
			// 使用確認ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// 正常に処理が終了していたらリストを最新の状態にする
			if( res == DP_RESULT.OK ) {
				InitItemList();
			}
			// サーバからエラーが返った場合はエラーメッセージ
			else {
				// ERR_USER_FULL_STAMINA and ERR_TOO_MANY_RECOVER_ITEM both show the full-AP
				// message; every other failure keeps the generic text.
				string msg = "アイテムが使用出来なかったため、\nAPの回復ができませんでした。\n\nもう一度選択してください。";
				if( res == DP_RESULT.ERR_USER_FULL_STAMINA
					|| res == DP_RESULT.ERR_TOO_MANY_RECOVER_ITEM
				) {
					msg = "すでにAPがMAXのため、\nアイテムの使用は出来ません。";
				}
				// The list is also rebuilt after an error, once OK closes the window, so counts
				// match the server either way.
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, msg, "OK", null );
			}
		}, ITEMUSE_TYPE.USE_ITEM, useItemID, 1 );
	}

	/// <summary>
	/// ソウルを回復するアイテムを使用する
	/// </summary>
	/// <param name="itemId">アイテムのコード</param>
	private void RecoverSoul( int itemId ) {
		// This follows the same flow as RecoverAP but calls recoverBP without a count argument;
		// only ERR_USER_FULL_POWER gets its own message.
		SequenceManager.ShowProgressIcon( true );
		// レスポンスの内容に関わらず処理を終了したいのでクロージャを作る
		DataManager.accessor.recoverBP( (DP_RESULT res) => {
			// インジケータを非表示にして操作可に戻す
			SequenceManager.ShowProgressIcon( false );
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			// 使用確認ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// 正常に処理が終了していたらリストを最新の状態にする
			if( res == DP_RESULT.OK ) {
				InitItemList();
			}
			// サーバからエラーが返った場合はエラーメッセージ
			else {
				string msg = "アイテムが使用出来なかったため、\nAPの回復ができませんでした。\n\nもう一度選択してください。";
				if( res == DP_RESULT.ERR_USER_FULL_POWER ) {
					msg = "すでにソウルがMAXのため、\nアイテムの使用は出来ません。";
				}
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, msg, "OK", null );
			}
		}, ITEMUSE_TYPE.USE_ITEM, itemId );
	}

	/// <summary>
	/// サーバにアイテム使用を申請する
	/// </summary>
	/// <param name="itemCode">アイテムコード</param>
	private void UseItem( int itemCode ) {
		// This is a generic use request that passes the code and 0; unlike the recover calls, no
		// ITEMUSE_TYPE is passed.
		SequenceManager.ShowProgressIcon( true );
		// レスポンスの内容に関わらず処理を終了したいのでクロージャを作る
		DataManager.accessor.useItem( (DP_RESULT res) => {
			// インジケータを非表示にして操作可に戻す
			SequenceManager.ShowProgressIcon( false );
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			// 使用確認ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// 正常に処理が終了していたらリストを最新の状態にする
			if( res == DP_RESULT.OK ) {
				// After a successful STAMINA_02 use with a cover present, hasFeverEffect selects
				// the full effect, whose end handler rebuilds the list. Otherwise, when
				// cover.fever exists, a message dialog is shown whose OK rebuilds the list.
				if( itemCode == (int)ItemCode.STAMINA_02 && DataManager.cover != null ) {	
					// 踏破型リワード生成
					if( DataManager.cover.hasFeverEffect() ) {
						ShowCoverFeverEffect();
					}
					else if( DataManager.cover.fever != null ) {
						string msg = string.Empty;
						// isOpen chooses between the extension message and the AP-only message
						// saying the event period has ended.
						if( DataManager.cover.isOpen ) {
							msg = "FEVER TIME を延長しました";
						}
						else {
							msg = "AP を回復しました\n";
							msg += NGUIFontColorTag.red + "イベント期間が終了したため" + NGUIFontColorTag.ColorEnd +  "\n";
							msg += NGUIFontColorTag.red + "FEVER TIME は発生しません" + NGUIFontColorTag.ColorEnd +  "\n";
						}
						// The prompt was cleared above, so this builds a new dialog for the
						// result.
						CreateCommonDialog();
						_commonDialog.SetCommonDialog((bool result) => {
							DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
							if( this == null ) { return; }
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							// ダイアログを削除
							_commonDialog.Dismiss( true );
							_commonDialog = null;
							InitItemList();
						}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
						_commonDialog.SetOKButtonTxt("OK");
					}
				}
				else {
					InitItemList();
				}
			}
			// サーバからエラーが返った場合はエラーメッセージ
			else {
				// ERR_ITEM_FEVER_FINISHED gets a fever-specific message and any other code gets
				// the generic one; in both cases OK rebuilds the list.
				string msg = "エラーが発生しました。\n再度選択してみてください。";
				if( res == DP_RESULT.ERR_ITEM_FEVER_FINISHED ) {
					msg = "FEVER TIMEが終了したため、\n超スタミナの実は使用しませんでした。";
				}
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, msg, "OK", null );
			}
		}, itemCode, 0 );
	}

	/// <summary>
	/// 討伐戦アイテムによる討伐戦ブレイブ回復処理
	/// </summary>
	/// <param name="itemId">アイテムID</param>
	private void UseConquestItem( int itemId ) {
		// Brave is recovered through recoverCP with a count of 1. Success and both failure
		// branches all end in InitItemList, with ERR_SUBJUGATION_FULL_CP getting its own message.
		SequenceManager.ShowProgressIcon( true );
		// 最大回復数には関係なく実行したいのでクロージャを作る
		DataManager.accessor.recoverCP( (DP_RESULT res) => {
			// インジケータを非表示にして操作可に戻す
			SequenceManager.ShowProgressIcon( false );
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			// 使用確認ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// 成功時
			if( res == DP_RESULT.OK ) {
				InitItemList();
			}
			// 失敗時
			else if( res == DP_RESULT.ERR_SUBJUGATION_FULL_CP ) {
				// 全回復しているため、アイテムを使用しませんでした
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, "すでにブレイブが全回復しているため、\nアイテムは使用しませんでした。", "OK", null );
			}
			else {
				// それ以外のエラー
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, "アイテムが使えなかったため、\nブレイブの回復ができませんでした。\nもう一度選択してください", "OK", null );
			}
		}, ITEMUSE_TYPE.USE_ITEM, itemId, 1 );
	}

	// BRAVERYTIME
	/// <summary>
	/// ＢＲＡＶＥＬＹ ＴＩＭＥの発動を申請する
	/// </summary>
	private void EntryBraveryTime() {
		// No item ID is sent; the request itself starts BRAVELY TIME.
		SequenceManager.ShowProgressIcon( true );
		// 最大回復数には関係なく実行したいのでクロージャを作る
		DataManager.accessor.entryBraveryTime( (DP_RESULT res) => {
			// インジケータを非表示にして操作可に戻す
			SequenceManager.ShowProgressIcon( false );
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) { return; }
			// 使用確認ダイアログを削除
			_commonDialog.Dismiss( true );
			_commonDialog = null;
			// 成功時
			if( res == DP_RESULT.OK ) {
				// プレイ可能期間
				int sec = DataManager.conquest.braveryTime;
				// braveryTime is split into minutes and seconds, so 125 gives 2 and 5, formatted
				// as " 2：05". {0,2} pads the minutes to two characters with a space, and D2 pads
				// the seconds with a zero.
				int min = (int)sec/60;
				int offsetSec = sec%60;
				string strTime = string.Format( "{0,2}：{1:D2}", min, offsetSec );
				// 開演SE
				SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
				string msg = "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥが発動しました！\n";
				msg += "この間に討伐戦をどんどん進めましょう！\n\n";
				msg += "残りＢＲＡＶＥＬＹ\u3000ＴＩＭＥ\u3000" + strTime;
				CreateCommonDialog();
				_commonDialog.SetCommonDialog((bool result) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					// ダイアログを削除
					_commonDialog.Dismiss( true );
					_commonDialog = null;
					// The list is rebuilt only when the callback's result is true.
					if( result ) {
						InitItemList();
					}
				}, PanelCommonDialog.TitleType.CommonBase, "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ開始！", msg, true, false);
				_commonDialog.SetOKButtonTxt("OK");
			}
			else if( res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED ) {
				// When the border quest is unfinished, a plain notice is shown and the list is
				// left as it is.
				CreateCommonDialog();
				_commonDialog.SetCommonDialog((bool ok) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					// ダイアログを削除
					_commonDialog.Dismiss( true );
					_commonDialog = null;
				}, PanelCommonDialog.TitleType.None, string.Empty, "討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。", true, false);
				_commonDialog.SetOKButtonTxt("OK");
			}
			else {
				// それ以外のエラー
				SequenceManager.SetErrorWindow( (bool isOK) => {
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) { return; }
					InitItemList();
				}, "エラーが発生しました。\n再度選択してみてください。", "OK", null );
			}
		} );
	}

	/// <summary>
	/// 踏破型リワード演出を行う
	/// </summary>
	private void ShowCoverFeverEffect() {
		// フェードアウト
		SoundManager.GetBgmPlayer().FadeOut( 0.2f, 0.3f );
		// 開演SE
		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
		// 演出生成
		if( _feverEffect == null ) {
			// The effect panel is created under _nullEffect only when none is held, and the field
			// keeps it until EndFeverEffect sets it to null.
			GameObject work = NGUITools.AddChild( _nullEffect, Resources.Load( "2D/Prefab/NetEvent/Panel_Travel_Fever" ) as GameObject );
			// Initialize receives this GameObject and the string "EndFeverEffect", which is the
			// only reference in this class to the method that ends the effect.
			_feverEffect = work.GetComponent<PanelFeverEffect>();
		}
		// 演出開始
		_feverEffect.Initialize( DataManager.cover.fever.type, DataManager.cover.feverText, this.gameObject, "EndFeverEffect" );
	}
	/// <summary>
	/// 踏破型リワード演出の終了を受け取る
	/// </summary>
	private void EndFeverEffect() {
		// リストを更新
		InitItemList();
		// 演出中断しても次に出てこないようにフィーバー情報をクリアする
		DataManager.cover.clearFeverModeEffect();
		// BGMをフェードインする
		SoundManager.GetBgmPlayer().FadeIn( 0.2f );
		//FeverEffect終了
		_feverEffect = null;
	}

	/// <summary>
	/// フィーバー演出中かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is show fever time; otherwise, <c>false</c>.</returns>
	public bool IsShowFeverTime(){
		// Returns true from ShowCoverFeverEffect until EndFeverEffect sets the field to null, that
		// is, while the fever effect panel is held.
		return _feverEffect != null;
	}

#endregion コールバック

#endregion // コールバック
}
