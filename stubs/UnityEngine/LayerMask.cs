// Stand-in for UnityEngine's LayerMask: a 32-bit layer mask and the project's layer names (layer 8 is "Obstacle").
namespace UnityEngine
{
	[System.Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// The layer names are a fixed table in this stub, while Unity reads them from the
		/// project's settings.
		/// </summary>
		private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Obstacle" };

		[SerializeField] private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layer_name)
		{
			return string.IsNullOrEmpty(layer_name) ? -1 : System.Array.IndexOf(layerNames, layer_name);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < layerNames.Length ? layerNames[layer] : "";
		}

		public static int GetMask(params string[] layer_names)
		{
			int mask = 0;
			foreach (string layer_name in layer_names)
			{
				int layer = NameToLayer(layer_name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
