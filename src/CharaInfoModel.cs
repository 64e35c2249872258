/// <summary>
/// Holds references to a UI viewport and a model transform.
/// </summary>
public class CharaInfoModel : UnityEngine.MonoBehaviour
{
	public UIViewport _viewport;

	public UnityEngine.Transform _modelTransform;
}
