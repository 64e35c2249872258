/*
 * Holds a button reference; its Start and Update methods are empty.
 */
using UnityEngine;

public class PanelButtonRename : MonoBehaviour
{
	public GameObject _button;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
