/*
 * Fills the store once when the panel wakes: each item effect data gets an element in the items
 * container (regular ones, then special ones, then the cooldown-reduction one), then each soft and
 * hard currency pack gets one in its own container. Every element is instantiated from its prefab,
 * parented and then initialized with its data. ScrollToCurrency later moves the scrolled content
 * to one of the pack sections.
 */
using UnityEngine;

/// <summary>
/// The store: item unlocks and upgrades, soft-currency packs and hard-currency packs, each listed
/// under its own section of a scrolled content.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UIStorePanel : MonoBehaviour
{
	[Header("Links")]
	[SerializeField]
	private RectTransform scrollContent;
	[SerializeField]
	private RectTransform itemsContainer;
	[SerializeField]
	private RectTransform softCurrencyPacksContainer;
	[SerializeField]
	private RectTransform hardCurrencyPacksContainer;

	[Header("Prefabs")]
	[SerializeField]
	private UIStorePanelElementItem itemElementPrefab;
	[SerializeField]
	private UIStorePanelElementSoftCurrencyPack softCurrencyPackElementPrefab;
	[SerializeField]
	private UIStorePanelElementHardCurrencyPack hardCurrencyPackElementPrefab;

	protected void Awake()
	{
		foreach (ItemData.ItemEffectData item_data in ItemManager.Instance.ItemEffectDatas)
		{
			AddItemElement(item_data);
		}

		foreach (ItemData.ItemEffectData item_data in ItemManager.Instance.ItemSpecialEffectDatas)
		{
			AddItemElement(item_data);
		}

		AddItemElement(ItemManager.Instance.CoolDownReductionItemEffectData);

		foreach (IAPData.SoftCurrencyPack pack in IAPManager.Instance.SoftCurrencyPacks)
		{
			UIStorePanelElementSoftCurrencyPack element = Instantiate(softCurrencyPackElementPrefab);
			// Passing false keeps the prefab's local values under the container rather than its
			// world pose, so the container's layout places it.
			element.transform.SetParent(softCurrencyPacksContainer, false);
			element.Initialize(pack);
		}

		foreach (IAPData.HardCurrencyPack pack in IAPManager.Instance.HardCurrencyPacks)
		{
			UIStorePanelElementHardCurrencyPack element = Instantiate(hardCurrencyPackElementPrefab);
			element.transform.SetParent(hardCurrencyPacksContainer, false);
			element.Initialize(pack);
		}
	}

	/// <summary>
	/// Scrolls the content so the packs section of that currency sits at the top of the view.
	/// </summary>
	public void ScrollToCurrency(CurrencyType currency)
	{
		// Any currency other than Hard lands on the soft-currency section.
		RectTransform section = (currency == CurrencyType.Hard) ? hardCurrencyPacksContainer : softCurrencyPacksContainer;

		// The y is negated and x kept: a section at anchored y -600 gives the content y 600.
		scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, -section.anchoredPosition.y);
	}

	private void AddItemElement(ItemData.ItemEffectData item_data)
	{
		UIStorePanelElementItem element = Instantiate(itemElementPrefab);
		element.transform.SetParent(itemsContainer, false);
		element.Initialize(item_data);
	}
}
