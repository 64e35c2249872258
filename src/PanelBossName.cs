/*
 * Holds a name label; its Awake and Update do nothing.
 */
using UnityEngine;

public class PanelBossName : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Update()
	{
	}

	public UILabel _labelName;
}
