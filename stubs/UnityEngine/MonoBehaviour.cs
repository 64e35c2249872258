// Stand-in for UnityEngine.MonoBehaviour: a game script whose messages (Awake, Start, Update ...) are
// found by name and called by the frame loop, with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		internal bool started;

		internal bool enableCalled;

		public bool useGUILayout = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object routine = value == null ? Messages.Call(this, methodName) : Messages.Call(this, methodName, value);
			if (!(routine is IEnumerator))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, (IEnumerator)routine, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutine.Stop(this, c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutine.Stop(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutine.Stop(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Invocation.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invocation.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invocation.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invocation.Cancel(this, methodName);
		}

		public bool IsInvoking()
		{
			return Invocation.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Invocation.IsInvoking(this, methodName);
		}
	}
}
