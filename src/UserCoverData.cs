/// <summary>
/// 援護（カバー）イベントのユーザーデータの定義. フィーバーの状態は DataManager.cover.feverMode の値.
/// </summary>
public class UserCoverData
{
	public static class FeverStatus
	{
		public const FeverType NONE = FeverType.None;
	}
}
