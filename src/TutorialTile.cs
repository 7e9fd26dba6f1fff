/*
 * Tile that deactivates player input on Initialize and starts its assigned tutorial, if any, when
 * the player enters its start block.
 */
using SynoNix;
using UnityEngine;

public class TutorialTile : Tile
{
    public TutorialData TutorialData { get; set; }

    public override void Initialize(bool can_update_floor)
    {
        StartBlock.OnPlayerEntered += OnPlayerEnteredStartBlock;
        MainPlayer.Instance.Input.Deactivate();
    }

    private void OnPlayerEnteredStartBlock(Tile tile)
    {
        if(TutorialData != null)
        {
            TutorialData.ExecuteTutorial();
        }
    }
}
