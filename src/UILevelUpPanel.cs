/*
 * Shows a level-up screen: it raises the player's level, displays it, and stacks reward cards
 * under rewardTransform, the multiplier card first, then the level data's rewards. Only the front
 * card is visible; each click reveals the next and destroys the front, and when none remain the
 * rewards are collected and the game fades home.
 */
using System.Collections.Generic;
using SynoNix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using SmartLocalization;

public class UILevelUpPanel : MonoBehaviour
{
    [SerializeField]
    private Text playerLevelText;

    [SerializeField]
    private Transform rewardTransform;
    
    [SerializeField]
    private UIOpenEggBoxPanel openBoxPanelPrefab;

    [SerializeField]
    private UILevelUpRewardElement rewardPanelElementPrefab;
    [SerializeField]
    private UIMissionsRewardMultiplierElement rewardMultiplierElementPrefab;

    protected void Awake()
    {
        // The level is raised before anything reads PlayerLevel, so the text, multiplier and
        // reward lookup all use the new level.
        PlayerProgressionManager.Instance.LevelUpPlayer();
        
        playerLevelText.text = PlayerProgressionManager.Instance.PlayerLevel.Value.ToString();
        
        var multiplierElement = Instantiate(rewardMultiplierElementPrefab);
        multiplierElement.transform.SetParent(rewardTransform, false);

        multiplierElement.Initialize(PlayerProgressionManager.Instance.PlayerLevel.Value);
        multiplierElement.Button.OnClickAsObservable().Subscribe(_ => OnRewardClick());

        if(PlayerProgressionManager.Instance.PlayerLevel.Value >= 2)
        {
            // Reward data is read at PlayerLevel minus two: reaching level 5 reads
            // GetLevelData(3); below level 2 only the multiplier card is built.
            var lastLevelData = PlayerProgressionManager.Instance.GetLevelData(PlayerProgressionManager.Instance.PlayerLevel.Value - 2);
            List<PlayerLevelData.Reward> rewards = lastLevelData.Rewards;
            
            foreach(PlayerLevelData.Reward reward in rewards)
            {
                UILevelUpRewardElement rewardPanelElement = Instantiate(rewardPanelElementPrefab);
                rewardPanelElement.transform.SetParent(rewardTransform, false);
                rewardPanelElement.Initialize(reward);
                rewardPanelElement.Button.OnClickAsObservable().Subscribe(_ => OnRewardClick());
            }
        }

        // Hides every child except index 0, so cards appear one at a time in creation order.
        for(int i = rewardTransform.transform.childCount - 1; i >= 1; i--)
        {
            rewardTransform.transform.GetChild(i).gameObject.SetActive(false);
        }

    }

    private void OnRewardClick()
    {
        if(rewardTransform.transform.childCount > 1)
        {
            rewardTransform.transform.GetChild(1).gameObject.SetActive(true);
        }
        if(rewardTransform.transform.childCount >= 1)
        {
            Destroy(rewardTransform.transform.GetChild(0).gameObject);
        }
        // Destroy is deferred to frame end, so the destroyed card still counts here; collection
        // therefore fires on the click on the last remaining card.
        if(rewardTransform.transform.childCount <= 1)
        {
            PlayerProgressionManager.Instance.CollectLevelUpRewards();
            CanvasManager.Instance.FadePanel.FadeIn(() =>
            {
                CanvasManager.Instance.CloseLastWindow();
                GameManager.Instance.GoHome(null);
            });
        }
    }
}
