/*
 * Asset holding an inspector-editable array of CurrencyData assets.
 */
using UnityEngine;

public class CurrencyManagerData : ScriptableObject
{
  [SerializeField]
  public CurrencyData[]       Currencies;
}
