using UnityEngine;

/// <summary>
/// Where the game keeps its own files on the device.
/// </summary>
public class FileLoader
{
	public static string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}
}
