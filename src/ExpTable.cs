/*
 * Plain data holder with two public integer lists and no logic.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------
// gameのExpTable
//------------------------------
public class ExpTable {
	public List<int> _reinforce_exp_base;
	public List<int> _next;
}
