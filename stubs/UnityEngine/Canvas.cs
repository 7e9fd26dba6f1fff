// Stand-in for UnityEngine's Canvas: a switch for drawing its UI; the console's screen and tap skip what a disabled Canvas holds.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		// True when a Canvas on the object or above it is disabled, so nothing of it is drawn or clicked.
		public static bool IsHidden(GameObject go)
		{
			for (Transform node = go.transform; node != null; node = node.parent)
			{
				Canvas canvas = node.GetComponent<Canvas>();
				if (canvas != null && !canvas.enabled)
				{
					return true;
				}
			}
			return false;
		}
	}
}
