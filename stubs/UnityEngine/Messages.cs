// Part of the engine stand-in: finds a script's messages (Awake, Update, SendMessage targets ...) by
// name like Unity does and calls them, logging what they throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] methods;
			if (!cache.TryGetValue((type, name), out methods))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				{
					// MonoBehaviour's own methods are reached too (StopAllCoroutines ...), its public ones
					foreach (MethodInfo method in t.GetMethods(t == typeof(MonoBehaviour) ? Flags & ~BindingFlags.NonPublic : Flags))
					{
						if (method.Name == name && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition && found.TrueForAll(m => m.GetBaseDefinition() != method.GetBaseDefinition()))
						{
							found.Add(method);
						}
					}
				}
				methods = found.ToArray();
				cache[(type, name)] = methods;
			}
			return methods;
		}

		internal static bool Has(object target, string name)
		{
			return Methods(target.GetType(), name).Length > 0;
		}

		// Calls the message without an argument; returns what it returned (a coroutine for IEnumerator ones).
		internal static object Call(object target, string name)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			MethodInfo chosen = Array.Find(methods, m => m.GetParameters().Length == 0);
			if (chosen == null && methods.Length > 0)
			{
				chosen = methods[0];
				return Invoke(target, chosen, new object[] { Default(chosen.GetParameters()[0].ParameterType) });
			}
			return chosen == null ? null : Invoke(target, chosen, null);
		}

		internal static object Call(object target, string name, object value)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			MethodInfo chosen = Array.Find(methods, m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
			if (chosen != null)
			{
				return Invoke(target, chosen, new object[] { value });
			}
			chosen = Array.Find(methods, m => m.GetParameters().Length == 0);
			if (chosen != null)
			{
				return Invoke(target, chosen, null);
			}
			if (methods.Length > 0)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument does not match");
			}
			return null;
		}

		static object Default(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		static object Invoke(object target, MethodInfo method, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// A message of the frame loop (Awake, Start, Update ..., taking nothing); Start may be a coroutine.
		internal static void Send(MonoBehaviour behaviour, string name)
		{
			MethodInfo method;
			if (!messageCache.TryGetValue((behaviour.GetType(), name), out method))
			{
				method = Array.Find(Methods(behaviour.GetType(), name), m => m.GetParameters().Length == 0);
				messageCache[(behaviour.GetType(), name)] = method;
			}
			if (method == null)
			{
				return;
			}
			IEnumerator routine = Invoke(behaviour, method, null) as IEnumerator;
			if (routine != null && behaviour.gameObject.activeInHierarchy && !behaviour.isDestroyed)
			{
				Coroutine.Start(behaviour, routine, null);
			}
		}

		// SendMessage: every script on an active object (enabled or not) that has the method receives it.
		internal static bool SendToObject(GameObject gameObject, string name, object value)
		{
			bool received = false;
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour == null || Methods(behaviour.GetType(), name).Length == 0)
				{
					continue;
				}
				received = true;
				IEnumerator routine = (value == null ? Call(behaviour, name) : Call(behaviour, name, value)) as IEnumerator;
				if (routine != null && behaviour.gameObject.activeInHierarchy)
				{
					Coroutine.Start(behaviour, routine, null);
				}
			}
			return received;
		}
	}
}
