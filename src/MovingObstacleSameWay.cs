/*
 * Moves an obstacle forward at the player's current speed plus a fixed offset, so the gap changes
 * steadily. Movement starts timeBeforePlayerIsHere seconds before the player would reach it and
 * stops near impactPoint.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingObstacleSameWay : ObstacleBehaviour
{
    [SerializeField] float playerSpeedDifference;
    [SerializeField] Transform impactPoint;
    Vector3 finalPosition;
    private float speed;
    private bool isActivated;

    [SerializeField] private float timeBeforePlayerIsHere = 2;

    protected override void Update () {
        if (isActivated) {
            // Speed is recomputed every frame. For example, an offset of -2 at player speed 12
            // moves at 10, so the player closes 2 units per second.
            speed = MainPlayer.Instance.Movement.Speed + playerSpeedDifference;
            Vector3 tmp_pos = transform.position;
            tmp_pos += transform.forward * Time.deltaTime * speed;
            transform.position = tmp_pos;
            // Stops within one unit of the impact point, because exact equality is unlikely with
            // frame steps.
            if (Vector3.Distance(transform.position, finalPosition) < 1) {
                isActivated = false;
            }
        }
    }

    public override void OnPlayerEnterTile(Tile tile) {
        if (animator != null) {
            animator.SetBool("IsMoving", true);
        }
        StartCoroutine(ActiveMovement());
    }

    public void OnDrawGizmos()
    {
        if (impactPoint != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(impactPoint.position + Vector3.up, 1);
        }
    }

    IEnumerator ActiveMovement () {
        finalPosition = impactPoint.position;
        // The wait never goes below zero.
        float time_to_start = Mathf.Max(GetTimeToStart() - timeBeforePlayerIsHere, 0);
        yield return new WaitForSeconds(time_to_start);
        isActivated = true;
    }

    float GetTimeToStart () {
        return Vector3.Distance(transform.position, MainPlayer.Instance.transform.position) / MainPlayer.Instance.Movement.Speed;
    }
}
