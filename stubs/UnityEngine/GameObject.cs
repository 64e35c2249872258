// Stand-in for UnityEngine.GameObject: a named object carrying components and a Transform, active or not,
// with Find, SendMessage and the component lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		internal bool activeFlag = true;

		// A prefab asset (from Resources) lies outside the scene: no messages, not found by Find.
		internal bool isAsset;

		// A blank placeholder for a prefab that is not here: GetComponent adds what is asked for.
		internal bool isPlaceholder;

		// A placeholder holding the script that its prefab's row names: it adds no other game script.
		internal bool holdsPrefabScript;

		internal bool keepOnLoad;

		Transform ownTransform;

		/// <summary>
		/// Any int is stored here; Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;

		public bool isStatic;

		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined in the
		/// project's tag list is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject()
			: this("New Game Object")
		{
		}

		public GameObject(string name)
			: this(name, false)
		{
		}

		public GameObject(string name, params Type[] components)
			: this(name, false)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			ownTransform = new Transform();
			ownTransform.Attach(this);
			components.Add(ownTransform);
			if (!asset)
			{
				EngineLoop.AddObject(this);
			}
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public bool activeSelf
		{
			get { return activeFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || isDestroyed)
				{
					return false;
				}
				for (Transform t = ownTransform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			activeFlag = value;
			if (!wasActive && activeInHierarchy)
			{
				Lifecycle.Activate(this);
			}
			else if (wasActive && !activeInHierarchy)
			{
				Lifecycle.Deactivate(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in ownTransform)
			{
				child.gameObject.SetActiveRecursively(state);
			}
			SetActive(state);
		}

		public void SampleAnimation(AnimationClip clip, float time)
		{
			clip.SampleAnimation(this, time);
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, so a tag that is not defined simply gives false,
			// where Unity logs an error for an undefined tag.
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return AddComponent(componentType, -1);
		}

		// A component made from scene or prefab data gets its serialized fields filled (fillDepth >= 0).
		internal Component AddComponent(Type componentType, int fillDepth)
		{
			if (componentType == typeof(Transform))
			{
				return ownTransform;
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.Attach(this);
			components.Add(component);
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && GetComponent(required) == null)
					{
						AddComponent(required, fillDepth);
					}
				}
			}
			if (fillDepth >= 0)
			{
				SceneData.Fill(component, fillDepth);
			}
			Lifecycle.Added(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			// On a placeholder object a missing component is created and returned (see
			// AddToPlaceholder), while Unity's GetComponent never adds a component and gives null.
			return FindComponent(type) ?? AddToPlaceholder(type);
		}

		Component FindComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component) && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		// A placeholder prefab (or a copy of one) has whatever component is asked of it (for an abstract
		// type, the concrete one a scene field would get); one holding its prefab's own script has no
		// other game script (a MonoBehaviour neither the engine's nor NGUI's), as on the engine.
		Component AddToPlaceholder(Type type)
		{
			Type made = isPlaceholder && typeof(Component).IsAssignableFrom(type) ? SceneData.Concrete(type) : null;
			return made == null || holdsPrefabScript && IsGameScript(made) ? null : AddComponent(made, SceneData.MaxDepth);
		}

		static bool IsGameScript(Type type)
		{
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t == null || t.Name == "NGUIBehaviour" || t.Assembly == typeof(Object).Assembly)
				{
					return false;
				}
			}
			return true;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in components)
			{
				if (component.GetType().Name == type && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(type, found, false, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] found = GetComponentsInChildren(type, includeInactive);
			if (found.Length > 0)
			{
				return found[0];
			}
			return includeInactive || activeInHierarchy ? AddToPlaceholder(type) : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, found, true, includeInactive);
			// For an active placeholder with no match, the array holds one newly added component,
			// where Unity returns an empty array.
			Component made = found.Count == 0 && (includeInactive || activeInHierarchy) ? AddToPlaceholder(type) : null;
			return made == null ? found.ToArray() : new[] { made };
		}

		void Collect(Type type, List<Component> found, bool children, bool includeInactive)
		{
			if (!children || includeInactive || activeInHierarchy)
			{
				foreach (Component component in components)
				{
					if (type.IsInstanceOfType(component) && !component.isDestroyed)
					{
						found.Add(component);
					}
				}
			}
			if (children)
			{
				foreach (Transform child in ownTransform)
				{
					child.gameObject.Collect(type, found, true, includeInactive);
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					Component found = t.gameObject.FindComponent(type);
					if (found != null)
					{
						return found;
					}
				}
			}
			return activeInHierarchy ? AddToPlaceholder(type) : null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					found.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = Messages.SendToObject(this, methodName, parameter);
			foreach (Transform child in ownTransform)
			{
				received |= child.gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				received |= Messages.SendToObject(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.name == path[0] && (!fromRoot || go.transform.parent == null) && go.activeInHierarchy)
				{
					Transform found = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path, 1, path.Length - 1));
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// A tag that is not defined gives null here and an empty array below, while Unity throws
		/// for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		internal override void DestroyNow()
		{
			if (isDestroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				Lifecycle.Deactivate(this);
			}
			DestroyTree();
			ownTransform.SetParentInternal(null);
		}

		void DestroyTree()
		{
			foreach (Transform child in ownTransform.Children())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component component in components.ToArray())
			{
				Lifecycle.Destroyed(component);
				component.isDestroyed = true;
			}
			isDestroyed = true;
			EngineLoop.RemoveObject(this);
		}
	}
}
