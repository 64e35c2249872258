using UnityEngine;
public class SelectBattle : MonoBehaviour
{
	string _nextScene = "Battle";
	// Use this for initialization
	public void Awake()
	{
		// Any field type other than FIELD, including MAP, loads "Battle".
		switch ((BattleDataManager.BATTLE_FILE_TYPE)DataManager.battle.field_type) {
			case BattleDataManager.BATTLE_FILE_TYPE.MAP:
			default:_nextScene = "Battle";break;
			case BattleDataManager.BATTLE_FILE_TYPE.FIELD: _nextScene = "Battle6";break;
		}
	}

	// Update is called once per frame
	public void Update()
	{
		// Runs every frame until the sequence change takes over, so it may be requested more than
		// once.
		SequenceManager.ChangeSequence(_nextScene, TransitionType.FadeWait);
	}
}
