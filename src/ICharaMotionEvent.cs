using UnityEngine;

/// <summary>
/// Contract for an object that is handed a CharaMotionEvent and exposes its skill type, transforms,
/// two weapon models and material.
/// </summary>
public interface ICharaMotionEvent
{
	void setCharaMotionEvent(CharaMotionEvent v);

	SKILL_TYPE getSkillType();

	GameObject getGameObject();

	Transform getTransform();

	void ExecActionEvent();

	Transform getBodyTransform();

	CharaWeaponModel WeaponModelCtrl1 { get; }

	CharaWeaponModel WeaponModelCtrl2 { get; }

	CharaMaterial getCharaMaterial();
}
