// Stand-in for UnityEngine.Screen: the size of a portrait phone screen (GAME_SCREEN_WIDTH/HEIGHT may set it).
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = Size("GAME_SCREEN_WIDTH", 640);

		public static int height = Size("GAME_SCREEN_HEIGHT", 1136);

		static int Size(string variable, int fallback)
		{
			int value;
			return int.TryParse(Environment.GetEnvironmentVariable(variable), out value) ? value : fallback;
		}
	}
}
