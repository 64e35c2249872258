/*
 * Defines a two-value enable condition enum numbered 0 and 1.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}
}
