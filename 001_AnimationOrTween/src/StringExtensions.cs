/// <summary>
/// Japanese line-break rule for text NGUI has already wrapped: a line may not start with closing
/// brackets, punctuation, small kana or the long-vowel mark, so such a character is pulled back to
/// the end of the line before it. Callers compare the result with the wrapped text to see whether
/// the label must be widened.
/// </summary>
public static class StringExtensions
{
	private const string NotAtLineStart = "、。，．,.・：；？！?!）)」』】〕〉》］]｝}ー～ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

	public static string ReProcessText(string text)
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
}
