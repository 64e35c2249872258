using UnityEngine;

/// <summary>
/// The casino's roulette chance gauge. _gageNum is the gauge's full length, which the casino data
/// scales its points to.
/// </summary>
public class PanelChanceRoulette : MonoBehaviour
{
	public static readonly float _gageNum = 100f;
}
