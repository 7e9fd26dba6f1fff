// Stand-in for UnityEngine.UI's LayoutElement: holds its layout sizes (no layout is computed).
namespace UnityEngine.UI
{
	public class LayoutElement : MonoBehaviour
	{
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_FlexibleHeight = -1f;

		public float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}

		public float flexibleHeight
		{
			get { return m_FlexibleHeight; }
			set { m_FlexibleHeight = value; }
		}
	}
}
