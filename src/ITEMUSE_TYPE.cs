/// <summary>
/// Two int choices: USE_STONE at 0 and USE_ITEM at 1.
/// </summary>
public enum ITEMUSE_TYPE : int
{
	USE_STONE,
	USE_ITEM
}
