/// <summary>
/// NGUI colour tags put around label text: a colour opens with "[RRGGBB]" and "[-]" goes back to the
/// colour before it.
/// </summary>
public static class NGUIFontColorTag
{
	public const string red = "[D61900]";
	public const string green = "[14F05A]";
	public const string blue = "[0096FF]";

	public const string ColorEnd = "[-]";
	public const string Close = "[-]";
	public const string close = "[-]";
	public const string _end = "[-]";
}
