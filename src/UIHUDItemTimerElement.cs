using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD slot that shows the remaining time of a running power-up.
/// </summary>
public class UIHUDItemTimerElement : MonoBehaviour
{
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Image timerImage;

	private ItemEffect itemEffect;

	public bool CanBeUsed
	{
		get { return itemEffect == null; }
	}

	protected void Awake()
	{
		Hide();
	}

	protected void Update()
	{
		// An effect destroyed without being removed from the player frees its slot too.
		if (itemEffect == null)
		{
			Hide();
			return;
		}

		timerImage.fillAmount = Mathf.Clamp(itemEffect.TimerRatio, 0f, 1f);
	}

	public void Initialize(ItemEffect item_effect)
	{
		itemEffect = item_effect;

		iconImage.sprite = itemEffect.UISprite;
		timerImage.fillAmount = Mathf.Clamp(itemEffect.TimerRatio, 0f, 1f);

		iconImage.gameObject.SetActive(true);
		timerImage.gameObject.SetActive(true);
		enabled = true;
	}

	public void Hide()
	{
		itemEffect = null;

		iconImage.gameObject.SetActive(false);
		timerImage.gameObject.SetActive(false);
		enabled = false;
	}
}
