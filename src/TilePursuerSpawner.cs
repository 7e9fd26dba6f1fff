/*
 * Creates a pursuer with Instantiate, not through the pool, at this spawner's position. The prefab
 * comes from the current level data, or from the parent Tile's data when there is no TileManager.
 * Without a PursuerManager, the pursuer stays as this spawner's child; otherwise it is registered
 * with the manager only when the manager has no current pursuer.
 */
using SynoNix;
using UnityEngine;

public class TilePursuerSpawner : MonoBehaviour {
	private Pursuer pursuerInstance;

	public void Start() {
		Pursuer prefab_used = null;

		if (TileManager.Instance != null) {
			prefab_used = TileManager.Instance.CurrentLevelData.PursuerPrefab;
		} else {
			//This is for testing purpose. It's supposed to work only with TileManager.
			prefab_used = GetComponentInParent<Tile>().CurrentData.PursuerPrefab;
		}

		if (PursuerManager.Instance == null) {
			InstantiatePursuer(prefab_used);
			pursuerInstance.transform.SetParent(transform, true, true);
		} else if (PursuerManager.Instance.CurrentPursuer.Value == null) { PursuerManager.Instance.AddPursuer(InstantiatePursuer(prefab_used)); }
	}

	public void OnDrawGizmos() {
		Gizmos.color = new Color(0, 1, 0);
		Gizmos.DrawWireSphere(transform.position + Vector3.up, 1);
	}

	/// <summary>
	/// Affects only a pursuer this spawner created; if the spawn was skipped, it does nothing.
	/// </summary>
	public void Reset() { if (pursuerInstance != null) { pursuerInstance.Reset(); } }

	private Pursuer InstantiatePursuer(Pursuer pursuer_prefab) {
		pursuerInstance = Instantiate(pursuer_prefab, transform.position, Quaternion.identity);

		return pursuerInstance;
	}
}
