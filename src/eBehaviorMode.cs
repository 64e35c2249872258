/// <summary>
/// Twenty-seven int behavior modes, numbered 0 to 26 in declaration order, with MAX at 27.
/// </summary>
public enum eBehaviorMode : int
{
	Base,
	Skill,
	MoveToTarget,
	MoveToEnemy,
	MoveToPlayer,
	MoveAlone,
	MoveWrap,
	MoveAvoid,
	MoveWeak,
	MoveGuard,
	AttackNear,
	AttackLine,
	AttackDragon,
	SaveField,
	Heal,
	Explosion,
	SearchLine,
	Wait,
	JumpAttack,
	JumpSkip,
	Mutate,
	ManaBreak,
	ExAttack,
	MoveAvoid2,
	exAppearRight,
	exResult,
	exRunAway,
	MAX
}
