/*
 * Fills a weapon info panel from the weapon table: name, type, rank icon, slot label and lock
 * icon. The name label is squeezed horizontally so it fits within a fixed width. An unknown weapon
 * id clears the labels and shows rank icon zero. The slot label and lock icon are set the same way
 * whether or not the weapon is found.
 */
using UnityEngine;

public class EquipWeaponInfoController : MonoBehaviour
{
	public enum LockedIcon
	{
		None,
		UnLocked,
		Locked
	}

	public UILabel _txtWeaponName;

	public UILabel _txtWeaponNameShadow;

	public UILabel _txtWeaponType;

	public UISprite _weaponRank;

	public UILabel _txtWeaponNo;

	public UISprite _lockIcon;

	/// <summary>
	/// Largest on-screen width the name may take, measured as printed width times the label's y
	/// scale.
	/// </summary>
	private readonly float _maxNameWidth = 172f;

	private readonly string _lockIconON = "main_gui_CharaLock_lock_wp_01";

	private readonly string _lockIconOff = "main_gui_CharaLock_open_01";

	public void InitEquipWeaponInfo(int weaponId, LockedIcon locked)
	{
		// An index of -1 makes the slot label show the generic held-weapon text instead of a slot
		// number.
		InitEquipWeaponInfo(weaponId, -1, locked);
	}

	public void InitEquipWeaponInfo(int weaponId, int weaponIdx, LockedIcon locked)
	{
		weaponParameter weaponParameter = DataManager.weapon.get(weaponId);
		if (weaponParameter != null)
		{
			_txtWeaponName.text = weaponParameter.name;
			_txtWeaponNameShadow.text = weaponParameter.name;
			_txtWeaponType.text = CharaInfo._weaponTypeName[(int)weaponParameter.type];
			_weaponRank.spriteName = CharaInfo._weaponRankIconName[weaponParameter.rank];
			Vector3 localScale = _txtWeaponName.cachedTransform.localScale;
			Vector2 vector = _txtWeaponName.font.CalculatePrintedSize(_txtWeaponName.text, encoding: true, UIFont.SymbolStyle.None);
			// On-screen width is the font's printed width scaled by the label height.
			float num = localScale.y * vector.x;
			if (num > _maxNameWidth)
			{
				// Shrinks only x to fit; for example, y scale 24 with printed width 10 gives 240,
				// so x becomes 24*172/240 = 17.2.
				localScale.x = localScale.y * (_maxNameWidth / num);
			}
			else
			{
				// Names that already fit keep square glyphs, undoing any squeeze from an earlier,
				// longer name.
				localScale.x = localScale.y;
			}
			_txtWeaponName.cachedTransform.localScale = localScale;
			// The shadow uses the same scale so it stays aligned with the name.
			_txtWeaponNameShadow.cachedTransform.localScale = localScale;
		}
		else
		{
			_txtWeaponName.text = string.Empty;
			_txtWeaponNameShadow.text = string.Empty;
			_txtWeaponType.text = string.Empty;
			_weaponRank.spriteName = CharaInfo._weaponRankIconName[0];
		}
		if (_txtWeaponNo != null)
		{
			if (weaponIdx >= 0)
			{
				// Slot numbers are shown one-based, so index 0 appears as slot 1.
				int num = weaponIdx + 1;
				_txtWeaponNo.text = "第" + num + "武器";
			}
			else
			{
				_txtWeaponNo.text = "所持武器";
			}
		}
		if (locked == LockedIcon.Locked)
		{
			_lockIcon.cachedGameObject.SetActive(value: true);
			_lockIcon.spriteName = _lockIconON;
			// The locked and unlocked sprites get different widths (28 and 33) at the same height.
			Vector3 localScale = new Vector3(28f, 44f, 1f);
			_lockIcon.cachedTransform.localScale = localScale;
		}
		else if (locked == LockedIcon.UnLocked)
		{
			_lockIcon.cachedGameObject.SetActive(value: true);
			_lockIcon.spriteName = _lockIconOff;
			Vector3 localScale = new Vector3(33f, 44f, 1f);
			_lockIcon.cachedTransform.localScale = localScale;
		}
		else
		{
			// LockedIcon.None hides the icon entirely.
			_lockIcon.cachedGameObject.SetActive(value: false);
		}
	}
}
