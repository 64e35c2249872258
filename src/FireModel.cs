/*
 * Tints every renderer under this object, mesh and particle alike, with one color.
 */
using UnityEngine;

//! 鍛冶の素材の炎のモデル。色(明るさ)をモデルのマテリアルとパーティクルに掛ける
public class FireModel : MonoBehaviour
{
	public void SetColor(Color color)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].material.color = color;
		}
	}
}
