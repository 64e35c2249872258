// Part of the engine stand-in: the calls that MonoBehaviour.Invoke and InvokeRepeating put off.
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class Invocation
	{
		static readonly List<Invocation> pending = new List<Invocation>();

		MonoBehaviour owner;

		string methodName;

		float time;

		float repeatRate;

		internal static void Add(MonoBehaviour owner, string methodName, float delay, float repeatRate)
		{
			pending.Add(new Invocation { owner = owner, methodName = methodName, time = Time.time + delay, repeatRate = repeatRate });
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			pending.RemoveAll(i => i.owner == (object)owner && (methodName == null || i.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return pending.Exists(i => i.owner == (object)owner && (methodName == null || i.methodName == methodName));
		}

		internal static void Clear()
		{
			pending.Clear();
		}

		internal static void RunDue()
		{
			foreach (Invocation invocation in pending.ToArray())
			{
				if (!pending.Contains(invocation) || Time.time < invocation.time)
				{
					continue;
				}
				if (invocation.repeatRate < 0f)
				{
					pending.Remove(invocation);
				}
				else
				{
					invocation.time += invocation.repeatRate;
				}
				if (invocation.owner && invocation.owner.gameObject.activeInHierarchy)
				{
					Messages.Send(invocation.owner, invocation.methodName);
				}
			}
		}
	}
}
