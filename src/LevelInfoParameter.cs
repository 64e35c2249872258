/*
 * Maps total experience to a level and in-level progress: exp[0] is a base and each later exp[i]
 * is level i's span, so {0,10,20} with 15 gives level 2 at 0.25.
 */
using UnityEngine;


public class LevelInfoParameter
{
	public int[] exp;

	public int GetCurrentLevel (int curExp)
	{
		int lv = exp [0];

		for(int i=1;i < exp.Length; i++){
			lv += exp [i];
			
			if(curExp < lv){
				return i;
			}
		}
		
		return exp.Length;
	}
	public float GetExpRate (int curExp)
	{
		int lv = exp [0];

		for(int i=1;i < exp.Length; i++){
			if(curExp < lv + exp[i]){
				return (float)(curExp - lv) / (float)exp[i];
			}
			
			lv += exp[i];
		}
		
		return 1.0f;
	}
}
