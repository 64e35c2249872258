// Stand-in for the device UUID plugin (UUIDPlugin). The UUID is made once and kept in a file under
// Application.persistentDataPath; a forced request makes and keeps a new one.
using System;
using System.IO;
using UnityEngine;

public static class UUIDPlugin
{
	public static void GetUUID(bool forceNew, Action<bool, string> callback)
	{
		string path = Path.Combine(Application.persistentDataPath, "UUID");
		string uuid = (!forceNew && File.Exists(path)) ? File.ReadAllText(path) : string.Empty;
		if (uuid.Length == 0)
		{
			uuid = Guid.NewGuid().ToString().ToUpper();
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(path, uuid);
		}
		callback(true, uuid);
	}
}
