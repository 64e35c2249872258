/*
 * Sets up the enemy list panel with the 2D camera, then builds its entries.
 */
using UnityEngine;

public class EnemyChecker : MonoBehaviour {

	public Camera _cam2d;
	public PanelEnemyList _enemyList;

	void Start () {

		_enemyList.Initialize(_cam2d);
		_enemyList.CreateEnemyList();
	}

	void Update () {
	
	}

	/// <summary>
	/// Calls the list's Back before switching to the Option sequence.
	/// </summary>
	void SelectBack()
	{
		_enemyList.Back();
		SequenceManager.ChangeSequence("Option");
	}
}
