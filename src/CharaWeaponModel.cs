/*
 * Tracks the reasons a character's weapon is hidden, one flag per HIDE_TYPE, and keeps the weapon
 * GameObject active only while no flag is set. SetWeapon and SetHide both recompute visibility
 * through UpdateStatus, so flags set before a weapon is assigned still apply once it arrives.
 */
using UnityEngine;

public class CharaWeaponModel {

	// --------------------------------
	// 非表示フラグ

	public enum HIDE_TYPE
	{
		MotionEvent,	// モーションイベント
		ChangeForm,		// 変身中
		
		/// <summary>
		/// Num sizes _hideFlags, so any new reason must be added above it.
		/// </summary>
		Num,			// 必ず最後
	}

	// --------------------------------

	private bool[] _hideFlags = new bool[(int)HIDE_TYPE.Num];

	public	Transform		_weaponTranform;	// 武器の Transform
	public	GameObject		_weaponGameObject;	// ゲームオブジェクト

	// 武器の設定
	public void	SetWeapon(Transform weaponTranform)
	{
		_weaponTranform			=	null;								
		_weaponGameObject		=	null;								

		if(weaponTranform != null)
		{
			_weaponTranform			=	weaponTranform;					
			_weaponGameObject		=	weaponTranform.gameObject;		

			// 状態更新
			UpdateStatus();
		}
	}

	// クリアする.
	public void	Clear()
	{
		for(int ii = 0;ii < _hideFlags.Length;ii++)
		{
			_hideFlags[ii] = false;
		}
		// Clearing the references does not change the old weapon's active state.
		SetWeapon(null);
	}


	public bool	IsWeaponDispActive()
	{
		for(int ii = 0;ii < _hideFlags.Length;ii++)
		{
			if(_hideFlags[ii] == true)
			{
				return	false;
			}
		}
		return	true;
	}
	
	// フラグのセット
	public void SetHide(HIDE_TYPE hideType, bool isHide)
	{
		int	typeValue = (int)hideType;
		// Out-of-range values, including Num itself, are ignored without updating the weapon.
		if(typeValue < 0 || typeValue >= _hideFlags.Length)
		{
			return;
		}

		_hideFlags[(int)hideType] = isHide;

		// 状態更新
		UpdateStatus();
	}
	
	// スケールを元に戻す
	public void ResetWeaponScale(float time)
	{
		if(_weaponTranform != null)
		{
			Transform root = _weaponTranform.parent;
			if (root != null)
			{
				if(time <= 0f)
				{
					root.localScale = Vector3.one;
				}
				else
				{
					// Reuses the parent's MotionUtil if one exists, otherwise adds one.
					MotionUtil motUtil = root.GetComponent<MotionUtil>();
					if(motUtil == null)
						motUtil = root.gameObject.AddComponent<MotionUtil>();

					motUtil.Initialize(MotionUtil.eUtilMode.ResetScale, 0.5f);
				}
			}
		}
	}

	// 状態更新
	private void UpdateStatus()
	{
		if(_weaponGameObject == null)
		{
			// 存在しないので終了
			return;
		}

		bool isActive = IsWeaponDispActive();
		// SetActive is called only when the state actually differs.
		if(isActive != _weaponGameObject.activeSelf)
		{
			_weaponGameObject.SetActive(isActive);
		}
	}
}
