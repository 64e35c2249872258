/// <summary>
/// Exposes a flag that reports whether weapon composing is disabled.
/// </summary>
public class AlchemyEvent
{
	public bool weapon_compose_disabled;

	public bool IsAlchemyDisabled()
	{
		return weapon_compose_disabled;
	}
}
