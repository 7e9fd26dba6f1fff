/*
 * Asset listing languages, each with its Language value, UI sprite and identifier string.
 */
using UnityEngine;

public class LocalizationData : ScriptableObject
{
  [System.Serializable]
  public struct LanguageData
  {
    public Language     Type;
    public Sprite       UISprite;
    public string       Identifier;
  }

  public LanguageData[]   Languages;
}
