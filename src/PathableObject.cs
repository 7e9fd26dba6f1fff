/*
 * Base for objects placed by a path: it parents them to the path, then sets their world position.
 */
using UnityEngine;

public class PathableObject : MonoBehaviour
{
	public virtual void SetPathPosition(Transform parent, Vector3 position)
	{
		transform.parent = parent;
		transform.position = position;
	}
}
