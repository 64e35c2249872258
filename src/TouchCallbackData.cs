/// <summary>
/// One touch callback kept by a skill while it waits for the player's touch.
/// </summary>
public class TouchCallbackData
{
}
