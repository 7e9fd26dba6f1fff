// Stand-in for UnityEngine's Object: instance ids, Unity's == null for destroyed objects, Destroy at the end of the frame, Instantiate and FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		// Every Object in creation order; destroyed ones are dropped from the list in batches.
		internal static readonly List<Object> Live = new List<Object>();
		private static int deadCount;
		// Bumped when an Object is made or destroyed, or an object's activeInHierarchy changes: FindObjectsOfType answers from a cache until then.
		internal static int Version;
		private static readonly Dictionary<Type, KeyValuePair<int, Object[]>> findCache = new Dictionary<Type, KeyValuePair<int, Object[]>>();
		internal static readonly List<KeyValuePair<Object, double>> PendingDestroys = new List<KeyValuePair<Object, double>>();
		private static int nextId;
		private readonly int instanceId;
		private string objectName = "";
		internal bool isDestroyed;

		public Object()
		{
			instanceId = ++nextId;
			Live.Add(this);
			Version++;
		}

		public string name
		{
			get
			{
				Component component = this as Component;
				return component != null && (object)component.go != null ? component.go.objectName : objectName;
			}
			set
			{
				Component component = this as Component;
				if (component != null && (object)component.go != null)
				{
					component.go.objectName = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		internal static bool IsNull(Object obj)
		{
			return (object)obj == null || obj.isDestroyed;
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = IsNull(a), b_null = IsNull(b);
			return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal void MarkDestroyed()
		{
			if (isDestroyed)
			{
				return;
			}
			isDestroyed = true;
			Version++;
			if (++deadCount > 1024 && deadCount * 2 > Live.Count)
			{
				Live.RemoveAll(obj => obj.isDestroyed);
				deadCount = 0;
			}
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, t)));
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		/// <summary>
		/// Both DestroyImmediate overloads destroy any object at once and this flag is ignored.
		/// Unity refuses to destroy an asset unless allowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyNow(obj);
		}

		/// <summary>
		/// The empty body does nothing here, while Unity marks the target so that it survives the
		/// loading of a new scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		// End of frame: every Destroy whose time has come.
		internal static void ProcessDestroys()
		{
			for (int round = 0; round < 100; round++)
			{
				List<Object> due = new List<Object>();
				PendingDestroys.RemoveAll(entry =>
				{
					if (entry.Value > Time.now + 1e-9)
					{
						return false;
					}
					due.Add(entry.Key);
					return true;
				});
				if (due.Count == 0)
				{
					return;
				}
				foreach (Object obj in due)
				{
					DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			GameObject game_object = obj as GameObject;
			if (game_object != null)
			{
				game_object.DestroyTree();
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			MonoBehaviour behaviour = obj as MonoBehaviour;
			if (behaviour != null)
			{
				behaviour.Disable();
				Coroutines.StopAll(behaviour);
				if (behaviour.awoken)
				{
					Messages.Send(behaviour, "OnDestroy");
				}
			}
			else if (obj is ScriptableObject)
			{
				Messages.Send(obj, "OnDisable");
				Messages.Send(obj, "OnDestroy");
			}
			Component component = obj as Component;
			if (component != null && (object)component.go != null)
			{
				component.go.components.Remove(component);
			}
			obj.MarkDestroyed();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, true, position, rotation);
		}

		// Components count only on objects active in the hierarchy; other objects (data assets) always count.
		internal static bool IsFindable(Object obj)
		{
			GameObject game_object = obj as GameObject;
			Component component = obj as Component;
			return !obj.isDestroyed && ((object)game_object != null ? game_object.activeFlag : (object)component == null || component.go.activeFlag);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			KeyValuePair<int, Object[]> cached;
			if (!findCache.TryGetValue(type, out cached) || cached.Key != Version)
			{
				List<Object> found = new List<Object>();
				foreach (Object obj in Live)
				{
					if (type.IsInstanceOfType(obj) && IsFindable(obj))
					{
						found.Add(obj);
					}
				}
				cached = new KeyValuePair<int, Object[]>(Version, found.ToArray());
				findCache[type] = cached;
			}
			return (Object[])cached.Value.Clone();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] found = FindObjectsOfType(typeof(T));
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object obj in Live)
			{
				T match = obj as T;
				if ((object)match != null && IsFindable(obj))
				{
					return match;
				}
			}
			return null;
		}
	}
}
