using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label of a prefab: shows the localised text of its key in the Text beside it, and again each
/// time the language changes.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
	public string Key;

	protected void Start()
	{
		Text text = GetComponent<Text>();
		LocalizationManager.Instance.CurrentLanguage.TakeUntilDestroy(this).Subscribe(language => text.text = LocalizationManager.Instance.GetText(Key));
	}
}
