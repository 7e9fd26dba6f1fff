/*
 * Holds one special-item button per item effect in ItemManager and shows the panel only on town
 * levels. Start creates the buttons in ItemSpecialEffects order and subscribes to TileManager's
 * level change. Reset re-applies the current level, then shows and initializes only the buttons
 * whose item progression is unlocked. Reset relies on Start having created the buttons in the same
 * order.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class UIHUDSpecialItemsPanel : MonoBehaviour
{
    [SerializeField]
    private UIHUDSpecialItemButton specialItemButtonPrefab;

    private List<UIHUDSpecialItemButton> buttonInstances = new List<UIHUDSpecialItemButton>();

    protected void Start()
    {
        // Turns the OnLevelChanged C# event into an observable; the handler is added on subscribe
        // and removed on dispose.
        Observable.FromEvent<TileManager.OnLevelChangedDelegate, LevelData>(
            h => (levelData) => h(levelData),
            h => TileManager.Instance.OnLevelChanged += h,
            h => TileManager.Instance.OnLevelChanged -= h
        ).Subscribe(OnLevelChanged);

        foreach (IItemSpecialEffect itemEffectBase in ItemManager.Instance.ItemSpecialEffects)
        {
            UIHUDSpecialItemButton            specialItemEffectInstance = GameObject.Instantiate(specialItemButtonPrefab);

            specialItemEffectInstance.transform.SetParent(transform, false);
            buttonInstances.Add(specialItemEffectInstance);

        }
    }

    public void Reset()
    {
        int itemEffectIndex = 0;
        // Button i is matched to effect i by position, so ItemSpecialEffects must keep the same
        // order and count as it had in Start.
        OnLevelChanged(TileManager.Instance.CurrentLevelData);

        foreach (IItemSpecialEffect itemEffectBase in ItemManager.Instance.ItemSpecialEffects)
        {
            PlayerProgressionManager.ItemProgression item_progression = PlayerProgressionManager.Instance.GetItemProgression(itemEffectBase.ItemEffect.TypeEffect);

            UIHUDSpecialItemButton specialItemButton = buttonInstances[itemEffectIndex];
            specialItemButton.gameObject.SetActive(!item_progression.IsLocked);
            if (!item_progression.IsLocked)
                specialItemButton.Initialize(itemEffectBase);

            itemEffectIndex++;
        }
    }

    private void OnLevelChanged(LevelData level_data)
    {
        // Hiding this object on non-town levels hides all its buttons; the level-change
        // subscription from Start is not disposed by this, so a later town level shows the panel
        // again.
        bool is_active = level_data.Type == LevelType.Town;
        gameObject.SetActive(is_active);
    }
}
