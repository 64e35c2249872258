/*
 * Lets the player drag an ally from one ground cell to another in battle. Pressing picks the ally
 * in the touched cell, and releasing asks it to walk to the cell under the finger, with any ally
 * already there handled by the swap mode. It also shows the selected character's skill range,
 * refreshed each frame while a marker is set.
 */
using UnityEngine;
using System.Collections.Generic;

//! バトルフィールドのドラッグ操作。味方キャラをつかんで別のマスへ動かす
/*!
フィールドのコライダーが受けたタッチ(UICamera.lastHit の地面の位置)で、近くの味方をつかみ、
離したマスへ歩かせる。そのマスに別の味方がいれば、入れ替え設定が kUse のときだけ位置を入れ替える。
kNoUse_EnemyPos では敵のエリアにも置ける。
*/
public class DragMarker : MonoBehaviour
{
	//! 入れ替え設定(PlayerPrefs "BST_SWAP" の値)
	public enum ePlayerSwapMode
	{
		kUse,				//!< 入れ替える
		kNoUse,				//!< 入れ替えない
		kNoUse_EnemyPos,	//!< 入れ替えず、敵のエリアにも置ける
	}

	public GameObject _resourceSquare;		//!< スキル範囲表示のマス
	public GameObject _resourceCircle;		//!< スキル範囲表示の円

	ePlayerSwapMode _swapMode = ePlayerSwapMode.kUse;
	CharaBehavior _dragChara;
	CharaMarker _rangeMarker;

	public ePlayerSwapMode PlayerSwapMode
	{
		get { return _swapMode; }
		set {
			_swapMode = value;
			// Saved at once, so the choice carries over to later battles.
			PlayerPrefs.SetInt("BST_SWAP", (int)value);
			PlayerPrefs.Save();
		}
	}

	public void initializeDragMarker()
	{
		// With no saved value this reads 0, which is kUse.
		_swapMode = (ePlayerSwapMode)PlayerPrefs.GetInt("BST_SWAP");
		ResetDrag();
	}

	//! つかんでいるキャラと範囲表示を放す
	public void ResetDrag()
	{
		_dragChara = null;
		_rangeMarker = null;
		CharaMarker.ClearRangeMark();
	}

	//! 選ばれているキャラのスキル範囲を出す
	public void DispSkillRange()
	{
		CharaBehavior chara = InterfaceManager.Get()._panelCharaInfo.GetCurrentChara();
		if (chara == null) {
			return;
		}
		_rangeMarker = chara.GetComponent<CharaMarker>();
		if (_rangeMarker != null) {
			_rangeMarker.DispSkillRange(_resourceSquare, _resourceCircle);
		}
	}

	void Update()
	{
		if (_rangeMarker != null) {
			_rangeMarker.DispSkillRange_Update(_resourceSquare, _resourceCircle);
		}
	}

	void OnPress(bool pressed)
	{
		if (!enabled) {
			return;
		}
		Vector3 pos = UICamera.lastHit.point;
		if (pressed) {
			_dragChara = findChara(pos, null);
			return;
		}
		// A character that died while held is dropped without moving.
		if (_dragChara == null || !_dragChara.IsAlive()) {
			_dragChara = null;
			return;
		}
		// A release outside the field is clamped to the nearest edge cell.
		int x = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth - 1);
		int z = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth - 1);
		if (_swapMode != ePlayerSwapMode.kNoUse_EnemyPos) {
			// Cells in front of frontLine are raised to it: with frontLine 3, a release at x 1
			// places the ally at x 3.
			x = Mathf.Max(x, GroundManager.frontLine);
		}
		Vector3 target = GroundManager.GetPos(x, z);
		CharaBehavior other = findChara(target, _dragChara);
		if (other != null && _swapMode == ePlayerSwapMode.kUse) {
			// The ally in the target cell is sent to the dragged ally's current cell, so the two
			// trade places.
			other.RequestMoveTarget(GroundManager.GetGroundPos(_dragChara.cachedTransform.position));
		}
		_dragChara.RequestMoveTarget(target);
		_dragChara = null;
	}

	//! pos のマスにいる生きた味方(except は除く)
	static CharaBehavior findChara(Vector3 pos, CharaBehavior except)
	{
		int x = GroundManager.GetGroundX(pos.x);
		int z = GroundManager.GetGroundZ(pos.z);
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, true, false, false);
		for (int i = 0; i < list.Count; i++) {
			Vector3 cpos = list[i].cachedTransform.position;
			if (list[i] != except && GroundManager.GetGroundX(cpos.x) == x && GroundManager.GetGroundZ(cpos.z) == z) {
				return list[i];
			}
		}
		return null;
	}
}
