/*
 * Reward assets share one contract: a sprite, a title built from an amount, and a Collect step
 * that grants the reward. The currency kind adds the amount to its currency type. The egg-box kind
 * adds the box's content, and the special-items kind unlocks items and saves progression; both
 * ignore the amount.
 */
using UnityEngine;
using SynoNix;

public abstract class RewardData : ScriptableObject
{
    public abstract Sprite UISprite { get; }
    public abstract string GetTitle( int amount );
    public abstract void Collect( int amount );
}

public class RewardDataCurrency : RewardData
{
    public CurrencyData CurrencyData;
    
    public override string GetTitle( int amount )
    {
        // The currency type's name fills the placeholder, and only an amount of exactly 1 appends
        // _ONE, so amount 1 looks up REWARD_CRATE_{type}_ONE while 3 looks up REWARD_CRATE_{type}.
        // The amount is also passed along to the text lookup.
        string l_Key = "REWARD_CRATE_{0}";
        if(amount == 1)
        {
            l_Key += "_ONE";
        }
        return LocalizationManager.Instance.GetText( string.Format(l_Key, CurrencyData.Type.ToString()), amount );
    }

    public override Sprite UISprite
    {
        get
        {
            return CurrencyData.UISprite;
        }
    }

    public override void Collect( int amount )
    {
        CurrencyManager.Instance.AddCurrency( CurrencyData.Type, amount );
    }
}

public class RewardDataEggBox : RewardData
{
    public EggBoxData EggBox;

    public override string GetTitle(int amount)
    {
        return this.EggBox.Name;
    }

    public override Sprite UISprite
    {
        get
        {
            return this.EggBox.UISprite;
        }
    }

    public override void Collect(int amount)
    {
        CurrencyManager.Instance.AddEggBoxContent(this.EggBox);
    }
}

public class RewardDataUnlockSpecialItems : RewardData
{

    [SerializeField]
    private Sprite uiSprite;

    public override string GetTitle( int amount )
    {
        return LocalizationManager.Instance.GetText("UNLOCK_SPECIAL_ITEMS");
    }

    public override Sprite UISprite
    {
        get
        {
            return this.uiSprite;
        }
    }

    public override void Collect( int amount )
    {
        PlayerProgressionManager.Instance.UnlockSpecialItems();
        // Saving straight after the unlock persists it along with the rest of the item
        // progression.
        PlayerProgressionManager.Instance.SaveItemsProgression();
    }
}
