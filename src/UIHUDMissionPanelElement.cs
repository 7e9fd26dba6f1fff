using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A mission row of the pause panel: description, progress, completed mark and a button that
/// completes the mission at once for hard currency (or an ad).
/// </summary>
public class UIHUDMissionPanelElement : MonoBehaviour
{
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Image progressImage;
	[SerializeField]
	private GameObject completedGameObject;
	[SerializeField]
	private Button completeButton;
	[SerializeField]
	private Text completeCostText;

	private MissionData missionData;

	protected void Awake()
	{
		completeButton.OnClickAsObservable().Subscribe(_ =>
		{
			PlayerProgressionManager.Instance.CompleteMission(missionData, Refresh);
		});

		// The price follows the completion flag, the button the player's hard currency and the
		// description the language.
		PlayerProgressionManager.Instance.CompleteMissionFlag.Subscribe(_ => Refresh()).AddTo(this);
		CurrencyManager.Instance.HardCurrencyAmount.Subscribe(_ => Refresh()).AddTo(this);
		LocalizationManager.Instance.CurrentLanguage.Subscribe(_ => Refresh()).AddTo(this);
	}

	public void Initialize(MissionData mission_data)
	{
		missionData = mission_data;
		Refresh();
	}

	private void Refresh()
	{
		if (missionData == null)
		{
			return;
		}

		descriptionText.text = missionData.GetDescription();
		bool is_completed = missionData.IsCompleted.Value;
		progressImage.fillAmount = is_completed ? 1f : Mathf.Clamp(missionData.Completion, 0f, 1f);
		completedGameObject.SetActive(is_completed);
		completeButton.gameObject.SetActive(!is_completed);

		CompleteMissionFlagType flag = PlayerProgressionManager.Instance.CompleteMissionFlag.Value;

		if (flag == CompleteMissionFlagType.Ad)
		{
			completeCostText.text = LocalizationManager.Instance.GetText("COMPLETE_MISSION_AD");
			completeButton.interactable = true;
			return;
		}

		// Same price as PlayerProgressionManager.CompleteMission charges.
		int cost = PlayerProgressionManager.Instance.PlayerLevel.Value;
		if (flag == CompleteMissionFlagType.DoubleHardCurrency)
		{
			cost *= 2;
		}

		completeCostText.text = cost.ToString();
		completeButton.interactable = cost <= CurrencyManager.Instance.HardCurrencyAmount.Value;
	}
}
