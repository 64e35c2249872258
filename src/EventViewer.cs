/*
 * Holds references to an event player and a tutorial dialog panel, with no logic.
 */
using UnityEngine;

public class EventViewer : MonoBehaviour {

	public EventPlayer _eventPlayer;
	public PanelTutorialDialog _tutorialPlayer;
}
