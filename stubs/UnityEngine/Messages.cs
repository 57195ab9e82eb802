// Stand-in for Unity's engine: calling a script's methods by name (messages, SendMessage,
// StartCoroutine by name), public or not, declared in the script's class or a base class, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The methods of that name with no or one parameter, the most derived class first.
		static MethodInfo[] Candidates(Type type, string name)
		{
			lock (s_Cache)
			{
				Dictionary<string, MethodInfo[]> byName;
				if (!s_Cache.TryGetValue(type, out byName))
					s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
				MethodInfo[] found;
				if (byName.TryGetValue(name, out found))
					return found;
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; (object)t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(Flags))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							list.Add(m);
				byName[name] = found = list.ToArray();
				return found;
			}
		}

		internal static bool Has(Type type, string name)
		{
			return Candidates(type, name).Length > 0;
		}

		static MethodInfo Choose(MethodInfo[] candidates, object value)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if ((object)none == null)
						none = m;
				}
				else if ((object)one == null && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
					one = m;
			}
			if (value != null)
				return (object)one != null ? one : none;
			if ((object)none != null)
				return none;
			foreach (MethodInfo m in candidates)
				return m;
			return null;
		}

		// Calls the method; a method that returns an IEnumerator is started as a coroutine, as Unity does
		// for messages. Returns whether the script has such a method. Exceptions are logged.
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Choose(Candidates(target.GetType(), name), value);
			if ((object)m == null)
				return false;
			object result = Invoke(target, m, value);
			if (result is IEnumerator && target.IsAlive && target.gameObject.activeInHierarchy)
				PlayerLoop.StartCoroutine(target, (IEnumerator)result, null);
			return true;
		}

		// The message to the enabled scripts of an active object (trigger and animation events; SendMessage reaches disabled ones too).
		internal static void SendToEnabled(GameObject go, string name, object value)
		{
			if (!go.IsAlive || !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && c.IsAlive && ((MonoBehaviour)c).enabled)
					Send((MonoBehaviour)c, name, value);
		}

		// Calls the method and hands back what it returns (null when there is none; a missing method is logged).
		internal static object Call(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Choose(Candidates(target.GetType(), name), value);
			if ((object)m == null)
			{
				Debug.LogError("Method '" + name + "' not found on " + target.GetType().Name);
				return null;
			}
			return Invoke(target, m, value);
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + m.Name + " of class " + target.GetType().Name + ": " + e.Message);
			}
			return null;
		}
	}
}
