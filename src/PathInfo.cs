/// <summary>
/// A directed link from landmark fromid to landmark toid, with its length dist and rotation rot.
/// </summary>
public class PathInfo
{
	public int fromid;

	public int toid;

	public float dist;

	public float rot;
}
