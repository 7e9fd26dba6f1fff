using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen: starts a run, opens the pending egg boxes (the periodic gift first) and shows
/// the high score.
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
			OpenEggBox();
		});

		PlayerProgressionManager.Instance.HighScore.Subscribe(high_score =>
		{
			highScoreText.text = LocalizationManager.Instance.GetText("HIGH_SCORE", high_score);
		}).AddTo(this);
	}

	protected void Start()
	{
		PlayerProgressionManager.Instance.EggBoxCount.Subscribe(count =>
		{
			giftButton.gameObject.SetActive(count > 0);
		}).AddTo(this);

		// Missions completed from the pause panel end at home: the level-up opens here.
		CanvasManager.Instance.TryOpenLevelUp();
	}

	private void OpenEggBox()
	{
		// The button shows only while a box is pending.
		PlayerProgressionManager progression = PlayerProgressionManager.Instance;
		// The periodic gift draws under its own cap; the boxes of level-ups and the sewer draw
		// from all the chances.
		EggBoxData egg_box;
		if (progression.MustCollectPeriodicGift)
		{
			egg_box = progression.GetPeriodicGiftEggBox();
		}
		else
		{
			egg_box = IAPManager.Instance.GetRandomEggBox();
			progression.EggBoxCount.Value -= 1;
			progression.SaveEggProgression();
		}

		// No box is drawn when the configured chances do not cover the roll.
		if (egg_box == null)
		{
			return;
		}

		UIOpenEggBoxPanel panel = CanvasManager.Instance.OpenModalWindow(openEggBoxPanelPrefab, false);
		panel.Initialize(egg_box);
	}
}
