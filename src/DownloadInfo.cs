/// <summary>
/// Pairs a download's index and file info with its client.
/// </summary>
public class DownloadInfo
{
	public int						index;
	public DeliverFileInfo			info;
	public WebClient				www;

	public string					getProgressText
	{
		get
		{
			if (www == null)
				return string.Empty;

			// Truncates, so progress 0.5 renders as " 50%", padded to width three.
			return string.Format("{0, 3}%", (int)(www.progress * 100f));
		}
	}
}
