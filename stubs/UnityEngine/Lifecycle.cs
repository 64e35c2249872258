// Part of the engine stand-in: sends Awake, OnEnable, OnDisable and OnDestroy as objects are added,
// activated, enabled, deactivated and destroyed.
namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static void Added(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null || component.gameObject.isAsset)
			{
				return;
			}
			EngineLoop.AddBehaviour(behaviour);
			if (behaviour.gameObject.activeInHierarchy)
			{
				Wake(behaviour);
			}
		}

		static void Wake(MonoBehaviour behaviour)
		{
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Messages.Send(behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour.enableCalled && !behaviour.isDestroyed && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.enableCalled = true;
				Messages.Send(behaviour, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour behaviour)
		{
			if (behaviour.enableCalled)
			{
				behaviour.enableCalled = false;
				Messages.Send(behaviour, "OnDisable");
			}
		}

		internal static void Activate(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && gameObject.activeInHierarchy)
				{
					Wake(behaviour);
				}
			}
			foreach (Transform child in gameObject.transform.Children())
			{
				if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy)
				{
					Activate(child.gameObject);
				}
			}
		}

		internal static void Deactivate(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					Sleep(behaviour);
					Coroutine.Stop(behaviour, c => true);
				}
			}
			foreach (Transform child in gameObject.transform.Children())
			{
				if (child.gameObject.activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void EnabledChanged(Behaviour component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null || behaviour.gameObject == null || !behaviour.gameObject.activeInHierarchy)
			{
				return;
			}
			if (behaviour.enabled)
			{
				Wake(behaviour);
			}
			else
			{
				Sleep(behaviour);
			}
		}

		internal static void Destroyed(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null || component.isDestroyed)
			{
				return;
			}
			Sleep(behaviour);
			if (behaviour.awoken)
			{
				Messages.Send(behaviour, "OnDestroy");
			}
			Coroutine.Stop(behaviour, c => true);
			Invocation.Cancel(behaviour, null);
			EngineLoop.RemoveBehaviour(behaviour);
		}
	}
}
