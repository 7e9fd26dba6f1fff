using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-run HUD: score, eggs and distance of the run, the special item buttons and the power-up
/// timers.
/// </summary>
public class UIHUDGamePanel : UICanvasPanel
{
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text eggCountText;
	[SerializeField]
	private Text distanceText;
	[SerializeField]
	private UIHUDSpecialItemsPanel specialItemsPanel;
	[SerializeField]
	private UIHUDTimerPanel timerPanel;

	protected void Start()
	{
		ScoreManager.Instance.CurrentScore.SubscribeToText(scoreText).AddTo(this);
		ScoreManager.Instance.EggCount.SubscribeToText(eggCountText).AddTo(this);
		ScoreManager.Instance.Distance.SubscribeToText(distanceText).AddTo(this);
	}

	public void Reset()
	{
		timerPanel.Reset();
		specialItemsPanel.Reset();
	}
}
