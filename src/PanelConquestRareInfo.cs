using UnityEngine;

/// <summary>
/// The cut-in telling that a conquest bonus base has appeared. It plays as soon as it is
/// initialized, then calls the named method on the parent and removes itself.
/// </summary>
public class PanelConquestRareInfo : MonoBehaviour
{
	public Animation _animation;

	private GameObject _parent;
	private string _finishFuncName;
	private bool _isPlaying;

	public void Initialize(GameObject parent, string funcName)
	{
		_parent = parent;
		_finishFuncName = funcName;
		_animation.Play();
		_isPlaying = true;
	}

	void Update()
	{
		if (!_isPlaying || _animation.isPlaying) {
			return;
		}
		_isPlaying = false;
		if (_parent != null && !string.IsNullOrEmpty(_finishFuncName)) {
			_parent.SendMessage(_finishFuncName, SendMessageOptions.DontRequireReceiver);
		}
		NGUITools.Destroy(gameObject);
	}
}
