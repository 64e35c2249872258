using UnityEngine;
using System;

/// <summary>
/// プレイヤー情報.
/// </summary>
[Serializable]
public class purchaseRegulation
{
		/// <summary>
		/// One age paired with the spending cap that applies to it.
		/// </summary>
		public int       age   ;                //年齢
		public int       limit ;                //制限金額
}
