using UnityEngine;

/// <summary>
/// カード一覧の並び替え・絞り込みのモーダル. 選んだ条件は SortCondition で渡す.
/// </summary>
public class CardSortModal : MonoBehaviour
{
	/// <summary>
	/// 並び順と絞り込みの条件
	/// </summary>
	public class SortCondition
	{
		public PartyManager.SortType sortType = PartyManager.SortType.Default;
		public PartyManager.FilterCategoryType filterCategory = PartyManager.FilterCategoryType.Filter_Normal;
	}
}
