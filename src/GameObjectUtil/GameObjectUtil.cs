/*****************************************************************************
ゲームエディタの開発に伴うゲームオブジェクト繋がりのユーティリティクラス
*****************************************************************************/
using UnityEngine;

namespace GameObjectUtil
{
	/*****************************************************************************
	ゲームオブジェクトの設定(ゲームエディタ不可)
	*****************************************************************************/
	public class Set
	{
		// 親設定
		public static void Parent(GameObject child, ///< 親を設定したいゲームオブジェクト
		                          GameObject parent, ///< 親のゲームオブジェクト
		                          Vector3 localPos) ///< 設定する位置
		{
			// Assigning Transform.parent keeps the child's world position, so localPosition is set
			// afterwards to place it at localPos relative to the new parent.
			Transform childTransform = child.transform;
			childTransform.parent = parent.transform;
			childTransform.localPosition = localPos;
		}
	}
	
	/*****************************************************************************
	子階層以下にて要素を探査(ゲームエディタ不可)
	*****************************************************************************/
	public class FindChild
	{
		// ラベル
		public static UILabel Label(string szName, ///< 子供のゲームオブジェクト名
		                            GameObject goBase) ///< 基点になるゲームオブジェクト
		{
			// Returns null when no object below goBase has this name; a matching object without a
			// UILabel also gives null from GetComponent.
			GameObject go = GameObject(szName, goBase);
			if (go == null) {
				return null;
			}
			
			return go.GetComponent<UILabel>();
		}
		
		// スプライト
		public static UISprite Sprite(string szName, ///< 子供のゲームオブジェクト名
		                              GameObject goBase) ///< 基点になるゲームオブジェクト
		{
			// Same lookup as Label: null either when no name matches or when the match carries no
			// UISprite.
			GameObject go = GameObject(szName, goBase);
			if (go == null)
			{
				return null;
			}
			
			return go.GetComponent<UISprite>();
		}
		
		// ゲームオブジェクト
		public static GameObject GameObject(string szName, ///< 子供のゲームオブジェクト名
		                                    GameObject goBase) ///< 基点になるゲームオブジェクト
		{
			// The true argument includes inactive objects, and goBase itself is in the array and
			// can match. With duplicate names, only the first match in the returned order is
			// found. The search walks the whole hierarchy on every call.
			Transform[] transforms = goBase.GetComponentsInChildren<Transform>(true);
			
			foreach (Transform tr in transforms)
			{
				if (tr.name == szName)
				{
					return tr.gameObject;
				}
			}
			
			// Reached when no name matched, including when szName is null, since no object name
			// compares equal to null.
			return null;
		}
	}
}
