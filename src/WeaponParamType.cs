/// <summary>
/// Int parameter kinds from None at 0 to BadStatus_Recover at 37, with Max at 38; the Atk, Cri and
/// Def Plus kinds sit early, at 4 to 6.
/// </summary>
public enum WeaponParamType : int
{
	None,
	Atk_Bonus,
	Cri_Bonus,
	Def_Bonus,
	Atk_BonusPlus,
	Cri_BonusPlus,
	Def_BonusPlus,
	Heal_Up,
	HealArea_Up,
	Shield_MaxHp,
	Cont_Atk,
	Skill_Bonus,
	Move_Up,
	Weight_Up,
	PhysicalDmg_Down,
	MagicalDmg_Down,
	Heal_UpPlus,
	HealArea_UpPlus,
	Shield_MaxHpPlus,
	Cont_AtkPlus,
	Skill_BonusPlus,
	Move_UpPlus,
	Weight_UpPlus,
	PhysicalDmg_DownPlus,
	MagicalDmg_DownPlus,
	/// <summary>
	/// The twelve Plus2nd kinds fill 25 to 36, in the same order as the Plus kinds.
	/// </summary>
	Atk_BonusPlus2nd,
	Cri_BonusPlus2nd,
	Def_BonusPlus2nd,
	Heal_UpPlus2nd,
	HealArea_UpPlus2nd,
	Shield_MaxHpPlus2nd,
	Cont_AtkPlus2nd,
	Skill_BonusPlus2nd,
	Move_UpPlus2nd,
	Weight_UpPlus2nd,
	PhysicalDmg_DownPlus2nd,
	MagicalDmg_DownPlus2nd,
	BadStatus_Recover,
	Max
}
