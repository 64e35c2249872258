/*
 * Carries a response's status code and error message as two public fields, with no behaviour of
 * its own.
 */
using UnityEngine;
using MiniJSON;

#region CLASS responceLog

//----------------------------------------------------------------------------
/// <summary>
/// responceを渡します
/// </summary>
//----------------------------------------------------------------------------
public class responceLog
{
	public int status_code;
	public string error;
}

#endregion
