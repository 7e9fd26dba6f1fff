// Stand-in for UnityEngine's CanvasRenderer: a marker component of UI objects (nothing is drawn).
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
	}
}
