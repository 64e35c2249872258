/// <summary>
/// Three int levels: None at 0, then Fever at 1 and GreatFever at 2.
/// </summary>
public enum FeverType : int
{
	None,
	Fever,
	GreatFever
}
