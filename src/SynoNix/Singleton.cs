using UnityEngine;

namespace SynoNix
{
	/// <summary>
	/// Base of the scene managers: the last one to wake is reachable through Instance.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T Instance { get; private set; }

		public virtual void Awake()
		{
			Instance = this as T;
		}
	}
}
