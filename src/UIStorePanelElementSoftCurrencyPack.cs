/*
 * Shows a soft currency pack priced in hard currency, with its title and description read from
 * localization keys built from the pack's key name. A click asks for confirmation in a message
 * box, and only confirming consumes the pack through the currency manager.
 */
using UnityEngine;

public class UIStorePanelElementSoftCurrencyPack : UIStorePanelElementController
{
	public void Initialize(IAPData.SoftCurrencyPack pack) {
		this.pack = pack;

		CurrencyData currency_data = CurrencyManager.Instance.GetCurrency( CurrencyType.Hard );

		InitializePanelElement(
			LocalizationManager.Instance.GetText("PACK_" + pack.KeyName),
			LocalizationManager.Instance.GetText("PACK_DESCRIPTION_" + pack.KeyName),
			pack.UISprite,
			pack.HardCurrencyAmount,
			currency_data
		);
	}


	protected override void OnBuyButtonClicked() {
		// The false argument keeps the cancel button visible, so the player can back out without
		// buying.
		CanvasManager.Instance.ShowMessageBox( "PURCHASE_CONFIRM_SOFT_PACK", PurchasePack, false );
	}


	private void PurchasePack() {
		CurrencyManager.Instance.ConsumePack( pack );
	}

	private IAPData.SoftCurrencyPack pack;
}
