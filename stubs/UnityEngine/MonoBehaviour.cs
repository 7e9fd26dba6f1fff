// Stand-in for UnityEngine's MonoBehaviour and ScriptableObject: the Awake/OnEnable/Start/OnDisable life cycle, coroutines, and messages called by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableCalled, started, startQueued;
		internal MethodInfo[] frameMethods;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, routine, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, null, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		// The object became active in the hierarchy, or the behaviour was added to an active object.
		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				Messages.Send(this, "Awake");
			}
			Enable();
		}

		internal void Enable()
		{
			if (isDestroyed || enableCalled || !enabledField || !go.activeFlag)
			{
				return;
			}
			enableCalled = true;
			Messages.Send(this, "OnEnable");
			if (!started && !startQueued)
			{
				startQueued = true;
				EngineLoop.StartQueue.Add(this);
			}
		}

		internal void Disable()
		{
			if (enableCalled)
			{
				enableCalled = false;
				Messages.Send(this, "OnDisable");
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Send(instance, "Awake");
			Messages.Send(instance, "OnEnable");
			return instance;
		}
	}

	// Unity's messages: the most derived method of that name, whatever its access, called by reflection; exceptions are logged.
	internal static class Messages
	{
		private static readonly Dictionary<string, Dictionary<Type, (MethodInfo, bool)>> tables = new Dictionary<string, Dictionary<Type, (MethodInfo, bool)>>();

		// Per message name: each type's method and whether it takes the argument.
		internal static Dictionary<Type, (MethodInfo, bool)> Table(string name)
		{
			Dictionary<Type, (MethodInfo, bool)> table;
			if (!tables.TryGetValue(name, out table))
			{
				tables[name] = table = new Dictionary<Type, (MethodInfo, bool)>();
			}
			return table;
		}

		private static (MethodInfo, bool) Find(Type type, string name, Dictionary<Type, (MethodInfo, bool)> table)
		{
			(MethodInfo, bool) found;
			if (table.TryGetValue(type, out found))
			{
				return found;
			}
			for (Type level = type; level != null && found.Item1 == null; level = level.BaseType)
			{
				foreach (MethodInfo method in level.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int parameters = method.GetParameters().Length;
					if (method.Name == name && !method.IsGenericMethodDefinition && parameters <= 1 && (found.Item1 == null || parameters == 0))
					{
						found = (method, parameters == 1);
					}
				}
			}
			table[type] = found;
			return found;
		}

		internal static bool Send(object target, string name, object argument = null)
		{
			return Send(target, name, Table(name), argument);
		}

		internal static bool Send(object target, string name, Dictionary<Type, (MethodInfo, bool)> table, object argument = null)
		{
			(MethodInfo method, bool takes_argument) = Find(target.GetType(), name, table);
			if (method == null)
			{
				return false;
			}
			Invoke(target, method, takes_argument ? new object[] { argument } : null);
			return true;
		}

		internal static readonly string[] FrameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
		private static readonly Dictionary<Type, MethodInfo[]> frameMethods = new Dictionary<Type, MethodInfo[]>();

		// A type's FixedUpdate, Update, LateUpdate and OnGUI (null where it has none).
		internal static MethodInfo[] FrameMethods(Type type)
		{
			MethodInfo[] methods;
			if (!frameMethods.TryGetValue(type, out methods))
			{
				methods = Array.ConvertAll(FrameMessages, name => Find(type, name, Table(name)).Item1);
				frameMethods[type] = methods;
			}
			return methods;
		}

		internal static void Invoke(object target, MethodInfo method, object[] arguments)
		{
			try
			{
				// Any message method on a MonoBehaviour that returns an IEnumerator is started as
				// a coroutine here, Awake included. Unity does not run Awake as a coroutine and
				// reports a script error for it.
				IEnumerator routine = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null) as IEnumerator;
				MonoBehaviour behaviour = target as MonoBehaviour;
				if (routine != null && behaviour != null)
				{
					behaviour.StartCoroutine(routine);
				}
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}
}
