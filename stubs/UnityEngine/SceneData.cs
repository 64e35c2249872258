// Part of the engine stand-in: fills the serialized fields of a component made from scene or prefab
// data as a blank scene would: object fields get a new blank child carrying them (a placeholder: it
// has whatever component is asked of it) or the game component of their type above them, arrays of
// objects ArrayLength such children, other arrays and lists an empty one, strings an empty string,
// serializable classes a fresh instance. An Animation gets a blank default clip. Then the settings
// of the Player's table for the component's class are set (SceneSettings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneData
	{
		internal const int MaxDepth = 4;

		// How many elements a serialized array of objects holds: enough for the slots the screens index.
		internal const int ArrayLength = 10;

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
			Animation animation = component as Animation;
			if (animation != null && animation.clip == null)
			{
				animation.clip = new AnimationClip();	// the scene's default clip, blank as its art is not here
			}
			FillFields(component, component.GetType(), component.gameObject, depth);
			SceneSettings.Apply(component, depth);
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
					Type element = fieldType.GetElementType();
					Array array = Array.CreateInstance(element, 0);
					field.SetValue(target, Resize(array, element, RowType(element) != null && depth > 0 ? ArrayLength : 0, owner, field.Name, depth));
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
					Component above = fieldType.Assembly == typeof(Object).Assembly ? null : Above(owner, fieldType);
					if (above != null)
					{
						field.SetValue(target, above);
					}
					else if (depth > 0 && made != null)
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

		// What an array of this element type holds a child for: GameObject or a concrete component; else null.
		static Type RowType(Type element)
		{
			return element == typeof(GameObject) ? element : typeof(Component).IsAssignableFrom(element) ? Concrete(element) : null;
		}

		// The array at a new length: the rows it had, then new children named after the field and their
		// index; the blank children of rows cut off go.
		internal static Array Resize(Array old, Type element, int length, GameObject owner, string name, int depth)
		{
			Type rowType = RowType(element);
			Array array = Array.CreateInstance(element, length);
			Array.Copy(old, array, Math.Min(old.Length, length));
			for (int i = length; i < old.Length; i++)
			{
				Object row = old.GetValue(i) as Object;
				GameObject child = row is Component ? ((Component)row).gameObject : row as GameObject;
				if (child && child.isPlaceholder && child.transform.parent == owner.transform)
				{
					child.DestroyNow();
				}
			}
			for (int i = old.Length; i < length && rowType != null; i++)
			{
				GameObject child = NewChild(owner, name + i);
				array.SetValue(rowType == typeof(GameObject) ? child : rowType == typeof(Transform) ? child.transform : child.AddComponent(rowType, depth - 1), i);
			}
			return array;
		}

		// A scene wires a reference to a game component of a type that an object above holds (a panel's
		// sequence, a list item's panel) to that one.
		static Component Above(GameObject owner, Type type)
		{
			for (Transform parent = owner.transform.parent; parent != null; parent = parent.parent)
			{
				Component[] found = parent.gameObject.GetComponents(type);
				if (found.Length > 0)
				{
					return found[0];
				}
			}
			return null;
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

		internal static GameObject NewChild(GameObject owner, string name)
		{
			GameObject child = new GameObject(name, owner.isAsset);
			child.isPlaceholder = true;
			child.transform.SetParentInternal(owner.transform);
			return child;
		}
	}
}
