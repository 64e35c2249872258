/*
 * Shows a damage number in the given color. It rises 40 units per second and, after one second,
 * leaves its owner's list and destroys itself.
 */
using UnityEngine;

//! キャラの頭上に出るダメージ数値。少し浮き上がって消える
public class TxtDamage : MonoBehaviour
{
	const float DispTime = 1.0f;		//!< 表示時間
	const float RiseSpeed = 40.0f;		//!< 浮き上がる速さ

	public UILabel _label;

	StatusGage _owner;
	float _time;

	public void Initialize(StatusGage owner, int damage, Color color)
	{
		_owner = owner;
		_time = 0.0f;
		if (_label != null) {
			_label.text = damage.ToString();
			_label.color = color;
		}
	}

	void Update()
	{
		_time += Time.deltaTime;
		transform.localPosition += new Vector3(0.0f, RiseSpeed * Time.deltaTime, 0.0f);
		if (_time >= DispTime) {
			// Without an owner, the number is only destroyed.
			if (_owner != null) {
				_owner.destTxtDamage(this);
			}
			Destroy(gameObject);
		}
	}
}
