// Part of the engine stand-in: fills the serialized fields of a component made from scene or prefab
// data as an empty scene would: object fields get a new child carrying them, arrays and lists an
// empty one, strings an empty string, serializable classes a fresh instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneData
	{
		internal const int MaxDepth = 3;

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The serialized fields of a type: public or [SerializeField], not [NonSerialized], static or readonly.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(Flags))
				{
					if (!field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && IsSerializable(field.FieldType))
					{
						yield return field;
					}
				}
			}
		}

		internal static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
			{
				return true;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type);
		}

		internal static void Fill(Component component, int depth)
		{
			FillFields(component, component.GetType(), component.gameObject, depth);
		}

		static void FillFields(object target, Type type, GameObject owner, int depth)
		{
			foreach (FieldInfo field in SerializedFields(type))
			{
				Type fieldType = field.FieldType;
				object value = field.GetValue(target);
				if (value != null && !(value is Object))
				{
					continue;
				}
				if (value is Object && (Object)value)
				{
					continue;
				}
				if (fieldType == typeof(string))
				{
					field.SetValue(target, string.Empty);
				}
				else if (fieldType.IsArray)
				{
					field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
				}
				else if (fieldType.IsGenericType)
				{
					field.SetValue(target, Activator.CreateInstance(fieldType));
				}
				else if (fieldType == typeof(GameObject))
				{
					if (depth > 0)
					{
						field.SetValue(target, NewChild(owner, field.Name));
					}
				}
				else if (typeof(Component).IsAssignableFrom(fieldType))
				{
					Type made = Concrete(fieldType);
					if (depth > 0 && made != null)
					{
						GameObject child = NewChild(owner, field.Name);
						field.SetValue(target, made == typeof(Transform) ? child.transform : child.AddComponent(made, depth - 1));
					}
				}
				else if (!fieldType.IsValueType && !typeof(Object).IsAssignableFrom(fieldType) && depth > 0 && fieldType.GetConstructor(Type.EmptyTypes) != null)
				{
					object instance = Activator.CreateInstance(fieldType);
					FillFields(instance, fieldType, owner, depth - 1);
					field.SetValue(target, instance);
				}
			}
		}

		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

		// The component a field of this type holds in a scene: the type itself, or for an abstract
		// type (a tween base, say) its first concrete subclass by name.
		internal static Type Concrete(Type type)
		{
			if (!type.IsAbstract || type.ContainsGenericParameters)
			{
				return type.ContainsGenericParameters ? null : type;
			}
			Type found;
			if (!concrete.TryGetValue(type, out found))
			{
				foreach (Type candidate in type.Assembly.GetTypes())
				{
					if (!candidate.IsAbstract && !candidate.ContainsGenericParameters && type.IsAssignableFrom(candidate) && (found == null || string.CompareOrdinal(candidate.FullName, found.FullName) < 0))
					{
						found = candidate;
					}
				}
				concrete[type] = found;
			}
			return found;
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject child = new GameObject(name, owner.isAsset);
			child.isPlaceholder = true;
			child.transform.SetParentInternal(owner.transform);
			return child;
		}
	}
}
