/*
 * Holds references to the widgets of one store entry, which controllers fill in. Its methods
 * switch between showing the purchase text and the upgrade texts. Awake starts with the purchase
 * text shown and the locked text, upgrade texts and best deal image hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UIStorePanelView : MonoBehaviour
{
    public LayoutElement LayoutElement;
	public Image BackgroundImage;
    public Image BestDealImage;
    public float BestDealTotalHeight = 260.0f;
    public Sprite CompletedItemSprite;
	public Text titleText;
	public Text descriptionText;
	public Image iconImage;
	public Text currencyText;
	public Image currencyIcon;
	public Button button;
	public Image lockedIcon;
    public UIStorePanelElementItemStarPanel StarPanel;

	public Text LockedText;
	public Text PurchaseText;
	public Text UpgradeText;
	public Text UpgradeDescriptionText;


	protected void Awake() {
		LockedText.gameObject.SetActive(false);
		PurchaseText.gameObject.SetActive(true);
		UpgradeText.gameObject.SetActive(false);
		UpgradeDescriptionText.gameObject.SetActive(false);
        BestDealImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the given purchase text and hides both upgrade texts; LockedText is left as it is.
	/// </summary>
	public void EnablePurchaseText(string purchase_text) {
		PurchaseText.gameObject.SetActive(true);
		PurchaseText.text = purchase_text;
		UpgradeText.gameObject.SetActive(false);
		UpgradeDescriptionText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switches to upgrade mode by hiding the purchase text and showing the upgrade texts with the
	/// given description; LockedText is left as it is.
	/// </summary>
	public void EnableUpgradeTexts(string upgrade_description_text) {
		PurchaseText.gameObject.SetActive(false);
		UpgradeText.gameObject.SetActive(true);

		UpgradeDescriptionText.gameObject.SetActive(true);
		UpgradeDescriptionText.text = upgrade_description_text;
	}

    /// <summary>
    /// Shows the best deal image and sets both the min and flexible height to BestDealTotalHeight,
    /// 260 by default, so the entry grows to make room for the image.
    /// </summary>
    public void DisplayBestDeal() {
        BestDealImage.gameObject.SetActive(true);
		this.LayoutElement.flexibleHeight = this.BestDealTotalHeight;
		this.LayoutElement.minHeight = this.BestDealTotalHeight;
    }
}
