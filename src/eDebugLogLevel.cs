/// <summary>
/// Four log levels, Default at 0 through Verbose at 3, backed by int by default.
/// </summary>
public enum eDebugLogLevel
{
	Default,
	Web,
	Noah,
	Verbose
}
