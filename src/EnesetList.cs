


/// <summary>
/// Groups enemies into one numbered set, flagged as boss or not.
/// </summary>
public class EnesetList{
	
	// Enemy
	public int seq = 0;
	public bool boss = false;
	public EnemyInfo[] enemy;
	

	
}
