// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene, made by CreateInstance.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		static readonly List<ScriptableObject> instances = new List<ScriptableObject>();

		// The player's end destroys every instance with the scene objects.
		internal static void Clear()
		{
			foreach (ScriptableObject instance in instances)
			{
				instance.DestroyNow();
			}
			instances.Clear();
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instances.Add(instance);
			Messages.Call(instance, "Awake");
			Messages.Call(instance, "OnEnable");
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
				{
					return CreateInstance(type);
				}
			}
			return null;
		}
	}
}
