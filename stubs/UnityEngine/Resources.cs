// Stand-in for UnityEngine's Resources: Load returns what the scene registered under that path; FindObjectsOfTypeAll lists every live Object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static void Register(string path, Object obj)
		{
			registered[path] = obj;
		}

		internal static void Clear()
		{
			registered.Clear();
		}

		/// <summary>
		/// Only objects passed to Register are found in this stub, while Unity loads assets from
		/// the project's Resources folders.
		/// </summary>
		public static Object Load(string path)
		{
			Object obj;
			return registered.TryGetValue(path, out obj) && obj != null ? obj : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object obj in Object.Live)
			{
				if (!obj.isDestroyed && type.IsInstanceOfType(obj))
				{
					found.Add(obj);
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object obj in Object.Live)
			{
				T match = obj as T;
				if (match != null && !obj.isDestroyed)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}
	}
}
