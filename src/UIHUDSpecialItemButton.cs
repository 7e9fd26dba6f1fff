/*
 * One HUD button that triggers an item's special effect and shows its timer. Initialize binds the
 * effect: it sets the sprites, makes a click start the effect, and subscribes to the effect's
 * State and IsAvailable. Outside Ready the state handler enables the component, so Update copies
 * the effect's timer ratio into the fill image each frame; in Ready it disables it. Availability
 * changes only tween scale and tint.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDSpecialItemButton : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image timerImage;
    [SerializeField]
    private Color unavailableColor;
    [SerializeField]
    private float unavailableScale = .8f;
    [SerializeField]
    private float availabilityTweenDuration = .2f;

    private IItemSpecialEffect specialEffect;
    private RectTransform rectTransform;
    private System.IDisposable clickSubscription;

    protected void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // The component stays off until a non-Ready state arrives, so Update never runs before
        // Initialize has set specialEffect.
        enabled = false;
    }

    protected void Update()
    {
        timerImage.fillAmount = specialEffect.ItemEffect.TimerRatio;
    }

    public void Initialize(IItemSpecialEffect special_effect)
    {
        specialEffect = special_effect;

        // The button starts at zero scale and reaches full or reduced size only through the
        // availability tween.
        rectTransform.localScale = Vector3.zero;
        backgroundImage.sprite = specialEffect.ItemEffect.UISprite;
        timerImage.sprite = specialEffect.ItemEffect.UISprite;

        // The click subscription of an earlier Initialize is disposed first, so one tap starts the
        // effect once.
        if (clickSubscription != null)
            clickSubscription.Dispose();

        clickSubscription = button.OnClickAsObservable().Subscribe(_ =>
        {
            special_effect.StartEffect();
        });

        // AddTo ties these two subscriptions to this object's lifetime; unlike the click
        // subscription, they are not disposed by a later Initialize.
        special_effect.State.Subscribe(OnEffectStateUpdated).AddTo(this);
        special_effect.IsAvailable.Subscribe(OnEffectAvailableUpdated).AddTo(this);
    }

    private void OnEffectStateUpdated(SpecialEffectState state)
    {
        // Every state change refills the timer image before Update starts overwriting it.
        timerImage.fillAmount = 1f;

        switch (state)
        {
            // Only Ready lets the effect be started; every other state locks the button and tracks
            // the timer.
            case SpecialEffectState.Ready:
                button.interactable = true;
                enabled = false;
                break;
            default:
                button.interactable = false;
                enabled = true;
                break;
        }
    }

    private void OnEffectAvailableUpdated(bool is_available)
    {
        // With the defaults, becoming unavailable shrinks the button to 0.8 and tints it over 0.2
        // s; becoming available returns it to 1 and white.
        rectTransform.DOScale(is_available ? 1f : unavailableScale, availabilityTweenDuration);
        timerImage.DOColor(is_available ? Color.white : unavailableColor, availabilityTweenDuration);
    }
}
