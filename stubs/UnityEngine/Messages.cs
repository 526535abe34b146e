// Part of the Unity engine stand-in: finds script methods by name (private ones too) and calls them
// with zero or one argument, as SendMessage, Invoke and the engine's callbacks do. A method that
// returns IEnumerator runs as a coroutine; an exception is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (!cache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				cache[key] = found;
			}
			return found;
		}

		internal static bool Has(MonoBehaviour target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		/// <summary>An engine callback (Awake, Start, Update...) with no argument.</summary>
		internal static void CallScript(MonoBehaviour target, string name)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length > 0)
			{
				Invoke(target, methods[0], methods[0].GetParameters().Length == 0 ? null : new object[] { null });
			}
		}

		/// <summary>Calls the method; returns the Coroutine when it is one, else the method's result.</summary>
		internal static object CallMethod(MonoBehaviour target, string name, object arg, bool hasArg, bool log)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
				{
					chosen = m;
					break;
				}
				if (ps.Length == 0 && chosen == null)
				{
					chosen = m;
				}
			}
			if (chosen == null)
			{
				if (methods.Length > 0 || log)
				{
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name);
				}
				return null;
			}
			return Invoke(target, chosen, chosen.GetParameters().Length == 1 ? new object[] { arg } : null);
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(m.IsStatic ? null : target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			if (result is IEnumerator)
			{
				return target.StartCoroutine((IEnumerator)result);
			}
			return result;
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			// As in the engine, a destroyed object cannot be sent to.
			if (go.destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			bool received = false;
			if (go.activeInHierarchy)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && Has(mb, name))
					{
						received = true;
						CallMethod(mb, name, arg, hasArg, true);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		/// <summary>An animation event: a receiver with a parameter gets the event.</summary>
		internal static void SendEvent(GameObject go, AnimationEvent e)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				foreach (MethodInfo m in Find(mb.GetType(), e.functionName))
				{
					ParameterInfo[] ps = m.GetParameters();
					received = true;
					Invoke(mb, m, ps.Length == 1 ? new object[] { e } : null);
					break;
				}
			}
			if (!received)
			{
				Debug.LogError("AnimationEvent '" + e.functionName + "' on object '" + go.name + "' has no receiver!");
			}
		}
	}
}
