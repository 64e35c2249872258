// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene, made by CreateInstance.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		// The live instances, destroyed when the loop is reset (a fresh player holds none).
		internal static readonly System.Collections.Generic.List<ScriptableObject> instances = new System.Collections.Generic.List<ScriptableObject>();

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(instance, "Awake");
			Messages.Call(instance, "OnEnable");
			instances.Add(instance);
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
