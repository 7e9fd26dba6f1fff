/*
 * Asset tying one currency type to its UI sprite and tint color.
 */
using SynoNix;
using UnityEngine;

public class CurrencyData : ScriptableObject
{
  public CurrencyType     Type;
  public Sprite           UISprite;
  public Color            Color = Color.white;
}
