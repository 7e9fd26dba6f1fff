// Stand-in for UnityEngine.UI's Text: holds the string it shows.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
