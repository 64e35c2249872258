/*
 * Defines a three-value direction enum centred on zero.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		/// <summary>
		/// Toggle follows as 0, Forward as 1.
		/// </summary>
		Reverse = -1,
		Toggle,
		Forward
	}
}
