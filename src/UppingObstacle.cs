/*
 * Sets the IsUpping animator flag shortly before the player reaches the obstacle, once its tile
 * has been entered.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UppingObstacle : ObstacleBehaviour {
    [SerializeField] private float timeBeforePlayerIsHere = 1;

    public override void OnPlayerEnterTile(Tile tile) {
        StartCoroutine(UpCar());
    }

    IEnumerator UpCar() {
        // For example, a player 30 units away at speed 10 arrives in 3 s, so the flag is set after
        // 2 s.
        yield return new WaitForSeconds(GetTimeToLaunch() - timeBeforePlayerIsHere);
        if (animator != null) {
            animator.SetBool("IsUpping" , true);
        }
    }
}
