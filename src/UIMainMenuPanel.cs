using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen: starts a run, hands out the pending periodic gift and shows the high score.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UIMainMenuPanel : MonoBehaviour
{
	[Header("Links")]
	[SerializeField]
	private Button playButton;
	[SerializeField]
	private Button giftButton;
	[SerializeField]
	private Text highScoreText;

	[Header("Prefabs")]
	[SerializeField]
	private UIOpenEggBoxPanel openEggBoxPanelPrefab;

	protected void Awake()
	{
		playButton.OnClickAsObservable().Subscribe(_ =>
		{
			GameManager.Instance.LaunchGame();
		});

		giftButton.OnClickAsObservable().Subscribe(_ =>
		{
			OpenPeriodicGift();
		});

		PlayerProgressionManager.Instance.HighScore.Subscribe(high_score =>
		{
			highScoreText.text = LocalizationManager.Instance.GetText("HIGH_SCORE", high_score);
		}).AddTo(this);
	}

	protected void OnEnable()
	{
		// Refreshed each time the menu comes back on top of the window stack.
		giftButton.gameObject.SetActive(PlayerProgressionManager.Instance.MustCollectPeriodicGift);
	}

	private void OpenPeriodicGift()
	{
		if (!PlayerProgressionManager.Instance.MustCollectPeriodicGift)
		{
			return;
		}

		EggBoxData egg_box = PlayerProgressionManager.Instance.GetPeriodicGiftEggBox();
		giftButton.gameObject.SetActive(false);

		// No box is drawn when the configured chances do not cover the roll.
		if (egg_box == null)
		{
			return;
		}

		UIOpenEggBoxPanel panel = CanvasManager.Instance.OpenModalWindow(openEggBoxPanelPrefab, false);
		panel.Initialize(egg_box);
	}
}
