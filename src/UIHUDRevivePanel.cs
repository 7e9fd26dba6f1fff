/*
 * After death, offers a paid revive or a skip that ends the run. Initialize hides the panel
 * contents, fades the background in and builds one revive button priced in hard currency. When the
 * fade ends, DisplayUI either goes straight to the end-run summary on a first run or shows the
 * choices and starts a countdown bar. Skipping or letting the bar run out marks the player dead
 * and opens the summary modal; reviving charges currency and hands back to GameManager.
 */
using DG.Tweening;
using SynoNix;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the parts of one revive button instance: its label, currency icon, button and the currency
/// it stands for.
/// </summary>
public class UIHUDReviveButton : MonoBehaviour
{
    public Text TextElement;
    public Image ImageElement;
    public Button ButtonElement;

    [NonSerialized]
    public CurrencyType Currency;
}

public class UIHUDRevivePanel : UICanvasPanel
{
    [Header("Prefabs")]
    [SerializeField]
    private UIOpenEggBoxPanel openEggBoxPanelPrefab;
    [SerializeField]
    private UIEndRunSummaryPanel endRunSummaryPanelPrefab;
    [SerializeField]
    private UIHUDReviveButton reviveButtonPrefab;

    [Header("Links")]
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Button skipReviveButton;
    [SerializeField]
    private Image timerProgressBar;
    [SerializeField]
    private RectTransform panel;

    [SerializeField]
    private RectTransform reviveButtonParent;

    [SerializeField]
    private float backgroundTweenDuration = 2f;
    private Tweener timerProgressBarTweener;

    protected override void Awake()
    {
        base.Awake();

        skipReviveButton.OnClickAsObservable().Subscribe(_ =>
        {
            OpenEndRunPanel();
        });

    }

    public void Initialize()
    {
        ToggleUI(false);

        timerProgressBar.fillAmount = 1f;

        // The background's authored alpha becomes the fade target, and the fade starts from zero.
        float alpha = backgroundImage.color.a;
        backgroundImage.color = new Color(backgroundImage.color.r, backgroundImage.color.g, backgroundImage.color.b, 0);
        backgroundImage.DOFade(alpha, backgroundTweenDuration).OnComplete(() =>
        {
            DisplayUI();
        });

        // Old buttons are destroyed so each death shows only the newly created one.
        reviveButtonParent.transform.DestroyChildren();

        // The price doubles with each revive: ReviveCount 0 gives 1, 1 gives 2 and 3 gives 8,
        // while Max keeps it at least 1. The button is interactable only when hard currency covers
        // that price.
        int cost = Mathf.Max(1, (int)Mathf.Pow(2, PlayerProgressionManager.Instance.ReviveCount));
        InstantiateReviveButton(cost.ToString(), CurrencyType.Hard, cost <= CurrencyManager.Instance.HardCurrencyAmount.Value);

        // Skip stays disabled until DisplayUI, so the run cannot be ended during the background
        // fade.
        skipReviveButton.interactable = false;
    }

    private void InstantiateReviveButton(string text, CurrencyType currency_type, bool is_button_interactable)
    {
        UIHUDReviveButton button = GameObject.Instantiate(reviveButtonPrefab);
        button.transform.SetParent(reviveButtonParent, false);

        button.TextElement.text = text;
        button.Currency = currency_type;

        CurrencyData currencyData = CurrencyManager.Instance.GetCurrency(currency_type);
        button.ImageElement.sprite = currencyData.UISprite;
        button.ButtonElement.interactable = is_button_interactable;

        // Each new button gets its own click subscription; the button objects are destroyed on the
        // next Initialize.
        button.ButtonElement.OnClickAsObservable().Subscribe(_ =>
        {
            RevivePlayer(currency_type);

        });
    }

    private void DisplayUI()
    {
        if (PlayerProgressionManager.Instance.IsFirstRun)
        {
            OpenEndRunPanel();
            return;
        }

        skipReviveButton.interactable = true;
        ToggleUI(true);
        StartTimer();
    }

    private void StartTimer()
    {
        timerProgressBar.fillAmount = 1f;
        // The bar drains from full to empty over OptionsManager's ReviveTimer seconds, and
        // reaching empty ends the run the same way skip does.
        timerProgressBarTweener = timerProgressBar.DOFillAmount(0, OptionsManager.Instance.Data.ReviveTimer).OnComplete(() =>
        {
            OpenEndRunPanel();
        });
    }

    private void ToggleUI(bool is_active)
    {
        panel.gameObject.SetActive(is_active);
    }

    private void OpenEndRunPanel()
    {
        timerProgressBarTweener.Kill();

        GameManager.Instance.SetPlayerDead();

        Hide();
        CanvasManager.Instance.OpenModalWindow(endRunSummaryPanelPrefab, true, false);
    }

    private void RevivePlayer(CurrencyType currency_type)
    {
        timerProgressBarTweener.Kill();
        // The price is recomputed from ReviveCount, so it matches the button's label only if
        // ReviveCount has not changed since Initialize.
        CurrencyManager.Instance.ConsumeHardMoney(Mathf.Max(1, (int)Mathf.Pow(2, PlayerProgressionManager.Instance.ReviveCount)));
        OnAdCompleted();
    }

    private void OnAdCompleted()
    {
        Hide();
        GameManager.Instance.Revive();
    }

    private void OnAdError()
    {
        StartTimer();
    }
}
