// Stand-in for VacuumShaders' Curved World controller: holds the bend, bias and pivot that the world shaders would read (nothing is drawn).
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_Controller : MonoBehaviour
	{
		public Transform pivotPoint;
		public Vector3 bend;
		public Vector3 bias;

		public void SetBend(Vector3 value)
		{
			bend = value;
		}

		public void SetBias(Vector3 value)
		{
			bias = value;
		}
	}
}
