using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward card: the reward's title for its amount and its sprite.
/// </summary>
public class UIMissionsRewardElement : MonoBehaviour
{
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Image iconImage;

	public void Initialize(PlayerLevelData.Reward reward)
	{
		titleText.text = reward.RewardData.GetTitle(reward.Amount);
		iconImage.sprite = reward.RewardData.UISprite;
	}
}
