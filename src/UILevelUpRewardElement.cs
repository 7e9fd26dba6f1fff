/*
 * Reward card that exposes its click button to the level-up panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpRewardElement : UIMissionsRewardElement
{
    [SerializeField]
    private Button button;
    public Button Button{get {return button;}}
}
