using SynoNix;
using UnityEngine;
using CollectionsExtensions = SynoNix.CollectionsExtensions;

public class TileItemSpawner : MonoBehaviour {
	[SerializeField] private Item[] itemPrefabs;

	private PooledObject itemInstance;

	protected void OnDestroy() {
		ReturnHeldItem();
	}

	// A picked item is back in its pool already.
	private void ReturnHeldItem() {
		if (itemInstance != null && itemInstance.transform.parent == transform) { itemInstance.ReturnToPool(0f); }
	}

	public void SpawnItem() {
		// Returns the item of an earlier spawn to its pool and clears the other children left
		// before choosing a new item.
		ReturnHeldItem();
		transform.DestroyChildren();

		if (CheatManager.Instance != null && CheatManager.Instance.Data.DisableItems) { return; }
		// No items are spawned while a pursuer is active.
		if (PursuerManager.Instance.CurrentPursuer.Value != null) { return; }

		Item selected_item = null;

		//Manual debug ovverride in CheatManager (forced by debug)
		//In any other case - must remain null and get overwritten later
		if (CheatManager.Instance != null && CheatManager.Instance.Data.ForcedItem != null) { selected_item = CheatManager.Instance.Data.ForcedItem; }

		if (selected_item == null) { selected_item = CollectionsExtensions.GetRandomItem(itemPrefabs); }
		if (selected_item == null) { return; }
		// Both progression and item managers must allow this effect type, otherwise the slot stays
		// empty.
		if (!PlayerProgressionManager.Instance.CanInstantiateItem(selected_item.ItemEffectPrefab.TypeEffect)) { return; }
		if (!ItemManager.Instance.CanInstantiateItem(selected_item.ItemEffectPrefab.TypeEffect)) { return; }

		itemInstance = PoolManager.Instance.Rent(selected_item);
		// Rent can return null; the item is parented only when one was obtained.
		if (itemInstance != null) { itemInstance.transform.SetParent(transform, true, true); }
	}

	public void OnDrawGizmos() {
		Gizmos.color = new Color(1, 0, 1);
		Gizmos.DrawWireSphere(transform.position + Vector3.up, 1);
	}
}
