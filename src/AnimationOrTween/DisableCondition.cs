/*
 * Defines a three-value disable condition enum centred on zero.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		/// <summary>
		/// DoNotDisable follows as 0, DisableAfterForward as 1.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
