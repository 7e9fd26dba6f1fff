// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy (parent, sibling order, Find by path) and local/world position, rotation and scale composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationValue.eulerAngles; }
			set { localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 in_parent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
			return parentTransform == null ? in_parent : parentTransform.TransformPoint(in_parent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 in_parent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			Vector3 unscaled = Quaternion.Inverse(localRotationValue) * (in_parent - localPositionValue);
			return new Vector3(Divide(unscaled.x, localScaleValue.x), Divide(unscaled.y, localScaleValue.y), Divide(unscaled.z, localScaleValue.z));
		}

		private static float Divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self)
			{
				localRotationValue = localRotationValue * Quaternion.Euler(eulers);
			}
			else
			{
				rotation = Quaternion.Euler(eulers) * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws List's ArgumentOutOfRangeException in this stub, where
			// Unity throws a UnityException saying the child is out of bounds.
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
			{
				yield return children[i];
			}
		}

		// A path of child names separated by '/', inactive children included.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.Find(child => child.go.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public int GetSiblingIndex()
		{
			// Every object without a parent gets 0 in this stub, while Unity gives a root object
			// its index among the scene's root objects.
			return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// An object without a parent is left where it is in this stub; Unity reorders it among
			// the scene's root objects.
			if (parentTransform != null)
			{
				List<Transform> siblings = parentTransform.children;
				siblings.Remove(this);
				siblings.Insert(System.Math.Max(0, System.Math.Min(index, siblings.Count)), this);
			}
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// The object moves to the end of the new parent's children; a change of activeInHierarchy runs OnEnable/OnDisable, then OnTransformParentChanged goes down the moved hierarchy.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (IsNull(parent))
			{
				parent = null;
			}
			if (ReferenceEquals(parent, parentTransform))
			{
				return;
			}
			for (Transform level = parent; level != null; level = level.parentTransform)
			{
				if (ReferenceEquals(level, this))
				{
					Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
					return;
				}
			}
			Vector3 world_position = position, world_scale = lossyScale;
			Quaternion world_rotation = rotation;
			AttachTo(parent);
			if (worldPositionStays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = parent == null ? Vector3.one : parent.lossyScale;
				localScaleValue = new Vector3(Divide(world_scale.x, parent_scale.x), Divide(world_scale.y, parent_scale.y), Divide(world_scale.z, parent_scale.z));
			}
			go.RefreshActive();
			SendParentChanged(this);
		}

		internal void AttachTo(Transform parent)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}

		private static void SendParentChanged(Transform transform)
		{
			if (!transform.go.activeFlag)
			{
				return;
			}
			foreach (Component component in transform.go.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.awoken && !behaviour.isDestroyed)
				{
					Messages.Send(behaviour, "OnTransformParentChanged");
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				SendParentChanged(child);
			}
		}
	}

	public class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		// Anchors and pivot stand at the parent's centre, so the anchored position is the local x and y.
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPositionValue.x, localPositionValue.y); }
			set { localPositionValue = new Vector3(value.x, value.y, localPositionValue.z); }
		}

		public Vector2 sizeDelta { get; set; }
	}
}
