// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene, made by CreateInstance.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		// every instance made, destroyed with the scene objects when the loop is reset
		internal static readonly List<ScriptableObject> instances = new List<ScriptableObject>();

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
