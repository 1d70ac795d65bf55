// Stand-in for Unity's message dispatch: script methods found by name, private ones too, up the class chain.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The most-derived declarations first; one without parameters and one with one parameter, either may be null.
		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			found = new MethodInfo[2];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n < 2 && found[n] == null) found[n] = m;
				}
			cache[(type, name)] = found;
			return found;
		}

		public static bool Has(object target, string name)
		{
			MethodInfo[] m = Find(target.GetType(), name);
			return m[0] != null || m[1] != null;
		}

		// Calls the method if the script has it; an exception in it is logged, as Unity does.
		public static bool Send(object target, string name, object value)
		{
			MethodInfo[] m = Find(target.GetType(), name);
			MethodInfo method = m[1] != null && (value != null || m[0] == null) ? m[1] : m[0];
			if (method == null) return false;
			Invoke(target, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
			return true;
		}

		// Calls a message without arguments; an IEnumerator result runs as a coroutine (e.g. IEnumerator Start).
		public static void Call(MonoBehaviour target, string name)
		{
			MethodInfo method = Find(target.GetType(), name)[0];
			if (method == null) return;
			object result = Invoke(target, method, null);
			if (result is System.Collections.IEnumerator) target.StartCoroutine((System.Collections.IEnumerator)result);
		}

		internal static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
