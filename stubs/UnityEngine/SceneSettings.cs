// Part of the engine stand-in: the settings that the engine's scenes and prefabs hold beyond their
// blank objects, from the Player's table (one a line: what carries it, the setting, the value). A row
// whose first column names a class is set on each component of that class (or of a class built on it)
// made from scene or prefab data, before its Awake. Its setting is a member path from the component:
// fields or properties, array indices, a child of an object by its name, a component of an object by
// its class; `Length` resizes an array (to a number or an enum member of the class; new rows made
// as SceneData makes them). Its value
// is text, a number, an enum's name, true or false; for a texture, its Resources path (a blank texture
// of that name); for an object, the class whose object at or above the component carries it, or a
// member path from that class's component (SeqParty._panelCardList, what the scene wires), else a new
// child carrying that class (in place of the blank one); for a clip's `events`, the functions it calls
// at its end. A row whose first column is a prefab's path is set on the prefab's placeholder as it is
// loaded: `child` makes a named child, `component` adds the named class (and then the placeholder adds
// no other game script).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneSettings
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Dictionary<string, List<KeyValuePair<string, string>>> rows = new Dictionary<string, List<KeyValuePair<string, string>>>();

		internal static void Add(string target, string setting, string value)
		{
			List<KeyValuePair<string, string>> list;
			if (!rows.TryGetValue(target, out list))
			{
				rows[target] = list = new List<KeyValuePair<string, string>>();
			}
			list.Add(new KeyValuePair<string, string>(setting, value));
		}

		internal static void Clear()
		{
			rows.Clear();
		}

		// The rows of the component's class and the classes it is built on, set on it.
		internal static void Apply(Component component, int depth)
		{
			for (Type type = component.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
			{
				List<KeyValuePair<string, string>> list;
				if (rows.TryGetValue(type.Name, out list))
				{
					foreach (KeyValuePair<string, string> row in list)
					{
						Set(component, row.Key, row.Value, depth);
					}
				}
			}
		}

		// The rows of a prefab's path, set on its placeholder as it is loaded.
		internal static void ApplyPrefab(string path, GameObject placeholder)
		{
			List<KeyValuePair<string, string>> list;
			if (!rows.TryGetValue(path, out list))
			{
				return;
			}
			foreach (KeyValuePair<string, string> row in list)
			{
				if (row.Key == "child")
				{
					SceneData.NewChild(placeholder, row.Value);
				}
				else if (row.Key == "component")
				{
					placeholder.AddComponent(GameType(row.Value), SceneData.MaxDepth);
					placeholder.holdsPrefabScript = true;
				}
				else
				{
					throw new InvalidOperationException("Prefab setting '" + row.Key + "' of " + path + " is neither child nor component.");
				}
			}
		}

		static Type GameType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (type != null)
				{
					return type;
				}
			}
			throw new InvalidOperationException("No class " + name + " for a setting.");
		}

		static void Set(Component component, string setting, string value, int depth)
		{
			string[] path = setting.Split('.');
			object holder = component;
			int last = path.Length - (path[path.Length - 1] == "Length" ? 2 : 1);
			for (int i = 0; i < last; i++)
			{
				holder = Get(holder, path[i]);
				if (holder == null)
				{
					throw new InvalidOperationException("Setting " + setting + " of " + component.GetType().Name + ": " + path[i] + " holds nothing.");
				}
			}
			Type type = MemberType(holder, path[last]);
			object made;
			if (last < path.Length - 1)
			{
				Array old = (Array)Get(holder, path[last]);
				Component owner = holder as Component ?? component;
				made = SceneData.Resize(old, type.GetElementType(), Count(component, value), owner.gameObject, path[last], depth);
			}
			else
			{
				made = Convert(component, holder, type, value, string.Join(string.Empty, path), depth);
			}
			Object replaced = Get(holder, path[last]) as Object;
			SetMember(holder, path[last], made);
			// a blank child that the scene data made for the member goes when a new one takes its place
			GameObject blank = replaced is Component ? ((Component)replaced).gameObject : replaced as GameObject;
			if (blank && blank.isPlaceholder && blank.transform.parent == component.transform && made is Object && blank != (made as GameObject ?? ((Component)made).gameObject))
			{
				blank.DestroyNow();
			}
		}

		// A number, or an enum's member named from the component's class (OptionType.Max).
		static int Count(Component component, string value)
		{
			int count;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
			{
				return count;
			}
			int dot = value.LastIndexOf('.');
			Type type = component.GetType().GetNestedType(value.Substring(0, dot), BindingFlags.Public | BindingFlags.NonPublic);
			return System.Convert.ToInt32(Enum.Parse(type, value.Substring(dot + 1)), CultureInfo.InvariantCulture);
		}

		static object Convert(Component component, object holder, Type type, string value, string name, int depth)
		{
			if (type == typeof(string))
			{
				return value;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, value);
			}
			if (type.IsPrimitive)
			{
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			if (type == typeof(AnimationEvent[]))
			{
				float end = ((AnimationClip)holder).length;
				return Array.ConvertAll(value.Split(' ', StringSplitOptions.RemoveEmptyEntries), name => new AnimationEvent { functionName = name, time = end });
			}
			if (typeof(Texture).IsAssignableFrom(type))
			{
				return Resources.Load(value, type);
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				string[] path = value.Split('.');
				for (Transform t = component.transform; t != null; t = t.parent)
				{
					foreach (Component found in t.gameObject.components)
					{
						if (IsNamed(found.GetType(), path[0]))
						{
							object member = found;
							for (int i = 1; i < path.Length; i++)
							{
								member = Get(member, path[i]);
							}
							return type == typeof(GameObject) && path.Length == 1 ? found.gameObject : member;
						}
					}
				}
				Type made = GameType(value);
				if (!type.IsAssignableFrom(made))
				{
					throw new InvalidOperationException("No " + value + " at or above " + component.GetType().Name + " for its setting.");
				}
				return SceneData.NewChild(component.gameObject, name).AddComponent(made, Math.Max(depth - 1, 0));
			}
			throw new InvalidOperationException("A setting of " + component.GetType().Name + " cannot hold a " + type.Name + ".");
		}

		static bool IsNamed(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				if (type.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		static object Get(object holder, string member)
		{
			int index;
			if (int.TryParse(member, out index))
			{
				return ((IList)holder)[index];
			}
			FieldInfo field = Field(holder.GetType(), member);
			if (field == null && (holder is GameObject || holder is Component) && holder.GetType().GetProperty(member, Flags) == null)
			{
				GameObject owner = holder as GameObject ?? ((Component)holder).gameObject;
				Transform child = owner.transform.Find(member);
				return child != null ? child.gameObject : owner.GetComponent(GameType(member));
			}
			return field != null ? field.GetValue(holder) : Property(holder.GetType(), member).GetValue(holder);
		}

		static Type MemberType(object holder, string member)
		{
			int index;
			if (int.TryParse(member, out index))
			{
				return holder.GetType().IsArray ? holder.GetType().GetElementType() : holder.GetType().GetGenericArguments()[0];
			}
			FieldInfo field = Field(holder.GetType(), member);
			return field != null ? field.FieldType : Property(holder.GetType(), member).PropertyType;
		}

		static void SetMember(object holder, string member, object value)
		{
			int index;
			if (int.TryParse(member, out index))
			{
				((IList)holder)[index] = value;
				return;
			}
			FieldInfo field = Field(holder.GetType(), member);
			if (field != null)
			{
				field.SetValue(holder, value);
			}
			else
			{
				Property(holder.GetType(), member).SetValue(holder, value);
			}
		}

		static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}
			return null;
		}

		static PropertyInfo Property(Type type, string name)
		{
			PropertyInfo property = type.GetProperty(name, Flags);
			if (property == null)
			{
				throw new InvalidOperationException(type.Name + " has no member " + name + " for a setting.");
			}
			return property;
		}
	}
}
