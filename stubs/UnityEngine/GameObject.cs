// Stand-in for UnityEngine's GameObject: name, tag, layer, active state with OnEnable/OnDisable propagation, components and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>(4);
		internal bool activeSelfField = true;
		internal bool activeFlag = true;
		private string tagValue = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false, true)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool rect_transform, bool active)
		{
			this.name = name;
			activeSelfField = activeFlag = active;
			Attach(rect_transform ? new RectTransform() : new Transform());
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return tagValue; }
			// Any string is stored here; Unity throws a UnityException when the tag is not defined
			// in the project's tag list.
			set { tagValue = value; }
		}

		/// <summary>
		/// Any int is kept here; Unity takes only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		public bool activeInHierarchy
		{
			get { return activeFlag; }
		}

		public bool CompareTag(string tag)
		{
			return tagValue == tag;
		}

		internal void Attach(Component component)
		{
			component.go = this;
			components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				EngineLoop.Behaviours.Add(behaviour);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				return transform as RectTransform ?? ReplaceTransform();
			}
			if (type == typeof(Transform))
			{
				return transform;
			}
			// Only the first type that a RequireComponent names is added here; Unity adds each of
			// the up to three types it names.
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (require.m_Type0 != null && GetComponent(require.m_Type0) == null && !require.m_Type0.IsAbstract)
				{
					AddComponent(require.m_Type0);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && activeFlag)
			{
				behaviour.Activate();
			}
			return component;
		}

		// A UI object's Transform becomes a RectTransform in place.
		private RectTransform ReplaceTransform()
		{
			Transform old = transform;
			RectTransform rect = new RectTransform();
			rect.go = this;
			components[0] = rect;
			rect.localPositionValue = old.localPositionValue;
			rect.localRotationValue = old.localRotationValue;
			rect.localScaleValue = old.localScaleValue;
			rect.parentTransform = old.parentTransform;
			if (old.parentTransform != null)
			{
				List<Transform> siblings = old.parentTransform.children;
				siblings[siblings.IndexOf(old)] = rect;
			}
			foreach (Transform child in old.children)
			{
				child.parentTransform = rect;
				rect.children.Add(child);
			}
			old.MarkDestroyed();
			return rect;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
			{
				if (component is T)
				{
					found.Add((T)(object)component);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (includeInactive || activeFlag)
			{
				T found = GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			foreach (Transform child in transform.children)
			{
				T found = child.go.GetComponentInChildren<T>(includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found, bool include_inactive)
		{
			if (include_inactive || activeFlag)
			{
				found.AddRange(GetComponents<T>());
			}
			foreach (Transform child in transform.children)
			{
				child.go.CollectInChildren(found, include_inactive);
			}
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform level = transform; level != null; level = level.parentTransform)
			{
				if (includeInactive || level.go.activeFlag)
				{
					T found = level.go.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value || isDestroyed)
			{
				return;
			}
			activeSelfField = value;
			RefreshActive();
		}

		// Re-reads activeInHierarchy from the parent; on a change, Awake/OnEnable or OnDisable run through the subtree, parents first.
		internal void RefreshActive()
		{
			Transform parent = transform.parentTransform;
			bool active = activeSelfField && (parent == null || parent.go.activeFlag);
			if (active == activeFlag)
			{
				return;
			}
			List<GameObject> changed = new List<GameObject>();
			MarkTree(active, changed);
			foreach (GameObject game_object in changed)
			{
				foreach (Component component in game_object.components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour == null || behaviour.isDestroyed || behaviour.go != game_object)
					{
						continue;
					}
					if (active && game_object.activeFlag)
					{
						behaviour.Activate();
					}
					else if (!active && !game_object.activeFlag)
					{
						behaviour.Disable();
						Coroutines.StopAll(behaviour);
					}
				}
			}
		}

		private void MarkTree(bool active, List<GameObject> changed)
		{
			activeFlag = active;
			Version++;
			changed.Add(this);
			foreach (Transform child in transform.children)
			{
				if (child.go.activeSelfField)
				{
					child.go.MarkTree(active, changed);
				}
			}
		}

		// Destroy: OnDisable through the subtree, then OnDestroy on every behaviour that woke, then the objects are gone.
		internal void DestroyTree()
		{
			if (activeFlag)
			{
				bool saved = activeSelfField;
				activeSelfField = false;
				RefreshActive();
				activeSelfField = saved;
			}
			List<GameObject> tree = new List<GameObject>();
			SendDestroy(tree);
			Transform parent = transform.parentTransform;
			if (parent != null)
			{
				parent.children.Remove(transform);
				transform.parentTransform = null;
			}
			foreach (GameObject game_object in tree)
			{
				foreach (Component component in game_object.components)
				{
					component.MarkDestroyed();
				}
				game_object.MarkDestroyed();
			}
		}

		// Top down over the children as they are when reached: a child that an OnDestroy above moved out (a pooled object sent back to its pool) lives on, as in Unity.
		private void SendDestroy(List<GameObject> tree)
		{
			tree.Add(this);
			foreach (Component component in components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.awoken && !behaviour.isDestroyed)
				{
					Coroutines.StopAll(behaviour);
					Messages.Send(behaviour, "OnDestroy");
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.parentTransform == transform)
				{
					child.go.SendDestroy(tree);
				}
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (isDestroyed || !activeFlag)
			{
				return;
			}
			bool received = false;
			foreach (Component component in components.ToArray())
			{
				if (component is MonoBehaviour && !component.isDestroyed)
				{
					received |= Messages.Send(component, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// A tag that is not defined just gives null in this stub, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (Object obj in Live)
			{
				GameObject game_object = obj as GameObject;
				if (game_object != null && !game_object.isDestroyed && game_object.activeFlag && game_object.tagValue == tag)
				{
					return game_object;
				}
			}
			return null;
		}
	}
}
