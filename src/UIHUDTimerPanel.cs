/*
 * Mirrors the main player's timed item effects with a fixed pool of timer elements found among
 * this object's children. Adding an effect with a life span claims the first usable element.
 * Removing one hides its element and drops the mapping. A collection reset or a call to Reset
 * hides every element.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class UIHUDTimerPanel : MonoBehaviour
{
    private Dictionary<ItemEffect, UIHUDItemTimerElement> activeEffectTimerElements = new Dictionary<ItemEffect, UIHUDItemTimerElement>();
    private List<UIHUDItemTimerElement> timerInstances = new List<UIHUDItemTimerElement>();

    protected void Awake()
    {
        // Reversing puts the last child first, so usable elements are claimed starting from the
        // end of the hierarchy order.
        timerInstances = new List<UIHUDItemTimerElement>(GetComponentsInChildren<UIHUDItemTimerElement>());
        timerInstances.Reverse();
    }

    protected void Start()
    {
        // Effects without a life span never get an element, so their removal finds no dictionary
        // entry and does nothing.
        MainPlayer.Instance.ActiveItemEffects.ObserveAdd().Where(item_effect => item_effect.Value.HasLifeSpan).Subscribe(CreateItemTimerElement);
        MainPlayer.Instance.ActiveItemEffects.ObserveRemove().Subscribe(DeleteItemTimerElement);
        MainPlayer.Instance.ActiveItemEffects.ObserveReset().Subscribe(DeleteAllItemTimerElements);
    }

    public void Reset()
    {
        DeleteAllItemTimerElements(Unit.Default);
    }

    private void CreateItemTimerElement(CollectionAddEvent<ItemEffect> item_effect)
    {
        // If no element can be used, the new effect simply gets no timer; Dictionary.Add throws if
        // the same effect is already mapped.
        foreach (UIHUDItemTimerElement element in timerInstances)
        {
            if (element.CanBeUsed)
            {
                element.Initialize(item_effect.Value);
                activeEffectTimerElements.Add(item_effect.Value, element);
                break;
            }
        }
    }

    private void DeleteItemTimerElement(CollectionRemoveEvent<ItemEffect> item_effect)
    {
        UIHUDItemTimerElement element = null;
        if (activeEffectTimerElements.TryGetValue(item_effect.Value, out element))
        {
            element.Hide();
            // Removing the entry lets the same effect be added again later without Add throwing.
            activeEffectTimerElements.Remove(item_effect.Value);
        }
    }

    private void DeleteAllItemTimerElements(Unit unit)
    {
        foreach (UIHUDItemTimerElement element in timerInstances)
        {
            element.Hide();
        }

        activeEffectTimerElements.Clear();
    }
}
