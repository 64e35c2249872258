/*
 * Rises 30 units per second in local space. After one second, it asks its owner gauge to drop it
 * from its list and destroys itself.
 */
using UnityEngine;

//! キャラの頭上に出る状態変化のメッセージ。少し浮き上がって消える
public class StatusMessage : MonoBehaviour
{
	//! 表示する状態の種類
	public enum eStatusType
	{
		AttackUp,
		GuardUp,
		RegistUp,
		WeaponUp,
		DownPerformance,
		Slow,
		Freeze,
		Bone,
		Blind,
		Poison,
		Crackup,
		Silent,
		Down,
		Curse,
		HealReverse,
		HealCut,
		WeakFire,
		WeakIce,
	}

	const float DispTime = 1.0f;		//!< 表示時間
	const float RiseSpeed = 30.0f;		//!< 浮き上がる速さ

	public UILabel _label;

	StatusGage _owner;
	float _time;

	//! type の状態(resist なら抵抗した)を出す
	public void Initialize(StatusGage owner, eStatusType type, bool resist)
	{
		_owner = owner;
		_time = 0.0f;
		if (_label != null) {
			// The label is the enum member's name, with " Resist" appended when resisted, for
			// example "Poison Resist".
			_label.text = resist ? type.ToString() + " Resist" : type.ToString();
		}
	}

	void Update()
	{
		_time += Time.deltaTime;
		transform.localPosition += new Vector3(0.0f, RiseSpeed * Time.deltaTime, 0.0f);
		if (_time >= DispTime) {
			// Without an owner, the message is only destroyed.
			if (_owner != null) {
				_owner.destStatusMessage(this);
			}
			Destroy(gameObject);
		}
	}
}
