// Part of the engine stand-in: Instantiate's deep copy. A GameObject is copied with its children and
// components; references to objects inside the copied hierarchy are remapped to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		const int MaxDepth = 8;

		internal static Object Clone(Object original, Transform parent)
		{
			return Clone(original, parent, null, Quaternion.identity);
		}

		// A given position places the copy (world position and rotation) before its Awake, as Unity does.
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceObject = original as GameObject;
			if (sourceObject == null && original is Component)
			{
				sourceObject = ((Component)original).gameObject;
			}
			if (sourceObject == null)
			{
				// Copies every field, the non-serialized ones too, where Unity copies only the
				// fields it serializes.
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				CopyAllFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> copies = new List<Component>();
			GameObject root = CopyTree(sourceObject, map, copies);
			root.name = sourceObject.name + "(Clone)";
			root.activeFlag = false;
			foreach (Component component in copies)
			{
				Component source = FindSource(map, component);
				CopyFields(source, component, map);
			}
			foreach (Component component in copies)
			{
				Lifecycle.Added(component);
			}
			root.transform.SetParentInternal(parent);
			if (position.HasValue)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation;
			}
			else if (parent == null)
			{
				root.transform.position = sourceObject.transform.position;
				root.transform.rotation = sourceObject.transform.rotation;
			}
			root.SetActive(sourceObject.activeSelf);
			return map[original];
		}

		static Component FindSource(Dictionary<Object, Object> map, Component copy)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Value == (object)copy)
				{
					return (Component)pair.Key;
				}
			}
			return null;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> copies)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.activeFlag = source.activeFlag;
			copy.isPlaceholder = source.isPlaceholder;
			copy.holdsPrefabScript = source.holdsPrefabScript;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component component in source.components)
			{
				if (component is Transform || component.isDestroyed)
				{
					continue;
				}
				Component made = (Component)Activator.CreateInstance(component.GetType(), true);
				made.Attach(copy);
				copy.components.Add(made);
				map[component] = made;
				copies.Add(made);
			}
			foreach (Transform child in source.transform.Children())
			{
				if (!child.isDestroyed)
				{
					CopyTree(child.gameObject, map, copies).transform.SetParentInternal(copy.transform);
				}
			}
			return copy;
		}

		// Engine components keep all their state; a game script gets its serialized fields, as Unity copies.
		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			Type type = source.GetType();
			Type engineBase = type;
			while (engineBase.Assembly != typeof(Object).Assembly)
			{
				engineBase = engineBase.BaseType;
			}
			if (engineBase != typeof(MonoBehaviour))
			{
				CopyAllFields(source, copy, engineBase, map, 0);
			}
			foreach (FieldInfo field in SceneData.SerializedFields(type))
			{
				field.SetValue(copy, CopyValue(field.GetValue(source), map, true, 0));
			}
			Behaviour behaviour = source as Behaviour;
			if (behaviour != null)
			{
				((Behaviour)copy).enabled = behaviour.enabled;
			}
		}

		// Every field below the engine's base classes (whose own state is set by the copy itself).
		static void CopyAllFields(object source, object copy, Type from, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from; t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(Flags))
				{
					if (!field.IsLiteral)
					{
						field.SetValue(copy, CopyValue(field.GetValue(source), map, false, depth));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool serializedOnly, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
			{
				return value;
			}
			Object engineObject = value as Object;
			if ((object)engineObject != null)
			{
				Object mapped;
				return map.TryGetValue(engineObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || depth >= MaxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, serializedOnly, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map, serializedOnly, depth + 1));
				}
				return copy;
			}
			if (serializedOnly)
			{
				if (!SceneData.IsSerializable(type))
				{
					return value;
				}
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo field in SceneData.SerializedFields(type))
				{
					field.SetValue(copy, CopyValue(field.GetValue(value), map, true, depth + 1));
				}
				return copy;
			}
			if (type.Assembly == typeof(Object).Assembly)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyAllFields(value, copy, type, map, depth + 1);
				return copy;
			}
			if (value is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					copy[entry.Key] = CopyValue(entry.Value, map, false, depth + 1);
				}
				return copy;
			}
			return value;
		}
	}
}
