/*
 * Asset listing purchasable currency packs and egg box odds; GetRandomEggBox turns the configured
 * chances into a weighted random pick.
 */
using UnityEngine;

public class IAPData : ScriptableObject
{
  [System.Serializable]
  public struct HardCurrencyPack
  {
    public string       KeyName;
    public float        MoneyAmount;
    public int          HardCurrencyAmount;
    public Sprite       UISprite;
    public bool         BestDeal;
  }

  [System.Serializable]
  public struct SoftCurrencyPack
  {
    public string       KeyName;
    public int          HardCurrencyAmount;
    public int          SoftCurrencyAmount;
    public Sprite       UISprite;
  }

  [SerializeField]
  public HardCurrencyPack[]         HardCurrencyPacks;

  [SerializeField]
  public SoftCurrencyPack[]         SoftCurrencyPacks;

  [SerializeField]
  public EggBoxChance[]                 EggBoxes;

  public EggBoxData GetRandomEggBox(float max_random_value = 1.0f)
  {
    // Builds a running-total table: chances of 0.5, 0.3 and 0.2 become 0.5, 0.8 and 1.0, and the
    // first total not below the roll wins, so a roll of 0.6 returns the second box.
    var boxChances = new EggBoxChance[EggBoxes.Length];

    float chancesTotal = 0.0f;

    for(int e = 0; e < EggBoxes.Length; ++e)
    {
      chancesTotal += EggBoxes[e].Chance;
      boxChances[e] = new EggBoxChance { EggBox = EggBoxes[e].EggBox, Chance = chancesTotal };
    }

    // The cap lowers the roll, so a cap of 0.5 with the table above always gives the first box; if
    // every total stays below the roll, or EggBoxes is empty, the result is null.
    float randomValue = Mathf.Min(max_random_value, Random.value);

    foreach (var currentEggBoxChance in boxChances)
    {
      if (randomValue <= currentEggBoxChance.Chance)
        return currentEggBoxChance.EggBox;
    }

    return null;
  }

  [System.Serializable]
  public class EggBoxChance
  {
    public EggBoxData        EggBox;
    public float               Chance;
  }
}
