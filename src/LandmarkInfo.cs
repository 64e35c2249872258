/// <summary>
/// A named point on an area map, matched by placeid and placed at xpos, ypos.
/// </summary>
public class LandmarkInfo
{
	public int placeid;

	public float xpos;

	public float ypos;
}
