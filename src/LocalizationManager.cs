/*
 * Chooses the active language through SmartLocalization's LanguageManager and publishes it as a
 * reactive property. GetText looks keys up in upper case and falls back to the key itself. Awake
 * selects English, so a language is set before other scripts' Start.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using SmartLocalization;

public class LocalizationManager : SynoNix.Singleton<LocalizationManager>
{
	[SerializeField] private LocalizationData localizationData = null;

	private ReactiveProperty<LocalizationData.LanguageData> currentLanguage;

	public IEnumerable<LocalizationData.LanguageData> AvailableLanguages
	{
		get
		{
			return this.localizationData.Languages;
		}
	}

	public IReadOnlyReactiveProperty<LocalizationData.LanguageData> CurrentLanguage
	{
		get
		{
			return this.currentLanguage;
		}
	}

	public override void Awake()
	{
		base.Awake();

		this.currentLanguage = new ReactiveProperty<LocalizationData.LanguageData>();

		SetLanguage(Language.English);
	}

	public void SetLanguage(Language language)
	{
		// The requested language must have an entry in localizationData.Languages.
		LocalizationData.LanguageData data = this.localizationData.Languages.FirstOrDefault((lang) => lang.Type == language);
		LanguageManager.Instance.ChangeLanguage(data.Identifier);

		this.currentLanguage.Value = data;
	}

	public string GetText(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			// A null or empty key returns this fixed placeholder without any lookup.
			return "@@@@@@@@@@@@@@@@@@@@@@@@";
		}
		
		key = key.ToUpper();
		string text = LanguageManager.Instance.GetTextValue(key);
		// A missing translation shows the uppercased key. For example, "play" with no entry
		// returns "PLAY".
		return string.IsNullOrEmpty(text) ? key : text;
	}

	public string GetText(string key, params object[] values)
	{
		string text = GetText(key);
		// The translated text is used as the format string, so its placeholders must match values.
		return string.Format(text, values);
	}
}
