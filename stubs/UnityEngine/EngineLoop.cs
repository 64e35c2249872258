// Part of the engine stand-in: the frame loop that the player and the tests run. It keeps the scene's
// objects and scripts, the scene table, and runs one frame per Step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();

		static readonly Dictionary<string, List<KeyValuePair<string, Type[]>>> sceneObjects = new Dictionary<string, List<KeyValuePair<string, Type[]>>>();

		static readonly List<KeyValuePair<string, AsyncOperation>> levelQueue = new List<KeyValuePair<string, AsyncOperation>>();

		static float fixedTime;

		// The scene table: Application.LoadLevel(name) makes a root GameObject named name carrying these components.
		public static void RegisterScene(string name, params Type[] rootComponents)
		{
			scenes[name] = rootComponents;
		}

		// The scene's other objects: loading the scene also makes a top-level GameObject named name
		// carrying these components (what the game finds by name, or a manager beside the root).
		public static void RegisterSceneObject(string scene, string name, params Type[] components)
		{
			List<KeyValuePair<string, Type[]>> list;
			if (!sceneObjects.TryGetValue(scene, out list))
			{
				sceneObjects[scene] = list = new List<KeyValuePair<string, Type[]>>();
			}
			list.Add(new KeyValuePair<string, Type[]>(name, components));
		}

		// A setting of the scenes and prefabs (SceneSettings): the class or prefab path that carries it,
		// the setting, its value.
		public static void RegisterSetting(string target, string setting, string value)
		{
			SceneSettings.Add(target, setting, value);
		}

		// After Application.Quit no frame runs.
		public static void Step(float deltaTime = 1f / 30f)
		{
			if (Application.isQuitting)
			{
				return;
			}
			Time.Advance(deltaTime);
			WWW.AwaitPending(deltaTime);
			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour behaviour in current)
			{
				if (!behaviour.started && behaviour && behaviour.isActiveAndEnabled)
				{
					behaviour.started = true;
					Messages.Send(behaviour, "Start");
				}
			}
			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Send(current, "FixedUpdate");
				Time.inFixedStep = false;
			}
			Send(current, "Update");
			Invocation.RunDue();
			Coroutine.RunPass(false);
			Animation.SendEvents();
			Send(current, "LateUpdate");
			Coroutine.RunPass(true);
			foreach (KeyValuePair<Object, float> pending in destroyQueue.ToArray())
			{
				if (pending.Value <= Time.time)
				{
					destroyQueue.Remove(pending);
					if (pending.Key)
					{
						pending.Key.DestroyNow();
					}
				}
			}
			LoadQueuedLevels();
		}

		static void Send(MonoBehaviour[] current, string message)
		{
			foreach (MonoBehaviour behaviour in current)
			{
				if (behaviour.started && behaviour && behaviour.isActiveAndEnabled)
				{
					Messages.Send(behaviour, message);
				}
			}
		}

		public static void Run(int frames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		// Runs frames until done() holds (checked before each frame); false when maxFrames ran out first.
		public static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
				{
					return true;
				}
				Step(deltaTime);
			}
			return done();
		}

		// Destroys every object and clears the scenes, the clock and the loop's state (between tests).
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go && go.transform.parent == null)
				{
					go.DestroyNow();
				}
			}
			foreach (ScriptableObject instance in ScriptableObject.instances)
			{
				instance.DestroyNow();
			}
			ScriptableObject.instances.Clear();
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			sceneObjects.Clear();
			SceneSettings.Clear();
			Animation.ClearEvents();
			levelQueue.Clear();
			fixedTime = 0f;
			Coroutine.Clear();
			Invocation.Clear();
			WWW.Clear();
			Resources.Clear();
			PlayerPrefs.Reload();
			Application.Reset();
			Time.Reset();
		}

		internal static void AddObject(GameObject go)
		{
			objects.Add(go);
		}

		internal static void RemoveObject(GameObject go)
		{
			objects.Remove(go);
		}

		internal static GameObject[] SceneObjects()
		{
			return objects.ToArray();
		}

		internal static void AddBehaviour(MonoBehaviour behaviour)
		{
			behaviours.Add(behaviour);
		}

		internal static void RemoveBehaviour(MonoBehaviour behaviour)
		{
			behaviours.Remove(behaviour);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void QueueLevel(string name, AsyncOperation operation)
		{
			levelQueue.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
		}

		static void LoadQueuedLevels()
		{
			foreach (KeyValuePair<string, AsyncOperation> load in levelQueue.ToArray())
			{
				if (load.Value != null && !load.Value.allowSceneActivation)
				{
					continue;
				}
				levelQueue.Remove(load);
				LoadLevel(load.Key, load.Value != null && load.Value.additive);
				if (load.Value != null)
				{
					load.Value.Finish();
				}
			}
		}

		// A scene object, made inactive: all of the scene's objects are there before the first Awake.
		static GameObject MakeSceneObject(string name, Type[] components)
		{
			GameObject go = new GameObject(name);
			go.activeFlag = false;
			foreach (Type type in components)
			{
				go.AddComponent(type, SceneData.MaxDepth);
			}
			return go;
		}

		// Loads a level now: the objects of the previous level go (unless additive or DontDestroyOnLoad).
		internal static void LoadLevel(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go && go.transform.parent == null && !go.keepOnLoad)
					{
						go.DestroyNow();
					}
				}
			}
			Application.SetLoadedLevel(name);
			Type[] rootComponents;
			if (!scenes.TryGetValue(name, out rootComponents))
			{
				Debug.LogWarning("Level '" + name + "' is not in the scene table; it loads empty.");
				rootComponents = Type.EmptyTypes;
			}
			List<GameObject> made = new List<GameObject>();
			List<KeyValuePair<string, Type[]>> others;
			if (sceneObjects.TryGetValue(name, out others))
			{
				foreach (KeyValuePair<string, Type[]> other in others)
				{
					made.Add(MakeSceneObject(other.Key, other.Value));
				}
			}
			made.Add(MakeSceneObject(name, rootComponents));
			foreach (GameObject go in made)
			{
				go.SetActive(true);
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (behaviour && behaviour.gameObject.activeInHierarchy)
				{
					Messages.Call(behaviour, "OnLevelWasLoaded", Application.loadedLevel);
				}
			}
		}
	}
}
