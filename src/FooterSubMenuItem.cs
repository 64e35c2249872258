/*
 * Adds an event badge pop to the scene switch button; hiding the badge also clears its text by
 * passing an empty string.
 */
using UnityEngine;

public class FooterSubMenuItem : SceneSwitchButton
{
	public MenuEventPop _eventPop;

	public override void Initialize(GameObject mapObj, LabelColorType type)
	{
		base.Initialize(mapObj, type);
	}

	public void SetEventPopActive(bool active)
	{
		SetEventPopActive(active, string.Empty);
	}

	public void SetEventPopActive(bool active, string text)
	{
		_eventPop.gameObject.SetActive(active);
		_eventPop.SetText(text);
	}
}
