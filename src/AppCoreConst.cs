/// <summary>
/// The game's shared constants. USER_FLAGS here names the same flags as the USER_FLAGS enum, so
/// either spelling reaches PlayerInfo.CheckClientFlag.
/// </summary>
public static class AppCoreConst
{
	public static class USER_FLAGS
	{
		public const global::USER_FLAGS READ_LVUP_QUEST = global::USER_FLAGS.READ_LVUP_QUEST;
		public const global::USER_FLAGS READ_USER_LVUP = global::USER_FLAGS.READ_USER_LVUP;
	}
}
