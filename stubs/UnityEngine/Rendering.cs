// Stand-in for UnityEngine's rendering data: Camera, Renderer, MeshRenderer, Material, Shader, Mesh, MeshFilter, CombineInstance, LOD, LODFadeMode, LODGroup, RenderSettings, StaticBatchingUtility, Sprite. They hold their data; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] private float m_FieldOfView = 60f;
		[SerializeField] private float m_NearClipPlane = 0.3f;
		[SerializeField] private float m_FarClipPlane = 1000f;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			// An unknown name makes and caches a new Shader here, so Find never returns null.
			// Unity returns null when no shader has that name.
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Sprite : Object
	{
	}

	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private Material[] m_Materials = new Material[0];
		[SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
		[SerializeField] private bool m_ReceiveShadows = true;
		[SerializeField] private LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
		[SerializeField] private ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		// Whether the materials are this renderer's own copies (made when `material` is first read).
		private bool ownMaterials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
		public LightProbeUsage lightProbeUsage { get { return m_LightProbeUsage; } set { m_LightProbeUsage = value; } }
		public ReflectionProbeUsage reflectionProbeUsage { get { return m_ReflectionProbeUsage; } set { m_ReflectionProbeUsage = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				ownMaterials = false;
			}
		}

		// Reading `material(s)` gives this renderer its own copies of its shared materials, as Unity does.
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					var copies = new Material[m_Materials.Length];
					for (int i = 0; i < copies.Length; i++)
					{
						copies[i] = m_Materials[i] == null ? null : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
					}
					m_Materials = copies;
					ownMaterials = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set
			{
				sharedMaterials = value;
				ownMaterials = true;
			}
		}

		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" } };
				}
				return materials[0];
			}
			set { materials = new[] { value }; }
		}

		// The world box of the mesh on the same object, or an empty box at the object's position.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = filter.sharedMesh.bounds;
				return Physics.WorldBounds(transform.localToWorldMatrix, local.center, local.extents);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private int[] m_Triangles = new int[0];

		public Bounds bounds { get; set; }
		public int vertexCount { get { return m_Vertices.Length; } }
		public int subMeshCount { get; set; } = 1;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// Indices are not checked against vertexCount here. Unity rejects a triangle array
			// that refers to vertices out of range.
			set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds result = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 vertex in m_Vertices)
			{
				result.Encapsulate(vertex);
			}
			bounds = result;
		}

		// Appends every instance's vertices (moved by its matrix) and triangles into this one mesh.
		public void CombineMeshes(CombineInstance[] combine, bool merge_sub_meshes = true, bool use_matrices = true)
		{
			var combined_vertices = new List<Vector3>();
			var combined_triangles = new List<int>();
			foreach (CombineInstance instance in combine)
			{
				if (instance.mesh == null)
				{
					continue;
				}
				int offset = combined_vertices.Count;
				foreach (Vector3 vertex in instance.mesh.m_Vertices)
				{
					combined_vertices.Add(use_matrices ? instance.transform.MultiplyPoint3x4(vertex) : vertex);
				}
				foreach (int index in instance.mesh.m_Triangles)
				{
					combined_triangles.Add(index + offset);
				}
			}
			vertices = combined_vertices.ToArray();
			triangles = combined_triangles.ToArray();
			// Each instance's subMeshIndex is ignored and all triangles go into one list, so
			// merge_sub_meshes false changes only subMeshCount. Unity gives each instance its own
			// submesh in that case.
			subMeshCount = merge_sub_meshes ? 1 : combine.Length;
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public enum LODFadeMode
	{
		None,
		CrossFade,
		SpeedTree
	}

	[System.Serializable]
	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public float fadeTransitionWidth;
		public Renderer[] renderers;

		public LOD(float screen_relative_transition_height, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screen_relative_transition_height;
			this.fadeTransitionWidth = 0f;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		[SerializeField] private LOD[] m_LODs = new LOD[0];
		[SerializeField] private LODFadeMode m_FadeMode;
		[SerializeField] private bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public LODFadeMode fadeMode { get { return m_FadeMode; } set { m_FadeMode = value; } }
		public int lodCount { get { return m_LODs.Length; } }
		public LOD[] GetLODs() { return (LOD[])m_LODs.Clone(); }
		public void SetLODs(LOD[] lods) { m_LODs = (LOD[])lods.Clone(); }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;

		static RenderSettings()
		{
			EngineLoop.OnReset += () =>
			{
				fog = false;
				fogColor = Color.gray;
				fogStartDistance = 0f;
				fogEndDistance = 300f;
			};
		}
	}

	public static class StaticBatchingUtility
	{
		// Batching only changes how the meshes are drawn, and nothing is drawn here.
		public static void Combine(GameObject static_batch_root)
		{
		}
	}
}
