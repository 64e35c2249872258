/*
 * Serializable set of five integer rate tables used to value a ring on sale, one per factor.
 */
using UnityEngine;
using System;

[Serializable]
public class sellRingRate
{
		public int[]		chara;			//指輪を売却する場合のキャラ・指輪レアリティごとの価値計算レート
		public int[]		chara_rf;		//指輪を売却する場合のキャラ・指輪リファインレベル価値計算レート
		public int[]		chara_lb;		//指輪を売却する場合のキャラ・指輪リミットブレイクレベル価値計算レート
		public int[]		weapon_rf;		//指輪を売却する場合のキャラ・絆レベル価値計算レート
		public int[]		weapon_ev;		//指輪を売却する場合のキャラ・絆ブレイクレベル価値計算レート
}
