// Stand-in for UnityEngine.LayerMask's layer name table. The engine's built-in layers keep their
// numbers; the project's own layer names (its settings are not here) get the free numbers from 8
// up in the order they are first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int layer = names.IndexOf(layerName);
			if (layer >= 0) return layer;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}
}
