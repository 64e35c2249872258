/// <summary>
/// Three internal slots numbered 0 to 2; Max at 3 equals the slot count.
/// </summary>
internal enum MaterialSlot : int
{
	Slot01,
	Slot02,
	Slot03,
	Max
}
