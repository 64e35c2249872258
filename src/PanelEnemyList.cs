/*
 * Fills a grid with one label row per boss pattern that has a skill name, and clears the rows from
 * the previous build first. Back destroys every row it created and forgets them.
 */
using UnityEngine;
using System.Collections.Generic;

//! 敵の技の一覧(オプションの敵チェッカー)。ボスパターンごとに技名の行を並べる
public class PanelEnemyList : MonoBehaviour
{
	public UIGrid _grid;				//!< 行を並べるグリッド
	public GameObject _itemPrefab;		//!< UILabel を持つ行

	Camera _cam2d;
	List<GameObject> _items = new List<GameObject>();

	public void Initialize(Camera cam2d)
	{
		_cam2d = cam2d;
	}

	public void CreateEnemyList()
	{
		Back();
		BattleBossPattern[] patterns = DataManager.bossparameter.getPatternList();
		if (patterns == null) {
			return;
		}
		for (int i = 0; i < patterns.Length; i++) {
			BattleBossPattern pattern = patterns[i];
			// Patterns without a skill name get no row, so there can be fewer rows than patterns.
			if (pattern == null || pattern._skillname == null) {
				continue;
			}
			GameObject obj = NGUITools.AddChild(_grid.gameObject, _itemPrefab);
			obj.GetComponentInChildren<UILabel>().text = pattern._skillname.Value;
			_items.Add(obj);
		}
		_grid.Reposition();
	}

	//! 一覧を片付ける
	public void Back()
	{
		for (int i = 0; i < _items.Count; i++) {
			NGUITools.Destroy(_items[i]);
		}
		_items.Clear();
	}
}
