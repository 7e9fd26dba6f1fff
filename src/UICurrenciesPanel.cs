using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Manage currencies related buttons
/// </summary>
/// 
public class UICurrenciesPanel : MonoBehaviour
{
	[SerializeField]
	private Button buySoftCurrencyButton;

	[SerializeField]
	private Button buyHardCurrencyButton;

	[SerializeField]
	private UIStorePanel storePanelPrefab;

	[SerializeField]
	private bool goToHomeBeforeOpenShop;


	public void Awake() {
		buyHardCurrencyButton.OnClickAsObservable().Subscribe(_ => OpenStore(CurrencyType.Hard));
		buySoftCurrencyButton.OnClickAsObservable().Subscribe(_ => OpenStore(CurrencyType.Soft));
	}


	/// <summary>
	/// When set, the store waits for the fade to finish and the return home to complete, so it
	/// opens on the home screen.
	/// </summary>
	private void OpenStore(CurrencyType currency) {

		if (goToHomeBeforeOpenShop) {
			// Fade in
			CanvasManager.Instance.FadePanel.FadeIn(delegate() {
				// When we're done... go back home
				GameManager.Instance.GoHome(delegate() {
					OpenUI(currency);
				});
			});

		}
		else {
			OpenUI(currency);
		}
	}


	/// <summary>
	/// Opens the store as a modal window and scrolls it to the section for the requested currency.
	/// </summary>
	private void OpenUI(CurrencyType currency) {
		// Open the ui and specify that we want a transparent background
		UIStorePanel panel = CanvasManager.Instance.OpenModalWindow<UIStorePanel>(storePanelPrefab, false, false);

		panel.GetComponent<UIStorePanel>().ScrollToCurrency(currency);
	}
}
