using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an opened egg box; collecting it adds its content to the player's currencies.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UIOpenEggBoxPanel : MonoBehaviour
{
	[SerializeField]
	private Image eggBoxImage;
	[SerializeField]
	private Text eggBoxNameText;
	[SerializeField]
	private Text contentAmountText;
	[SerializeField]
	private Image currencyImage;
	[SerializeField]
	private Button collectButton;

	private EggBoxData eggBox;

	protected void Awake()
	{
		collectButton.OnClickAsObservable().Subscribe(_ =>
		{
			Collect();
		});
	}

	public void Initialize(EggBoxData egg_box)
	{
		eggBox = egg_box;

		eggBoxImage.sprite = eggBox.UISprite;
		eggBoxNameText.text = eggBox.Name;
		contentAmountText.text = eggBox.Count.ToString();
		currencyImage.sprite = CurrencyManager.Instance.GetCurrency(eggBox.Currency).UISprite;
	}

	private void Collect()
	{
		// The box is granted once, even if the button is clicked again before the panel goes.
		if (eggBox != null)
		{
			CurrencyManager.Instance.AddEggBoxContent(eggBox);
			eggBox = null;
		}

		CanvasManager.Instance.CloseLastWindow();
	}
}
