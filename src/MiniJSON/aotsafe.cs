/*
 * Enumerates any object through its non-generic IEnumerable interface, found and invoked by
 * reflection, casting each element to T and passing it to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace MiniJSON
{
	public class AotSafe
	{
		public static void ForEach<T>(object enumerable, Action<T> action)
		{
			// A null input is treated as empty and returns without calling the action.
			if (enumerable == null)
			{
				return;
			}

			// Accepts only the non-generic IEnumerable. A type that does not implement it leads to
			// the exception below.
			var interfase = System.Linq.Enumerable.FirstOrDefault(enumerable.GetType().GetInterfaces(), (x) => !x.IsGenericType && x == typeof(IEnumerable));
			if (interfase == null)
			{
				throw new ArgumentException("Object does not implement IEnumerable interface", "enumerable");
			}

			MethodInfo methodGetEnumerator = interfase.GetMethod("GetEnumerator");
			if (methodGetEnumerator == null)
			{
				throw new InvalidOperationException("Failed to get 'GetEnumberator()' method info from IEnumerable type");
			}

			IEnumerator iter = null;

			try
			{
				iter = (IEnumerator)methodGetEnumerator.Invoke(enumerable, null);
				if (iter is IEnumerator)
				{
					while (iter.MoveNext())
					{
						// The cast throws if an element is not a T. For example, a boxed int with
						// T as long fails, because unboxing needs the exact type.
						action((T)iter.Current);
					}
				}
			}
			finally
			{
				// Runs even when the action throws, disposing the enumerator if it is IDisposable.
				IDisposable disposable = iter as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}
}
