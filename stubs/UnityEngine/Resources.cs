// Stand-in for UnityEngine.Resources: text assets are read from the repo's Resources folder (set by
// GAME_RESOURCES, else found beside Game.sln); art that is not here (prefabs, textures, sounds, fonts)
// loads as a blank placeholder of its kind.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string root;

		static string Root
		{
			get
			{
				if (root == null)
				{
					root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
					for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(root) && dir != null; dir = dir.Parent)
					{
						if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
						{
							root = Path.Combine(dir.FullName, "Resources");
						}
					}
					root = root ?? string.Empty;
				}
				return root;
			}
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string folder = Path.GetDirectoryName(full);
			if (Root.Length == 0 || !Directory.Exists(folder))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
				{
					return file;
				}
			}
			return null;
		}

		// The kind of a missing asset, from the folder it lies in (2D/Texture/...); else a prefab (the Sound folder holds both clips and player prefabs, so it gives prefabs).
		static Type KindOf(string path)
		{
			foreach (string part in path.Split('/'))
			{
				string kind = null;
				switch (part.ToLowerInvariant())
				{
					case "texture":
					case "textures":
						kind = "Texture2D";
						break;
					case "font":
					case "fonts":
						kind = "Font";
						break;
					case "material":
					case "materials":
						kind = "Material";
						break;
				}
				Type type = kind == null ? null : typeof(Object).Assembly.GetType("UnityEngine." + kind);
				if (type != null)
				{
					return type;
				}
			}
			return typeof(GameObject);
		}

		public static Object Load(string path)
		{
			return FindFile(path) != null ? Load(path, typeof(TextAsset)) : Load(path, KindOf(path));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			string key = systemTypeInstance.FullName + ":" + path;
			if (loaded.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
			{
				string file = FindFile(path);
				asset = file == null ? null : new TextAsset(File.ReadAllBytes(file));
			}
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return ((GameObject)Load(path, typeof(GameObject))).GetComponent(systemTypeInstance);
			}
			else if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
			{
				GameObject placeholder = new GameObject(Path.GetFileName(path), true);
				placeholder.isPlaceholder = true;
				SceneSettings.ApplyPrefab(path, placeholder);
				asset = placeholder;
			}
			else if (!systemTypeInstance.IsAbstract)
			{
				asset = Blank(systemTypeInstance);
			}
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
				loaded[key] = asset;
			}
			return asset;
		}

		// A blank asset of the type, made by its shortest constructor with empty arguments.
		internal static Object Blank(Type type)
		{
			ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Array.Sort(constructors, (a, b) => a.GetParameters().Length - b.GetParameters().Length);
			ParameterInfo[] parameters = constructors[0].GetParameters();
			object[] arguments = Array.ConvertAll(parameters, p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
			return (Object)constructors[0].Invoke(arguments);
		}

		public static Object[] LoadAll(string path)
		{
			// Unity's LoadAll(path) returns assets of every type in the folder, while this one
			// asks only for text assets.
			return LoadAll(path, typeof(TextAsset));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> assets = new List<Object>();
			string folder = Path.Combine(Root, path);
			// Only text assets are listed here, so any other type gives an empty array, where
			// Unity returns the folder's assets of that type.
			if (Root.Length > 0 && typeof(TextAsset).IsAssignableFrom(systemTypeInstance) && Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					assets.Add(Load(path + "/" + Path.GetFileNameWithoutExtension(file), typeof(TextAsset)));
				}
			}
			return assets.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
		}

		/// <summary>
		/// This does nothing, so the asset stays cached and usable, while Unity unloads its data
		/// from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		/// <summary>
		/// This returns an operation that is already finished, with nothing unloaded, while Unity's
		/// runs in the background and frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Finish();
			return operation;
		}

		internal static void Clear()
		{
			loaded.Clear();
			root = null;
		}
	}
}
