/// <summary>
/// Four display body kinds numbered 0 to 3, with Num at 4.
/// </summary>
public enum eCharaDispBodyType : int
{
	Bone,
	ChangeForm,
	Mutate,
	Default,
	Num
}
