/*
 * Asset describing an egg box offer: sprite, count, name and currency.
 */
using UnityEngine;
using SynoNix;

public class EggBoxData : ScriptableObject
{
  public Sprite UISprite;

  public int            Count;
  public string         Name;
  public CurrencyType   Currency;
}
