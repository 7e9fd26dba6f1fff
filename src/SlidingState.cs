/*
 * Runs a slide: Enter shrinks the BoxCollider to heightColliderOnCrouch, the slide ends after
 * maxCrouchTime, and the height comes back restoreColliderTimer seconds after Exit. RunningState's
 * per-frame update still runs, so lane moves still happen without the lane-change animation or
 * sound. A down press refreshes the timer, and a "NeedCrouched" trigger adds time back. Frontal
 * contacts are tested first as kills.
 */
using SynoNix;
using UnityEngine;
using DG.Tweening;

public class SlidingState : RunningState
{
    [SerializeField]
    AudioClip slideAudio;
    [SerializeField]
    float heightColliderOnCrouch = 0.25f;
    [SerializeField]
    float maxCrouchTime = 0.7f;
    [SerializeField]
    float restoreColliderTimer = 0.2f;

    Sequence resetColliderSequence;
    float initialColliderHeight;
    BoxCollider collider;
    float crouchTime;

    protected override void Awake()
    {
        base.Awake();
        collider = transform.GetComponent<BoxCollider>();
        initialColliderHeight = collider.size.y;
        // Lowers the front-obstacle ray to crouched height for this state only.
        checkObstacleRayCastStartY = 0.25f;
    }

    public override void Enter()
    {
        mainPlayer.PlaySound(slideAudio, 1.0f, false);

        crouchTime = maxCrouchTime;
        UpdateColliderProperties(heightColliderOnCrouch);
        animator.SetBool("IsCrouching", true);

        // Cancels a pending restore so re-entering soon after Exit keeps the collider short.
        if (resetColliderSequence != null)
        {
            resetColliderSequence.Kill();
        }

        // Grounded, so an up press can start a jump straight from the slide.
        isGrounded = true;
        MissionManager.Instance.TriggerEventMission(MissionEventType.InputSlide, false);
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        // Counts down. For example, 0.7 s lasts about 42 frames at 60 fps, and crossing zero
        // switches to running.
        if (crouchTime > 0)
        {
            crouchTime -= Time.deltaTime;
            if (crouchTime <= 0)
            {
                movement.GoToRunningState();
            }
        }
    }

    public override void Exit()
    {
        animator.SetBool("IsCrouching", false);
        crouchTime = maxCrouchTime;

        // The restore is delayed, and the sequence is kept so Enter can kill it.
        resetColliderSequence = DOTween.Sequence().
            AppendInterval(restoreColliderTimer).
            AppendCallback(() => { UpdateColliderProperties(initialColliderHeight); });

    }

    public override void HandleCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer == 8)
        {
            foreach (var closest_contact in collision.contacts)
            {
                // A contact counts as frontal when |z| exceeds the signed y of the normal.
                if (Mathf.Abs(closest_contact.normal.z) > closest_contact.normal.y)
                {
                    if (mainPlayer.TryKill(closest_contact.otherCollider.gameObject))
                    {
                        collision.transform.GetComponentInParent<Obstacle>().CollideOnTheFront(closest_contact.point);
                    }
                    break;
                }
                else if (closest_contact.normal.y > 0.5)
                {
                    continue;
                }
                else if (Mathf.Abs(closest_contact.normal.x) > closest_contact.normal.z) // side
                {
                    collision.transform.GetComponentInParent<Obstacle>().CollideOnTheSide(closest_contact.point);
                    CancelDash(collision);
                }
                else if (closest_contact.normal.y < closest_contact.normal.z) // dash high
                {
                    continue;
                }
            }
        }
    }

    public override void HandleTriggerStay(Collider collider)
    {
        // Inside a "NeedCrouched" trigger, time is added back only while less than 0.2 s remains,
        // countering the StateUpdate countdown.
        if (collider.tag == "NeedCrouched" && crouchTime < 0.2f)
        {
            crouchTime += Time.deltaTime;
        }
    }

    protected override void ChangeLane(bool is_right)
    { }

    protected override void DownAction()
    {
        // A down press restarts the full slide duration instead of re-entering the state.
        crouchTime = maxCrouchTime;
    }

    protected void UpdateColliderProperties(float size)
    {
        collider.size = new Vector3(collider.size.x, size, collider.size.z);
        // The center sits at half the height so the box's bottom stays at the pivot. For example,
        // 0.25 spans 0 to 0.25. The x and z of the center are set to 0.
        collider.center = new Vector3(0, size / 2, 0);
    }

}
