/// <summary>
/// None is -1, and Walk through Extra run from 0 to 15.
/// </summary>
public enum eCharaState : int
{
	None = -1,
	Walk,
	Wait,
	Attack,
	SpAttack,
	Shot,
	SpShot,
	Guard,
	Stun,
	ColliHit,
	DamageS,
	DamageL,
	Dead,
	Win,
	Skill,
	SkillAccumulate,
	Extra
}
