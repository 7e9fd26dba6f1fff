using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// This class handles the template of the StorePanel.
/// The StorePanel can emulate items, eggs and soft currency
/// by changing the sprites and text that corresponds to them.
/// </summary>

public abstract class UIStorePanelElementController : MonoBehaviour
{
	[SerializeField]
	protected UIStorePanelView panelElement;

	[SerializeField]
	private Sprite placeholderSprite;


	/// <summary>
	/// Fills the shared view. A null icon falls back to the placeholder, the amount is shown as a
	/// plain integer, and the currency supplies the icon and its tint.
	/// </summary>
	protected void InitializePanelElement(string title, string desc, Sprite icon, int amount, CurrencyData currency) {
		panelElement.titleText.text = title;
		panelElement.descriptionText.text = desc;
		panelElement.iconImage.sprite = (icon != null) ? icon : placeholderSprite;
		panelElement.iconImage.preserveAspect = true;
		panelElement.currencyText.text = amount.ToString();
		panelElement.currencyIcon.sprite = currency.UISprite;
		panelElement.currencyIcon.color = currency.Color;
		panelElement.button.onClick.RemoveListener( OnBuyButtonClicked );
		panelElement.button.onClick.AddListener( OnBuyButtonClicked );
	}


	/// <summary>
	/// Each subclass decides what a buy click does: unlock, upgrade or confirm a pack.
	/// </summary>
	protected abstract void OnBuyButtonClicked();
}
