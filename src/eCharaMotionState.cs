/// <summary>
/// MotionNone is -1, and the two Warn entries shift the later values, so MotionAttack is 4 while
/// eCharaState.Attack is 2.
/// </summary>
public enum eCharaMotionState : int
{
	MotionNone = -1,
	MotionWalk,
	MotionWalkWarn,
	MotionWait,
	MotionWaitWarn,
	MotionAttack,
	MotionSpAttack,
	MotionShot,
	MotionSpShot,
	MotionGuard,
	MotionStun,
	MotionColliHit,
	MotionDamageS,
	MotionDamageL,
	MotionDead,
	MotionWin,
	MotionSkill,
	MotionSkillAccumulate,
	MotionExtra
}
