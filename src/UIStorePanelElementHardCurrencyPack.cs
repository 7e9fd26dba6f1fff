using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store entry that sells a hard-currency pack for real money through the billing store.
/// </summary>
public class UIStorePanelElementHardCurrencyPack : UIStorePanelElementController
{
	private IAPData.HardCurrencyPack pack;

	public void Initialize(IAPData.HardCurrencyPack pack)
	{
		this.pack = pack;

		CurrencyData currency_data = CurrencyManager.Instance.GetCurrency(CurrencyType.Hard);

		// The amount shown with the currency icon is what the pack gives; the price goes in the
		// purchase text.
		InitializePanelElement(
			LocalizationManager.Instance.GetText("PACK_" + pack.KeyName),
			LocalizationManager.Instance.GetText("PACK_DESCRIPTION_" + pack.KeyName),
			pack.UISprite,
			pack.HardCurrencyAmount,
			currency_data
		);

		panelElement.EnablePurchaseText(GetPrice());

		if (pack.BestDeal)
		{
			panelElement.DisplayBestDeal();
		}
	}

	protected override void OnBuyButtonClicked()
	{
		IAPManager.Instance.BuyPack(pack, null, OnPurchaseFailed);
	}

	/// <summary>
	/// The store's localized price when the product is known, otherwise the pack's dollar amount.
	/// </summary>
	private string GetPrice()
	{
		Product product = IAPManager.Instance.GetProductFromPack(pack);

		if (product != null)
		{
			return product.metadata.localizedPriceString;
		}

		return string.Format(CultureInfo.InvariantCulture, "${0:0.00}", pack.MoneyAmount);
	}

	private void OnPurchaseFailed(PurchaseFailureReason reason)
	{
		// A cancel needs no message: the player chose it.
		if (reason != PurchaseFailureReason.UserCancelled)
		{
			CanvasManager.Instance.ShowMessageBox("PURCHASE_FAILED", null, true);
		}
	}
}
