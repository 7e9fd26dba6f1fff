/*
 * A trigger on a tile's start block. When a collider tagged Player enters or exits, it invokes the
 * matching delegate with the Tile found among its parents in Awake. If that delegate is unset, the
 * event is dropped.
 */
using UnityEngine;

public class StartBlock : MonoBehaviour {
	public delegate void OnPlayerTriggerDelegate(Tile tile);

	public OnPlayerTriggerDelegate OnPlayerEntered;
	public OnPlayerTriggerDelegate OnPlayerExited;

	private Tile parentTile;

	protected void Awake() { parentTile = GetComponentInParent<Tile>(); }

	protected void OnTriggerEnter(Collider collider) {
		if (collider.tag == "Player" && OnPlayerEntered != null) { OnPlayerEntered(parentTile); }
	}

	protected void OnTriggerExit(Collider collider) {
		if (collider.tag == "Player" && OnPlayerExited != null) { OnPlayerExited(parentTile); }
	}
}
