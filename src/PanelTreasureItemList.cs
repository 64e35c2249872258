/*
 * Lays out a grid of treasure items and animates them in, driven by a per-frame sequence. The
 * normal path builds every non-special item with drop-in tweens, waits until all items report
 * their animation ended, waits one more second and sends OnItemListNormalEnd to the owner. The
 * special path places the non-special items at once and waits in SpecialWaitFade until FinishFade
 * is called. It then animates the special items after them and sends OnItemListSpecialEnd. Each
 * animated item's start delay is queued so that Update can play an opening sound as the item
 * starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelTreasureItemList : MonoBehaviour
{
	GameObject _ownerObject = null;

	public UIGrid _grid;

	List<ItemDetail>	_itemList = null;
	List<TreasureItemListItem> _treasureItemListItems = null;
	/// <summary>
	/// Start delays of animated items, ascending within one CreateItems call; Update plays one
	/// sound per frame for the front entry once _sequenseTime passes it.
	/// </summary>
	List<float> _SECounterList = null;

	enum Sequense
	{
		None,

		//! アイテム獲得時
		NormalStart,	// 初期化
		NormalWait,		// アイテム獲得待機
		NormalPost,		// 獲得後少し待つ
		//! レア出現！
		SpecialInit,		// 初期化
		SpecialWaitFade,	// バンザイ待機
		SpecialStart,		// アイテム演出
		SpecialWait,		// アイテム獲得待機

		End,	// 終了

		Max,
	};
	Sequense _seq = Sequense.None;
	
	/// <summary> アニメーションの経過時間 </summary>
	private float _sequenseTime			= 0.0f;

	public void Initialize(GameObject owner, List<ItemDetail> itemList, bool isSpecial)
	{
		_ownerObject = owner;

		if (null == itemList){
			return;
		}
		if (_treasureItemListItems == null) {
			_treasureItemListItems = new List<TreasureItemListItem>();
}

		_itemList = itemList;
		_SECounterList = new List<float>();

		// Centers the grid: 7 items with 5 per line give 2 lines of 5 columns, so the grid moves
		// left by 2 cell widths and up by half a cell height. With zero items the integer division
		// still yields one line and zero columns.
		int rarity = _itemList.Count;
		int maxLine = ((rarity - 1) / _grid.maxPerLine) + 1;
		int maxPerLine = (rarity >= _grid.maxPerLine) ? _grid.maxPerLine : (rarity % _grid.maxPerLine);
		float width = maxPerLine * _grid.cellWidth;
		float height = maxLine * _grid.cellHeight;

		Vector3 pos = _grid.transform.localPosition;
		pos.x -= width / 2f - _grid.cellWidth / 2f;
		pos.y += height / 2f - _grid.cellHeight / 2f;
		_grid.transform.localPosition = pos;

		SetSequence( (isSpecial) ? Sequense.SpecialInit : Sequense.NormalStart );
	}

	private void SetSequence(Sequense seq)
	{
		_seq = seq;
		_sequenseTime = 0.0f;
	}

	public bool isAnimationEnd()
	{
		for (int i=0; i<_treasureItemListItems.Count; i++) {
			var item = _treasureItemListItems[i];
			if (item.IsAnimationEnd() == false) {
				return false;
            }
        }
		return true;
    }

	public bool isTexutureReady()
	{
		// Items do not exist until the creation states have run, so readiness is false in them;
		// after that, every created item must report its texture ready, and an empty list counts
		// as ready.
		if (_seq == Sequense.NormalStart || _seq == Sequense.SpecialInit) {
			return false;
        }
		
		for (int i=0; i<_treasureItemListItems.Count; i++) {
			var item = _treasureItemListItems[i];
			if (item.IsTextureReady() == false) {
				return false;
            }
        }
		return true;
    }

	private void Update()
	{
		if (_SECounterList.Count > 0) {
			float time = _SECounterList[0];
			if (time < _sequenseTime) {
				SoundManager.GetSePlayer().PlaySE("SE_HOUSHU_OPEN_02");
				_SECounterList.RemoveAt(0);
			}
		}

		_sequenseTime += Time.deltaTime;

		switch (_seq) {
		case Sequense.None:
			break;

		//! アイテム獲得時
		case Sequense.NormalStart:		// 初期化
			CreateItems(false, true);
			// Resetting the time right after creation makes the queued sound delays count from
			// this point.
			SetSequence(Sequense.NormalWait);
			break;
		case Sequense.NormalWait:		// アイテム獲得待機
			if (isAnimationEnd()) {
				SetSequence(Sequense.NormalPost);
            }
			break;
		case Sequense.NormalPost:		// 獲得後少し待つ
			if (_sequenseTime > 1.0f) {
				_ownerObject.SendMessage("OnItemListNormalEnd");
				SetSequence(Sequense.End);
            }
			break;

		//! レア出現！
		case Sequense.SpecialInit:		// 初期化
			CreateItems(false, false);
			SetSequence(Sequense.SpecialWaitFade);
			break;
		// Remains here until FinishFade is called from outside.
		case Sequense.SpecialWaitFade:	// バンザイ待機
			break;
		case Sequense.SpecialStart:		// アイテム演出
			CreateItems(true, true);
			SetSequence(Sequense.SpecialWait);
			break;
		case Sequense.SpecialWait:		// アイテム獲得待機
			if (isAnimationEnd()) {
				SetSequence(Sequense.End);
				_ownerObject.SendMessage("OnItemListSpecialEnd");
            }
			break;

		case Sequense.End:		// 終了
			break;
		case Sequense.Max:
			break;
		}
	}

	public void FinishFade()
	{
		SetSequence(Sequense.SpecialStart);
    }

	private void CreateItems(bool isSpecial, bool isAnimation)
	{
		TreasureItemListItem item = null;
		GameObject prefab = null;
		GameObject obj = null;
		// createdSum is the count before this call, so delays restart at 0.2 s for the first new
		// item while grid slots continue after existing ones; with 5 normal items and 5 per line,
		// the first special item goes to row 1, column 0.
		int createdSum = _treasureItemListItems.Count;
		for (int i=0; i<_itemList.Count; i++){
			// レアリティによって分ける
			if (isSpecial) {
				if (_itemList[i].special == false) { // レアアイテムじゃなかったらスキップ
					continue;
				}
			}
			else {
				if (_itemList[i].special == true) { // レアアイテムだったらスキップ
					continue;
				}
			}

			// アイテム作成
			//資源から生成
			int createdCount = _treasureItemListItems.Count;
			if (prefab == null) {
				prefab = (GameObject)Resources.Load("2D/Prefab/Common/TreasureItemListItem");
			}
			obj = NGUITools.AddChild(_grid.gameObject, prefab);
 			item = obj.GetComponent<TreasureItemListItem>();
			item.Initialize(gameObject, _itemList[i], false);
			int v = createdCount / _grid.maxPerLine;
			int h = createdCount % _grid.maxPerLine;
			Vector3 pos = new Vector3(h * _grid.cellWidth, -(v) * _grid.cellHeight, 0.0f);

			if (isAnimation) {
				Vector3	scale = item.transform.localScale;
						scale.x = 0;
				item.transform.localScale = scale;	// 最初は表示しない様に

				// アニメSE
				var tp = item.gameObject.AddComponent<TweenPosition>();
				tp.from = pos;
				tp.to = pos;
				// Each item drops from 640 units above its slot over 0.2 s while its x scale grows
				// from 0 to 1 over 0.1 s, both after the same delay, which grows by 0.1 s per
				// item.
				tp.from.y = tp.from.y + 320.0f * 2.0f;
				tp.duration	= 0.2f;
				tp.delay = 0.1f * (createdCount - createdSum) + 0.2f; // アニメ開始タイミング
				tp.Play(true);
				tp.eventReceiver = item.gameObject;
				tp.callWhenFinished = "OnFinished";
				_SECounterList.Add(tp.delay);

				// 拡大
				var ts = item.gameObject.AddComponent<TweenScale>();
				ts.from = scale;
				ts.to = scale;
				ts.to.x = 1.0f;
				ts.duration	= 0.1f;
				ts.delay = 0.1f * (createdCount - createdSum) + 0.2f; // アニメ開始タイミング
				ts.Play(true);
			}
			else {
				// Without animation the item is placed directly and marked finished, so
				// isAnimationEnd does not wait for it.
				item.transform.localPosition = pos;
				item.SetAnimationEnd(true);
			}
			_treasureItemListItems.Add(item);
		}
	}

	// アニメスタート
	private void TweenPlay()
	{
		for (int i = 0; i < _treasureItemListItems.Count; i++){
			TreasureItemListItem item = _treasureItemListItems[i];
			item.TweenPlay();
		}
	}

}
