/*
 * Static hit tests between a character and a circle or a centered rectangle, each widening the
 * character's body radius by its status scale and a caller rate. The list versions filter the
 * caller's list in place, keeping hits and returning the count left.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BattleHitUtil {
	/// <summary>
	/// キャラ衝突判定：円形
	/// </summary>
	public static bool IsHit_Circle(CharaBehavior chara, Vector3 center, float radius, float charaRadiusRate) {
		// キャラ中心座標との距離
		float sqrLength = (center - chara.cachedTransform.position).sqrMagnitude;
		// Reach is the effective body radius plus the circle radius, compared squared to skip a
		// square root: body 1, status 1.5, rate 1, radius 2 give len 3.5.
		float len = ((chara._param.bodyRadius * chara._param.statusBodyRadius) * charaRadiusRate) + radius;
		return (sqrLength < (len * len));
	}

	public static bool IsHit_Circle(CharaBehavior chara, Vector3 center, float radius, float charaRadiusRate, out float length) {
		// キャラ中心座標との距離
		length = (center - chara.cachedTransform.position).magnitude;
		float len = ((chara._param.bodyRadius * chara._param.statusBodyRadius) * charaRadiusRate) + radius;
		return (length < len);
	}

	/// <summary>
	/// キャラ衝突チェック：リスト用
	/// </summary>
	public static int CheckHitList_Circle(List<CharaBehavior> charaList, Vector3 center, float radius, float charaRadiusRate) {
		// 逆から要素を削除していく
		for (int i = charaList.Count - 1; i >= 0; --i) {
			// 取得
			CharaBehavior c = charaList[i];
			// Null entries are neither tested nor removed, so they still count in the returned
			// total.
			if (c == null) {
				continue;
			}
			// 判定
			if (!IsHit_Circle(c, center, radius, charaRadiusRate)) {
				// 当たっていないのでリストから削除
				charaList.Remove(c);
			}
		}
		return charaList.Count;
	}

	/// <summary>
	/// xxyyzzvデータをRectに変更する
	/// </summary>
	public static Rect ConvXXYYZZVtoRect(int xxyyzzv, Vector3 charaPos, bool bDirLeft) {
		// xx:横幅を10で割った値
		// yy:縦幅を10で割った値
		// zz:X軸オフセット/Y軸オフセット ※10で割った値
		// v:調整方法 0:指定値  1:X軸調整  2:Y軸調整  3:XY軸調整
		Rect hitRect = new Rect();
		// For 1234561: width 12/10=1.2, height 34/10=3.4, offset 56/10=5.6, mode 1; only the
		// offset keeps a negative code's sign.
		hitRect.width = Mathf.Abs(xxyyzzv / 100000) / 10f;
		hitRect.height = Mathf.Abs(xxyyzzv / 1000 % 100) / 10f;
		float posX = xxyyzzv / 10 % 100 / 10f;
		int cam = Mathf.Abs(xxyyzzv % 10);
		if (bDirLeft) {
			posX = -posX;
		}
		// The rect's y carries world Z, and x/y act as the center, not the corner, in IsHit_Rect.
		hitRect.y = charaPos.z;
		hitRect.x = charaPos.x + posX;

		switch (cam) {
		// Any mode outside 1 to 3 leaves the position unclamped.
		default:
		case 0:
			// 指定値の中心
			break;
		case 1:
			// X軸調整
			hitRect.x = GroundManager.ClampPosX(hitRect.x, hitRect.width);
			break;
		case 2:
			// Y軸調整
			hitRect.y = GroundManager.ClampPosZ(hitRect.y, hitRect.height);
			break;
		case 3:
			// XY軸調整
			hitRect.x = GroundManager.ClampPosX(hitRect.x, hitRect.width);
			hitRect.y = GroundManager.ClampPosZ(hitRect.y, hitRect.height);
			break;
		}
		return hitRect;
	}

	/// <summary>
	/// キャラ衝突判定：四角形
	/// </summary>
	public static bool IsHit_Rect(CharaBehavior chara, ref Rect rect, float charaRadiusRate) {
		// キャラの移動サイズと矩形を足した値
		float range = (chara._param.bodyRadius * chara._param.statusBodyRadius) * charaRadiusRate;
		Vector3 charaPos = chara.cachedTransform.position;

		// Rectの中心とキャラの距離を横縦で比較する
		float distanceX = Mathf.Abs(charaPos.x - rect.x);
		float distanceZ = Mathf.Abs(charaPos.z - rect.y);

		// 横が矩形の横 + キャラの移動サイズより大きいと当たらない
		if( distanceX > (range+(rect.width*0.5f)) ) {
			return false;
		}
		// 縦が矩形の縦 + キャラの移動サイズより大きいと当たらない
		if( distanceZ > (range+(rect.height*0.5f)) ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// キャラ衝突チェック：リスト用
	/// </summary>
	public static int CheckHitList_Rect(ref List<CharaBehavior> charaList, ref Rect rect, float charaRadiusRate) {
		// 逆から要素を削除していく
		for (int i = charaList.Count - 1; i >= 0; --i) {
			// 取得
			CharaBehavior c = charaList[i];
			if (c == null) {
				continue;
			}
			// 判定
			if(!IsHit_Rect(c, ref rect, charaRadiusRate)) {
				// 当たっていないのでリストから削除
				charaList.Remove(c);
			}
		}
		return charaList.Count;
	}
}
