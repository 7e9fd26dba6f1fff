/*
 * Drives an obstacle along its forward axis so that it reaches impactPoint about when the player
 * does. Entering the tile starts RunCar, which waits, then sets a speed; Update moves the obstacle
 * while the player lives.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingObstacleFront : ObstacleBehaviour {
    [SerializeField] Transform impactPoint;
    Vector3 finalPosition;
    private float speed;
    private bool isActivated;

    [SerializeField] private float timeBeforePlayerIsHere = 2;

    /// <summary>
    /// The obstacle has no stop condition. It keeps moving until the player dies or it is reset.
    /// </summary>
    protected override void Update () {
        if (MainPlayer.Instance.IsAlive.Value && isActivated) {
            Vector3 tmp_pos = transform.position;
            tmp_pos += transform.forward * Time.deltaTime * speed;
            transform.position = tmp_pos;
        }
    }

    /// <summary>
    /// Resets activation for each placement so that a reused obstacle stays still until triggered.
    /// </summary>
    public override void Initialize() {
        isActivated = false;
    }

    public override void OnPlayerEnterTile(Tile tile) {
        if (animator != null) {
            animator.SetBool("IsMoving", true);
        }
        StartCoroutine(RunCar());
    }

    /// <summary>
    /// Editor-only marker: a red sphere one unit above the impact point.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (impactPoint != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(impactPoint.position + Vector3.up, 1);
        }
    }

    IEnumerator RunCar () {
        // finalPosition must be set before GetTimeToStart, which measures from it.
        finalPosition = impactPoint.position;
        float get_time_to_start = GetTimeToStart();
        // Player time to the impact point at running speed, minus the lead. For example, 40 units
        // at 10 gives 4 s, so the obstacle waits 2 s and then covers its distance in 2 s.
        float time_to_start = Mathf.Max(get_time_to_start - timeBeforePlayerIsHere, 0);
        speed = 0;

        yield return new WaitForSeconds(time_to_start);
        // If the player arrives within the lead, the obstacle uses the player's whole remaining
        // time instead.
        if (time_to_start == 0) {
            speed = Vector3.Distance(transform.position, impactPoint.position) / get_time_to_start;
        }
        else {
            speed = Vector3.Distance(transform.position, impactPoint.position) / timeBeforePlayerIsHere;
        }
        isActivated = true;
    }

    float GetTimeToStart () {
        return Vector3.Distance(finalPosition, MainPlayer.Instance.transform.position) / MainPlayer.Instance.Movement.RunningState.StateSpeed;
    }
}
