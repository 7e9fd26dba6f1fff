using UnityEngine;

namespace SynoNix
{
	/// <summary>
	/// Transform shortcuts. SetParent keeps the world pose (as Unity's SetParent(parent, true)), then
	/// snaps each flagged part to the parent: true puts the local position at zero, the local rotation
	/// at identity or the local scale at one; a false part keeps its world value.
	/// </summary>
	public static class TransformExtensions
	{
		public static void SetParent(this Transform transform, Transform parent, bool snap_position, bool snap_rotation, bool snap_scale = false)
		{
			transform.SetParent(parent, true);
			if (snap_position)
			{
				transform.localPosition = Vector3.zero;
			}
			if (snap_rotation)
			{
				transform.localRotation = Quaternion.identity;
			}
			if (snap_scale)
			{
				transform.localScale = Vector3.one;
			}
		}

		public static void SetParent(this Component component, Transform parent, bool snap_position, bool snap_rotation, bool snap_scale = false)
		{
			SetParent(component.transform, parent, snap_position, snap_rotation, snap_scale);
		}

		/// <summary>
		/// Takes the world position and rotation of the source.
		/// </summary>
		public static void CopyTransform(this Transform transform, Transform source)
		{
			transform.position = source.position;
			transform.rotation = source.rotation;
		}

		public static void CopyLocalTransform(this Transform transform, Transform source)
		{
			transform.localPosition = source.localPosition;
			transform.localRotation = source.localRotation;
			transform.localScale = source.localScale;
		}

		public static void SetLocalX(this Transform transform, float x)
		{
			Vector3 local_position = transform.localPosition;
			local_position.x = x;
			transform.localPosition = local_position;
		}

		public static void SetY(this Transform transform, float y)
		{
			Vector3 position = transform.position;
			position.y = y;
			transform.position = position;
		}

		public static void SetZ(this Transform transform, float z)
		{
			Vector3 position = transform.position;
			position.z = z;
			transform.position = position;
		}

		public static void DestroyChildren(this Transform transform)
		{
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Local position at zero, local rotation at identity and local scale at one.
		/// </summary>
		public static void Reset(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
	}
}
