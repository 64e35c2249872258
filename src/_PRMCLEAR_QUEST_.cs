/// <summary>
/// The kind of quest that a quest flag asks to be cleared (QDFlagQuest.type).
/// </summary>
public enum _PRMCLEAR_QUEST_ : int
{
	MAINQUEST,
	GAIDEN,
	EPISODE,
	CHAINSTORY
}
