/// <summary>
/// Builds lowercase hex text with two digits per byte, so bytes 10 and 255 give "0aff".
/// </summary>
class StringUtil
{
    public static string ToHex(byte[] data)
    {
        string hex = string.Empty;
        for (int i = 0; i < data.Length; ++i)
        {
            hex += data[i].ToString("x2");
        }
        return hex;
    }
}
