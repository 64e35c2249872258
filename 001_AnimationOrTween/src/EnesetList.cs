#if UNITY_2017_4_OR_NEWER
using SmartNativeJSON;
#else
using System.Json;
#endif



public class EnesetList{
	
	// Enemy
	public int seq = 0;
	public bool boss = false;
	public EnemyInfo[] enemy;
	

	
}
