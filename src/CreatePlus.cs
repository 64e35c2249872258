/*
 * Shows one or two plus marks at a given size, and can halt the appearing animation.
 */
using UnityEngine;

//! 武器作成画面の「+」マーク(ボーナスの付く素材の上に出る)。Single は+1つ、Double は+2つ
public class CreatePlus : MonoBehaviour
{
	public enum PlusType
	{
		Single,
		Double,
	}

	public GameObject _plusSingle;		//!< +1つの絵
	public GameObject _plusDouble;		//!< +2つの絵

	//! type の+を scale の大きさで出す。shortMode なら出現アニメを飛ばして止まった姿で出す
	public void Initialize(PlusType type, float scale, bool shortMode)
	{
		// A missing picture is skipped; the other one still follows type.
		if (_plusSingle != null) { _plusSingle.SetActive(type == PlusType.Single); }
		if (_plusDouble != null) { _plusDouble.SetActive(type == PlusType.Double); }
		transform.localScale = new Vector3(scale, scale, 1.0f);
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null && shortMode) { anim.Stop(); }
	}
}
