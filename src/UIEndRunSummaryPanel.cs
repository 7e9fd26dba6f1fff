using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-run screen: the run's score, eggs and distance with the high score, and the replay and
/// home buttons.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UIEndRunSummaryPanel : MonoBehaviour
{
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text eggCountText;
	[SerializeField]
	private Text distanceText;
	[SerializeField]
	private Text highScoreText;
	[SerializeField]
	private Button replayButton;
	[SerializeField]
	private Button homeButton;

	protected void Awake()
	{
		scoreText.text = LocalizationManager.Instance.GetText("END_RUN_SCORE", ScoreManager.Instance.CurrentScore.Value);
		eggCountText.text = LocalizationManager.Instance.GetText("END_RUN_EGGS", ScoreManager.Instance.EggCount.Value);
		distanceText.text = LocalizationManager.Instance.GetText("END_RUN_DISTANCE", ScoreManager.Instance.Distance.Value);
		// The player is already dead here, so a beaten high score has been saved.
		highScoreText.text = LocalizationManager.Instance.GetText("HIGH_SCORE", PlayerProgressionManager.Instance.HighScore.Value);

		// Both actions run behind the fade panel; the game closes this window when it changes state.
		replayButton.OnClickAsObservable().Subscribe(_ =>
		{
			CanvasManager.Instance.FadePanel.FadeIn(() =>
			{
				GameManager.Instance.RelaunchGame();
			});
		});

		homeButton.OnClickAsObservable().Subscribe(_ =>
		{
			CanvasManager.Instance.FadePanel.FadeIn(() =>
			{
				GameManager.Instance.GoHome();
			});
		});
	}

	protected void Start()
	{
		// Start runs once this panel is on the window stack, so a level-up opens above it.
		CanvasManager.Instance.TryOpenLevelUp();
	}
}
