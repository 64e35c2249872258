/// <summary>
/// Four int appearance kinds, from kApFixed at 0 through kApNewWaveBoss at 3.
/// </summary>
public enum eEnemyAppear : int
{
	kApFixed,
	kApWave,
	kApNewWave,
	kApNewWaveBoss
}
