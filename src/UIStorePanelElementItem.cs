/*
 * Fills one store entry for an item effect from the item's data and the player's saved
 * progression, setting the price, texts and stars. A click either unlocks a locked non-special
 * item for its unlock cost, or upgrades the item one level for the cost tied to its current level.
 * It then saves, sends analytics and calls Initialize again so the entry reflects the new state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SynoNix;
using DG.Tweening;
using UniRx;

public class UIStorePanelElementItem : UIStorePanelElementController
{
	private ItemData.ItemEffectData itemData;
	private PlayerProgressionManager.ItemProgression itemProgression;

	public void Initialize(ItemData.ItemEffectData item_data) {
		itemData = item_data;

		CurrencyData currency_data = CurrencyManager.Instance.GetCurrency( CurrencyType.Soft );

		itemProgression = PlayerProgressionManager.Instance.GetItemProgression(itemData.ItemEffectPrefab.TypeEffect);

		panelElement.lockedIcon.enabled = itemProgression.IsLocked;

		int upgrade_cost = 0;

		// An item is fully upgraded when its level equals the number of upgrade costs; with 3
		// costs, that is level 3. A fully upgraded entry gets the completed background and its
		// button is hidden.
		bool is_upgradable = (itemProgression.ItemLevel != itemData.UpgradeCosts.Length);

		if (!is_upgradable) {
			panelElement.BackgroundImage.sprite = panelElement.CompletedItemSprite;
			panelElement.button.gameObject.SetActive(false);
		}

		//SPECIAL ITEMS
		if (itemData.IsSpecialEffect) {
			// A special item whose level has reached its max available level is capped. The lock
			// text receives (max + 1) * 3 + 1, so a max of 1 gives 7, and both the purchase text
			// and the button are hidden.
			bool is_capped_at_current_level = itemProgression.ItemLevel == itemProgression.MaxAvailableLevel;

			if (is_capped_at_current_level) {
				panelElement.LockedText.gameObject.SetActive(true);
				panelElement.LockedText.text = LocalizationManager.Instance.GetText("ITEM_LOCKED", ((itemProgression.MaxAvailableLevel + 1) * 3 + 1));

				panelElement.PurchaseText.gameObject.SetActive(false);
				panelElement.button.gameObject.SetActive(false);
			}
			else if(is_upgradable) {
				// The cost is indexed by the current level, so level 0 pays the first upgrade
				// cost, while the description shown is for the next level.
				upgrade_cost = itemData.UpgradeCosts[itemProgression.ItemLevel];
				panelElement.EnableUpgradeTexts(itemData.ItemEffectPrefab.GetLevelUpgradeDescription(itemProgression.ItemLevel + 1));
			}
		}
		//NON SPECIAL ITEMS
		else if (itemProgression.IsLocked) {
			panelElement.EnablePurchaseText(LocalizationManager.Instance.GetText("UNLOCK_SPECIAL_ITEMS"));
			// A locked non-special item is priced at its unlock cost rather than at an upgrade
			// cost.
			upgrade_cost = itemData.UnlockCost;
		}
		else if (is_upgradable) {
			upgrade_cost = itemData.UpgradeCosts[itemProgression.ItemLevel];
			panelElement.EnableUpgradeTexts(itemData.ItemEffectPrefab.GetLevelUpgradeDescription(itemProgression.ItemLevel + 1));
		}

		InitializePanelElement(
			LocalizationManager.Instance.GetText("ITEM_NAME_" + itemData.ItemEffectPrefab.TypeEffect),
			itemData.ItemEffectPrefab.GetDescription(itemProgression.ItemLevel),
			itemData.ItemEffectPrefab.UIStoreSprite,
			upgrade_cost,
			currency_data
		);

		panelElement.StarPanel.gameObject.SetActive(true);
		// The star row has one star for each upgrade cost. Owned levels are filled and levels past
		// the max available level are locked.
		panelElement.StarPanel.Initialize(itemProgression.ItemLevel, itemData.UpgradeCosts.Length, itemProgression.MaxAvailableLevel);
	}
	
	protected override void OnBuyButtonClicked() {
		// Clicking a locked special item changes nothing, but the entry is still rebuilt below.
		if (itemProgression.IsLocked) {
			if (!itemData.IsSpecialEffect) {
				itemProgression.IsLocked = false;
				
				CurrencyManager.Instance.ConsumeSoftMoney(itemData.UnlockCost);
				PlayerProgressionManager.Instance.SaveItemsProgression();

				Analytics.CustomEvent("ItemUnlocked", new Dictionary<string, object>
				{
					{ "Item", itemData.ItemEffectPrefab.TypeEffect.ToString() },
				});
			}
		}
		else {
			// The charge is taken before the level goes up, so the price matches the level the
			// upgrade starts from.
			CurrencyManager.Instance.ConsumeSoftMoney(itemData.UpgradeCosts[itemProgression.ItemLevel]);
			itemProgression.ItemLevel += 1;

			Analytics.CustomEvent("ItemLeveledUp", new Dictionary<string, object>
			{
				{ "Item", itemData.ItemEffectPrefab.TypeEffect.ToString() },
				{ "Level", itemProgression.ItemLevel },
			});

			MissionManager.Instance.TriggerEventMission(MissionEventType.ItemLevelUp, itemData.ItemEffectPrefab.TypeEffect);
			PlayerProgressionManager.Instance.SaveItemsProgression();
		}

		Initialize(itemData);
	}
}
