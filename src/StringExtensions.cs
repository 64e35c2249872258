/// <summary>
/// The game's string helpers. ReProcessText applies the Japanese line-break rule to text NGUI has
/// already wrapped: a line may not start with closing brackets, punctuation, small kana or the
/// long-vowel mark, so such a character is pulled back to the end of the line before it. Callers
/// compare the result with the wrapped text to see whether the label must be widened. HexToBytes
/// reads a hex string such as a session id; ToZenkaku gives the full-width form of a name or
/// comment before it goes to the server.
/// </summary>
public static class StringExtensions
{
	private const string NotAtLineStart = "、。，．,.・：；？！?!）)」』】〕〉》］]｝}ー～ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

	public static string ReProcessText(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\n' && i > 0 && text[i - 1] != '\n' && i + 1 < text.Length && NotAtLineStart.IndexOf(text[i + 1]) >= 0)
			{
				// The forbidden character goes on the previous line; the break moves behind it.
				builder.Append(text[i + 1]);
				if (i + 2 < text.Length && text[i + 2] != '\n')
				{
					builder.Append('\n');
				}
				i++;
				continue;
			}
			builder.Append(text[i]);
		}
		return builder.ToString();
	}

	/// <summary>
	/// Two hex digits a byte, e.g. "0aff" gives { 0x0a, 0xff }.
	/// </summary>
	public static byte[] HexToBytes(this string hex)
	{
		byte[] bytes = new byte[hex.Length / 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
		}
		return bytes;
	}

	// Half-width katakana from U+FF61 on, and their full-width forms.
	private const string HalfKana = "｡｢｣､･ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝﾞﾟ";
	private const string FullKana = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";

	/// <summary>
	/// ASCII letters, digits and signs become their full-width forms, a space the ideographic
	/// space, and half-width katakana full-width katakana, a following voiced mark joined to its
	/// letter (ｶﾞ gives ガ).
	/// </summary>
	public static string ToZenkaku(this string text)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
		foreach (char c in text)
		{
			int kana = HalfKana.IndexOf(c);
			if (c == ' ')
			{
				builder.Append('\u3000');
			}
			else if (c > ' ' && c <= '~')
			{
				builder.Append((char)(c - '!' + '\uFF01'));
			}
			else if (kana >= 0)
			{
				char full = FullKana[kana];
				int last = builder.Length - 1;
				string voiced = (c == 'ﾞ') ? "カガキギクグケゲコゴサザシジスズセゼソゾタダチヂツヅテデトドハバヒビフブヘベホボウヴ" : (c == 'ﾟ') ? "ハパヒピフプヘペホポ" : null;
				int pair = (voiced != null && last >= 0) ? voiced.IndexOf(builder[last]) : -1;
				if (pair >= 0 && pair % 2 == 0)
				{
					builder[last] = voiced[pair + 1];
				}
				else
				{
					builder.Append(full);
				}
			}
			else
			{
				builder.Append(c);
			}
		}
		return builder.ToString();
	}
}
