using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level-up card showing the new score multiplier, which equals the player level.
/// </summary>
public class UIMissionsRewardMultiplierElement : MonoBehaviour
{
	[SerializeField]
	private Text multiplierText;
	[SerializeField]
	private Button button;

	public Button Button
	{
		get { return button; }
	}

	public void Initialize(int player_level)
	{
		multiplierText.text = LocalizationManager.Instance.GetText("SCORE_MULTIPLIER", player_level);
	}
}
