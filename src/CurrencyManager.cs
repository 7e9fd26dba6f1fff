/*
 * Holds the soft and hard currency balances as reactive properties that UI can observe. Awake
 * loads both balances from SaveManager, and every change writes both back through Save. Spending
 * reports a mission event and an analytics event with the new balance, while a hard pack credits
 * hard currency and a soft pack converts hard currency into soft.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UniRx;
using System.Linq;
using SynoNix;

public class CurrencyManager : Singleton<CurrencyManager> {

    /// <summary>
    /// Keys under which SaveManager stores each balance.
    /// </summary>
    private const string SOFT_CURRENCY_AMOUNT_KEY = "SoftCurrencyAmount";

    private const string HARD_CURRENCY_AMOUNT_KEY = "HardCurrencyAmount";

    public IReadOnlyReactiveProperty<int> SoftCurrencyAmount {
        get {
            return softCurrencyAmount;
        }
    }

    public IReadOnlyReactiveProperty<int> HardCurrencyAmount {
        get {
            return hardCurrencyAmount;
        }
    }

    private IntReactiveProperty hardCurrencyAmount;

    private IntReactiveProperty softCurrencyAmount;

    [SerializeField]
    private CurrencyManagerData data;

    public override void Awake () {
        // base.Awake runs the singleton setup before the balances are loaded from the save.
        base.Awake();

        softCurrencyAmount =  new IntReactiveProperty(SaveManager.Instance.GetInt(SOFT_CURRENCY_AMOUNT_KEY));
        hardCurrencyAmount =  new IntReactiveProperty(SaveManager.Instance.GetInt(HARD_CURRENCY_AMOUNT_KEY));
    }

    public CurrencyData GetCurrency (CurrencyType currency_type) {
       // First throws InvalidOperationException when no configured currency has this type.
       return data.Currencies.First(currency => currency.Type == currency_type);
    }

    public void ConsumePack (IAPData.HardCurrencyPack pack) {
        // Adds the pack's hard amount, saves, and then logs the new hard balance.
        hardCurrencyAmount.Value += pack.HardCurrencyAmount;

        Save();

        Analytics.CustomEvent("ConsumeHardCurrencyPack", new Dictionary<string, object> {
			{ "Pack", pack.KeyName },
            { "NewHardCurrencyAmount", hardCurrencyAmount.Value }
		});
    }

    public void ConsumePack (IAPData.SoftCurrencyPack pack) {
        // Example: with 100 hard and 0 soft, a pack costing 50 hard and giving 500 soft leaves 50
        // hard and 500 soft, and reports SpentHard 50.
        hardCurrencyAmount.Value -= pack.HardCurrencyAmount;
        softCurrencyAmount.Value += pack.SoftCurrencyAmount;

        MissionManager.Instance.TriggerEventMission(MissionEventType.SpentHard, pack.HardCurrencyAmount);

        Save ();

        Analytics.CustomEvent("ConsumeSoftCurrencyPack", new Dictionary<string, object> {
            { "Pack", pack.KeyName },
            { "NewSoftCurrencyAmount", softCurrencyAmount.Value }
        });
    }

    public void ConsumeSoftMoney (int amount) {
        // The amount is subtracted as given, and the same amount is reported as a SpentSoft
        // mission event.
        softCurrencyAmount.Value -= amount;

        MissionManager.Instance.TriggerEventMission(MissionEventType.SpentSoft, amount);

        Save ();

        Analytics.CustomEvent("ConsumeSoftMoney", new Dictionary<string, object> {
            { "Amount", amount },
            { "NewSoftCurrencyAmount", softCurrencyAmount.Value }
        });
    }

    public void ConsumeHardMoney(int amount) {
        hardCurrencyAmount.Value -= amount;

        MissionManager.Instance.TriggerEventMission(MissionEventType.SpentHard, amount);

        Save ();

        Analytics.CustomEvent("ConsumeHardMoney", new Dictionary<string, object> {
            { "Amount", amount },
            { "NewHardCurrencyAmount", hardCurrencyAmount.Value }
        });
    }

    public void AddEggBoxContent (EggBoxData egg_box) {
        // Credits the box's currency through AddCurrency, which saves, but triggers no mission
        // event.
        AddCurrency(egg_box.Currency, egg_box.Count);

        Analytics.CustomEvent("AddEggBoxContent", new Dictionary<string, object> {
			{ "Box", egg_box.Name },
		});
    }

    public void AddCurrency (CurrencyType type, int amount) {
        // Every type other than Hard goes to the soft balance.
        switch (type) {
            case CurrencyType.Hard:
                hardCurrencyAmount.Value += amount;
                break;

            default:
                softCurrencyAmount.Value += amount;
                break;
        }

        Save();
    }

    public void Save() {
        // Both balances are written on each save, whichever one changed.
        SaveManager.Instance.SetInt(SOFT_CURRENCY_AMOUNT_KEY, softCurrencyAmount.Value);
        SaveManager.Instance.SetInt(HARD_CURRENCY_AMOUNT_KEY, hardCurrencyAmount.Value);
    }

    /// <summary>
    /// Cheat used to add currency (DEV ONLY)
    /// </summary>
    [BitStrap.Button]
    public void CheatAddCurrency () {
        // Active only in development builds while playing: adds 1000 hard and 10000 soft, then
        // saves.
        if(Debug.isDebugBuild && Application.isPlaying) {
            hardCurrencyAmount.Value += 1000;
            softCurrencyAmount.Value += 10000;

            Save();
        }
    }
}
