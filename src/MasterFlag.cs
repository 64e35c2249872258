/// <summary>
/// Distinct bit values 1, 2 and 4, so they can be combined as bits in one int.
/// </summary>
public enum MasterFlag : int
{
	DisableBase = 1,
	DisableMaterial = 2,
	DisableWeaponEvo = 4
}
