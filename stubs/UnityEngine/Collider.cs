// Stand-in for UnityEngine's Collider, BoxCollider and Rigidbody: box volumes in world space and the body that owns them.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// The world axis-aligned box around the transformed local box.
		public override Bounds bounds { get { return Physics.WorldBounds(transform.localToWorldMatrix, m_Center, m_Size * 0.5f); } }
	}

	public class Rigidbody : Component
	{
		[SerializeField] private bool m_IsKinematic;
		[SerializeField] private bool m_UseGravity = true;
		[SerializeField] private float m_Mass = 1f;

		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		/// <summary>
		/// Velocity is only stored here: nothing moves the body or applies gravity, unlike Unity's
		/// physics.
		/// </summary>
		public Vector3 velocity { get; set; }
	}
}
