using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for something unlocked by distance during a run. The game is frozen while it is open;
/// closing it brings the time scale back.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UIEndRunUnlockItem : MonoBehaviour
{
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Button closeButton;
	[SerializeField]
	private float timeScaleLerpSpeed = 2f;

	protected void Awake()
	{
		closeButton.OnClickAsObservable().Subscribe(_ =>
		{
			Close();
		});
	}

	public void Initialize(PlayerLevelData.UnlockDistanceCondition unlocked_item)
	{
		titleText.text = LocalizationManager.Instance.GetText(unlocked_item.UIUnlockTitleLocaKey);
		descriptionText.text = LocalizationManager.Instance.GetText(unlocked_item.UIUnlockDescriptionLocaKey);
		iconImage.sprite = unlocked_item.UIUnlockSprite;

		CanvasManager.Instance.PlaySfx(unlocked_item.AudioClip);
	}

	private void Close()
	{
		closeButton.interactable = false;

		CanvasManager.Instance.CloseLastWindow();
		TimeScaleManager.Instance.LerpTimeScale(1f, timeScaleLerpSpeed);
	}
}
