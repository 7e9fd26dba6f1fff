using UnityEngine;

namespace SynoNix
{
	/// <summary>
	/// Curve helpers.
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// Uniform Catmull-Rom spline through p1 (t = 0) and p2 (t = 1), shaped by p0 and p3.
		/// </summary>
		public static Vector3 CatmulRomInterpolation(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			return ((p1 * 2f) + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
		}
	}
}
