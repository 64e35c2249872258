using UnityEngine;

/// <summary>
/// The band across the uzu result screen: it slides in with the results and later shows the "got"
/// text over the treasure boxes. The result panels wait until its animation has stopped.
/// </summary>
public class PanelGetUzuBand : MonoBehaviour
{
	[SerializeField]
	private GameObject _nullBand = null;
	[SerializeField]
	private GameObject _nullGetText = null;
	[SerializeField]
	private Animation _animation = null;

	public void Initialize()
	{
		gameObject.SetActive(true);
		_nullBand.SetActive(false);
		_nullGetText.SetActive(false);
	}

	public void ShowBand()
	{
		_nullBand.SetActive(true);
		_animation.Play("UzuBand_In");
	}

	public void ShowGetText()
	{
		_nullGetText.SetActive(true);
		_animation.Play("UzuBand_GetText");
	}

	public bool IsAnimationPlay()
	{
		return _animation.isPlaying;
	}
}
