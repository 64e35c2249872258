// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's rule that a destroyed
// object equals null, Instantiate (a deep copy), Destroy at the end of the frame and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;

		readonly int instanceId = ++nextInstanceId;

		string objectName = string.Empty;

		internal bool isDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if ((object)otherObject == null && other != null)
			{
				return false;
			}
			return Compare(this, otherObject);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool Alive(Object o)
		{
			return (object)o != null && !o.isDestroyed;
		}

		static bool Compare(Object a, Object b)
		{
			if ((object)b == null)
			{
				return !Alive(a);
			}
			if ((object)a == null)
			{
				return !Alive(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return Compare(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !Compare(a, b);
		}

		public static implicit operator bool(Object exists)
		{
			return Alive(exists);
		}

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)ObjectCloner.Clone(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Clone(original, parent);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate(original, position, rotation, null);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj))
			{
				EngineLoop.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj))
			{
				obj.DestroyNow();
			}
		}

		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub, so this does the same as
		/// DestroyImmediate(obj), whereas Unity refuses with an error to destroy an asset unless
		/// the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyImmediate(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (Alive(go))
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					found.Add(go);
				}
				foreach (Component component in go.components)
				{
					if (type.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		// Destroys the object now: messages first, then it equals null.
		internal virtual void DestroyNow()
		{
			isDestroyed = true;
		}
	}
}
