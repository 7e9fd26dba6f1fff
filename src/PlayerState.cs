/*
 * Abstract base for player states: Awake caches the sibling PlayerMovement, PlayerInput,
 * AudioSource and MainPlayer and the child Animator. Enter, StateUpdate, Exit and the collision
 * and trigger hooks are empty defaults for subclasses. Motion goes through UpdatePosition, a fixed
 * sequence of PreUpdatePosition, ComputeFuturePosition, SetPosition, IncreaseSpeed and
 * PostUpdatePosition.
 */
using UnityEngine;
using DG.Tweening;

public abstract class PlayerState : MonoBehaviour
{
    protected AudioSource audioSource;
    protected PlayerMovement movement;
    protected PlayerInput input;
    protected Animator animator;
    protected MainPlayer mainPlayer;
    protected float speedY;
    protected Tweener changeLaneTweener;
    protected Transform playerMeshTransform;

    protected float checkObstacleRayCastStartY = .55f;

    public float StateSpeed { get; protected set; }

    public virtual bool IsGrounded
    {
        get
        {
            return true;
        }
    }

    public virtual bool CanUseSpecialEgg
    {
        get
        {
            return true;
        }
    }
    #region MonoBehaviour functions
    protected virtual void Awake()
    {
        movement = GetComponent<PlayerMovement>();
        input = GetComponent<PlayerInput>();
        audioSource = GetComponent<AudioSource>();
        mainPlayer = GetComponent<MainPlayer>();
        animator = GetComponentInChildren<Animator>();
        // An Animator must exist in a child, or this dereference fails.
        playerMeshTransform = animator.transform;
    }
    #endregion
    #region State functions
    public virtual void Enter()
    { }

    public virtual void StateUpdate()
    { }

    public virtual void Exit()
    { }

    public virtual void HandleCollisionEnter(Collision collision)
    { }

    public virtual void HandleTriggerEnter(Collider collider)
    { }

    public virtual void HandleTriggerLeave(Collider collider)
    { }

    public virtual void HandleTriggerStay(Collider collider)
    { }
    #endregion

    #region Virtual functions
    protected virtual Vector3 ComputeFuturePosition()
    {
        return Vector3.zero;
    }

    protected virtual void PreUpdatePosition()
    { }

    protected virtual void PostUpdatePosition()
    { }
    #endregion

    #region Protected functions
    protected void UpdatePosition()
    {
        PreUpdatePosition();
        Vector3 target = ComputeFuturePosition();
        // The position is applied before the speed update, so this frame moves at the previous
        // speed. PostUpdatePosition runs last, so state switches see the new position.
        SetPosition(target);
        IncreaseSpeed();
        PostUpdatePosition();
    }

    protected void CheckObstacleOnFront()
    {
        // The ray starts checkObstacleRayCastStartY above the pivot and reaches 0.5 units forward.
        // Only non-trigger colliders tagged "obstacle" lead to a kill attempt.
        var position = transform.position + Vector3.up * checkObstacleRayCastStartY;

        RaycastHit hitInfo;
        if (Physics.Raycast(position, Vector3.forward, out hitInfo, 0.5f))
        {
            if (hitInfo.collider.isTrigger == false)
            {
                if (hitInfo.transform.tag == "obstacle")
                {
                    MainPlayer.Instance.TryKill(hitInfo.transform.gameObject);
                }
            }
        }
    }

    protected void IncreaseSpeed()
    {
        movement.UpdateSpeed();
        StateSpeed = movement.Speed;
    }

    protected void SetPosition(Vector3 new_position)
    {
        // Only the forward z change counts toward score, and it is measured before the move.
        // Sideways motion adds nothing.
        var distance_traveled = new_position.z - mainPlayer.MovingTransform.position.z;
        mainPlayer.MovingTransform.position = new_position;
        ScoreManager.Instance.AddDistance(distance_traveled);
    }
    #endregion
}
