/*
 * Groups a ulong, a uint and a DateTime as private per-instance state.
 */
using System;
using UnityEngine;

public class DeviceInfo
{
  private ulong _idSession;
  private uint _idServer;
  private DateTime _loginTime;
}
