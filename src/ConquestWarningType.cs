//-----------------------------------------------------------
// 軍団戦の出撃拠点で遠征キャラが離反する時に脱退する、
// 出撃拠点の場所を矢印で教える時の種類判別用の列挙
//-----------------------------------------------------------
using UnityEngine;

public enum ConquestWarningType {
	ExpeditionParty = 0, // 出撃拠点が自分の居る拠点なら、矢印などを生成、それ以外ならカメラ演出だけ
	ExpeditionMember = 1, // 出撃拠点が自分の居ない拠点なら、矢印などを生成、それ以外ならカメラ演出だけ
	EmptyParty = 2, // 出撃拠点が空の時。この場合はすべての出撃拠点に矢印などを生成、カメラ演出は同様
	/// <summary>
	/// MAX equals three, the count of warning kinds above it, so it can bound loops or arrays.
	/// </summary>
	MAX = 3,
}
