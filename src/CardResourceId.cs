/// <summary>
/// CardResourceManager.UnloadResouces に渡す、残しておくテクスチャの数.
/// </summary>
public enum CardResourceId : int
{
	ClearAll = 0,	// 全て解放
	Clear50 = 50,	// 50枚を残して解放
}
