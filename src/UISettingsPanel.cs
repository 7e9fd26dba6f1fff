/*
 * Fills the settings panel once, in Awake, with one button per available language, each setting
 * that language when clicked. The notifications button flips the NotificationsManager flag. Each
 * button's text is kept up to date by subscriptions to the notifications flag and the current
 * language, and AddTo(this) ends those subscriptions when the panel is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: one button per available language and the local notifications switch.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UISettingsPanel : MonoBehaviour
{
	[Header("Links")]
	[SerializeField]
	private RectTransform languagesContainer;
	[SerializeField]
	private Button notificationsButton;
	[SerializeField]
	private Text notificationsText;

	[Header("Prefabs")]
	[SerializeField]
	private Button languageButtonPrefab;

	protected void Awake()
	{
		foreach (LocalizationData.LanguageData language_data in LocalizationManager.Instance.AvailableLanguages)
		{
			AddLanguageButton(language_data);
		}

		notificationsButton.OnClickAsObservable().Subscribe(_ =>
		{
			// Writing back the negated value is what makes the flag's subscription below refresh
			// the label.
			NotificationsManager.Instance.NotificationsAreEnabled.Value = !NotificationsManager.Instance.NotificationsAreEnabled.Value;
		});

		// The label depends on both the flag and the language, so a change to either one refreshes
		// it.
		NotificationsManager.Instance.NotificationsAreEnabled.Subscribe(_ => RefreshNotificationsText()).AddTo(this);
		LocalizationManager.Instance.CurrentLanguage.Subscribe(_ => RefreshNotificationsText()).AddTo(this);
	}

	private void AddLanguageButton(LocalizationData.LanguageData language_data)
	{
		Button language_button = Instantiate(languageButtonPrefab);
		// Passing false keeps the prefab's local layout inside the container instead of its world
		// position.
		language_button.transform.SetParent(languagesContainer, false);
		// Named after its language so each one can be told apart, e.g. "languageButtonFrench".
		language_button.name = "languageButton" + language_data.Type;

		language_button.GetComponent<Image>().sprite = language_data.UISprite;
		// The Text is looked up once here so the language subscription can rewrite it on every
		// change.
		Text language_text = language_button.GetComponentInChildren<Text>();

		language_button.OnClickAsObservable().Subscribe(_ =>
		{
			LocalizationManager.Instance.SetLanguage(language_data.Type);
		});

		// The current language's button is the one that cannot be clicked; its name follows the
		// language shown.
		LocalizationManager.Instance.CurrentLanguage.Subscribe(current_language =>
		{
			language_button.interactable = current_language.Type != language_data.Type;
			language_text.text = LocalizationManager.Instance.GetText("LANGUAGE_" + language_data.Type);
		}).AddTo(this);
	}

	private void RefreshNotificationsText()
	{
		bool are_enabled = NotificationsManager.Instance.NotificationsAreEnabled.Value;
		notificationsText.text = LocalizationManager.Instance.GetText(are_enabled ? "NOTIFICATIONS_ON" : "NOTIFICATIONS_OFF");
	}
}
