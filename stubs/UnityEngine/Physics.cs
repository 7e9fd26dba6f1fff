// Stand-in for UnityEngine's Physics, RaycastHit, Collision and ContactPoint: axis-aligned BoxCollider contacts each step, and ray casts.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				return body != null ? body.transform : collider != null ? collider.transform : null;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
		public float separation { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
		public GameObject gameObject { get { return transform.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		private const float ContactOffset = 0.01f;

		private class Body
		{
			public BoxCollider Collider;
			public Rigidbody Rigidbody;
			public Bounds Bounds;
		}

		// Pairs in contact after the last step, keyed by the two instance ids; the value tells whether it is a trigger pair.
		private static Dictionary<(int, int), bool> pairs = new Dictionary<(int, int), bool>();
		private static Dictionary<(int, int), (BoxCollider, BoxCollider)> pairColliders = new Dictionary<(int, int), (BoxCollider, BoxCollider)>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static Physics()
		{
			EngineLoop.OnReset += () =>
			{
				pairs.Clear();
				pairColliders.Clear();
				gravity = new Vector3(0f, -9.81f, 0f);
			};
		}

		internal static Bounds WorldBounds(Matrix4x4 matrix, Vector3 center, Vector3 extents)
		{
			Vector3 world_extents = new Vector3(
				Mathf.Abs(matrix.m00) * extents.x + Mathf.Abs(matrix.m01) * extents.y + Mathf.Abs(matrix.m02) * extents.z,
				Mathf.Abs(matrix.m10) * extents.x + Mathf.Abs(matrix.m11) * extents.y + Mathf.Abs(matrix.m12) * extents.z,
				Mathf.Abs(matrix.m20) * extents.x + Mathf.Abs(matrix.m21) * extents.y + Mathf.Abs(matrix.m22) * extents.z);
			return new Bounds(matrix.MultiplyPoint3x4(center), world_extents * 2f);
		}

		private static bool IsLive(Collider collider)
		{
			return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
		}

		private static List<Body> LiveBodies()
		{
			var bodies = new List<Body>();
			// Only BoxColliders are gathered, and only by their world-aligned bounds. A rotated
			// box is treated as the axis-aligned box that encloses it, and other collider shapes
			// are never hit or touched. Unity casts against and collides every collider shape at
			// its true orientation.
			foreach (BoxCollider collider in Object.FindObjectsOfType<BoxCollider>())
			{
				if (IsLive(collider))
				{
					bodies.Add(new Body { Collider = collider, Rigidbody = collider.attachedRigidbody, Bounds = collider.bounds });
				}
			}
			return bodies;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float max_distance = Mathf.Infinity, int layer_mask = DefaultRaycastLayers)
		{
			RaycastHit hit_info;
			return Raycast(origin, direction, out hit_info, max_distance, layer_mask);
		}

		// The nearest box the ray enters within max_distance; a box that holds the origin is not hit, as in Unity.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit_info, float max_distance = Mathf.Infinity, int layer_mask = DefaultRaycastLayers)
		{
			hit_info = new RaycastHit();
			direction = direction.normalized;
			if (direction == Vector3.zero)
			{
				return false;
			}
			bool found = false;
			foreach (Body body in LiveBodies())
			{
				if ((layer_mask & (1 << body.Collider.gameObject.layer)) == 0)
				{
					continue;
				}
				Vector3 low = body.Bounds.min, high = body.Bounds.max;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int near_axis = -1;
				bool missed = false;
				for (int axis = 0; axis < 3 && !missed; axis++)
				{
					if (Mathf.Abs(direction[axis]) < 1e-9f)
					{
						missed = origin[axis] < low[axis] || origin[axis] > high[axis];
						continue;
					}
					float t1 = (low[axis] - origin[axis]) / direction[axis];
					float t2 = (high[axis] - origin[axis]) / direction[axis];
					if (t1 > t2)
					{
						float swap = t1;
						t1 = t2;
						t2 = swap;
					}
					if (t1 > near)
					{
						near = t1;
						near_axis = axis;
					}
					far = Mathf.Min(far, t2);
					missed = near > far;
				}
				if (missed || near_axis < 0 || near < 0f || near > max_distance || (found && near >= hit_info.distance))
				{
					continue;
				}
				Vector3 normal = Vector3.zero;
				normal[near_axis] = -Mathf.Sign(direction[near_axis]);
				hit_info = new RaycastHit { point = origin + direction * near, normal = normal, distance = near, collider = body.Collider };
				found = true;
			}
			return found;
		}

		// One physics step: trigger enter/stay/exit and collision enter for boxes in contact, where one side has a Rigidbody.
		public static void Simulate()
		{
			// Unlike Unity's Physics.Simulate, which takes a step length and advances the bodies,
			// this step moves no body. It only compares where the boxes already are.
			List<Body> bodies = LiveBodies();
			var current = new Dictionary<(int, int), bool>();
			var contacts = new List<(Body, Body)>();
			for (int i = 0; i < bodies.Count; i++)
			{
				Body a = bodies[i];
				if (a.Rigidbody == null)
				{
					continue;
				}
				for (int j = 0; j < bodies.Count; j++)
				{
					Body b = bodies[j];
					if (j == i || (b.Rigidbody != null && (j < i || b.Rigidbody == a.Rigidbody)) || !Touch(a.Bounds, b.Bounds))
					{
						continue;
					}
					var key = Key(a.Collider, b.Collider);
					if (!current.ContainsKey(key))
					{
						current[key] = a.Collider.isTrigger || b.Collider.isTrigger;
						contacts.Add((a, b));
					}
				}
			}
			var previous = pairs;
			var previous_colliders = pairColliders;
			pairs = current;
			pairColliders = new Dictionary<(int, int), (BoxCollider, BoxCollider)>();
			foreach (var (a, b) in contacts)
			{
				pairColliders[Key(a.Collider, b.Collider)] = (a.Collider, b.Collider);
			}
			foreach (var (a, b) in contacts)
			{
				var key = Key(a.Collider, b.Collider);
				bool was_touching = previous.TryGetValue(key, out bool was_trigger);
				if (!IsLive(a.Collider) || !IsLive(b.Collider))
				{
					continue;
				}
				if (current[key])
				{
					string message = was_touching && was_trigger ? "OnTriggerStay" : "OnTriggerEnter";
					Send(a.Collider, message, b.Collider);
					Send(b.Collider, message, a.Collider);
				}
				else if (!was_touching || was_trigger)
				{
					// A collision pair that was already touching gets no message here, so
					// OnCollisionStay is never sent. Unity sends OnCollisionStay on every step the
					// contact lasts.
					Send(a.Collider, "OnCollisionEnter", MakeCollision(a, b));
					Send(b.Collider, "OnCollisionEnter", MakeCollision(b, a));
				}
			}
			foreach (var entry in previous)
			{
				var (a, b) = previous_colliders[entry.Key];
				// A pair whose collider was destroyed, disabled or deactivated is dropped without a message.
				if (current.ContainsKey(entry.Key) || !IsLive(a) || !IsLive(b))
				{
					continue;
				}
				string message = entry.Value ? "OnTriggerExit" : "OnCollisionExit";
				Send(a, message, b);
				Send(b, message, a);
			}
		}

		private static (int, int) Key(Collider a, Collider b)
		{
			int id_a = a.GetInstanceID(), id_b = b.GetInstanceID();
			return id_a < id_b ? (id_a, id_b) : (id_b, id_a);
		}

		private static bool Touch(Bounds a, Bounds b)
		{
			Vector3 a_min = a.min, a_max = a.max, b_min = b.min, b_max = b.max;
			for (int axis = 0; axis < 3; axis++)
			{
				if (a_min[axis] > b_max[axis] + ContactOffset || b_min[axis] > a_max[axis] + ContactOffset)
				{
					return false;
				}
			}
			return true;
		}

		// The contact seen from a: the normal is along the axis of least overlap and points from b towards a.
		private static Collision MakeCollision(Body a, Body b)
		{
			Vector3 a_min = a.Bounds.min, a_max = a.Bounds.max, b_min = b.Bounds.min, b_max = b.Bounds.max;
			int axis = 0;
			float least = float.PositiveInfinity;
			Vector3 point = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float depth = Mathf.Min(a_max[i] - b_min[i], b_max[i] - a_min[i]);
				if (depth < least)
				{
					least = depth;
					axis = i;
				}
				point[i] = (Mathf.Max(a_min[i], b_min[i]) + Mathf.Min(a_max[i], b_max[i])) * 0.5f;
			}
			Vector3 normal = Vector3.zero;
			bool above = a.Bounds.center[axis] >= b.Bounds.center[axis];
			normal[axis] = above ? 1f : -1f;
			point[axis] = above ? b_max[axis] : b_min[axis];
			var contact = new ContactPoint { point = point, normal = normal, thisCollider = a.Collider, otherCollider = b.Collider, separation = -least };
			// relativeVelocity is never set here and stays zero. Unity gives the relative velocity
			// of the two bodies at the contact.
			return new Collision { collider = b.Collider, rigidbody = b.Rigidbody, contacts = new[] { contact } };
		}

		// Unity sends the message to the collider's object and to its Rigidbody's object.
		private static void Send(Collider receiver, string message, object argument)
		{
			if (receiver == null)
			{
				return;
			}
			GameObject collider_object = receiver.gameObject;
			Rigidbody body = receiver.attachedRigidbody;
			collider_object.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != collider_object && body.gameObject != null)
			{
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
