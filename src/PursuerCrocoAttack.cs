/*
 * Drives a timed lunge by the pursuer's model, started either by Attack, which
 * PursuerAttackTrigger calls, or by a repeating random timer. StartCharge freezes the pursuer's
 * lane following, plays the charge animation and waits attackChargeTime. StartAttack then opens
 * the CanKillPlayer window, moves the model forward in local z, holds, closes the window and moves
 * it back. EndAttack then restores lane following and reports the dodge. The single sequence field
 * always holds the pending stage, so OnDestroy can kill it.
 */
using SynoNix;
using DG.Tweening;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Pursuer))]
public class PursuerCrocoAttack : MonoBehaviour
{
    /// <summary>
    /// When true, only Attack starts a charge; when false, Start begins a self-repeating random
    /// timer and Attack does nothing.
    /// </summary>
    [SerializeField] private bool attackIsTriggeredByLevel = true;

    [SerializeField] private float attackWaitMinTime = 5.0f;
    [SerializeField] private float attackWaitMaxTime = 10.0f;

    [SerializeField] private float attackChargeTime = 2.0f;

    [SerializeField] private float attackPositionOffsetZ = 2.0f;

    [SerializeField] private float attackMoveForwardTime = 0.5f;
    [SerializeField] private float attackStayForwardTime = 0.5f;
    [SerializeField] private float attackMoveBackwardTime = 0.75f;

    [SerializeField] private Transform modelTransform;

    [SerializeField] private Fx attackChargeFxPrefab;
    [SerializeField] private Transform attackChargeFxTransform;

    [SerializeField] private AnimationCurve attackMoveForwardEaseCurve;
    [SerializeField] private AnimationCurve attackMoveBackwardEaseCurve;

    [SerializeField] private Fx playerDeathFxPrefab;

    /// <summary>
    /// True only from the start of the forward lunge until the hold ends; Pursuer reads it on model
    /// contact.
    /// </summary>
    public bool CanKillPlayer { get; private set; }

    private Animator animator;
    private Pursuer parentPursuer;

    Sequence sequence;

    protected void Awake()
    {
        parentPursuer = GetComponentInParent<Pursuer>();
        animator = GetComponentInChildren<Animator>();

        CanKillPlayer = false;
    }

    protected void Start()
    {
        // Spawns the player death FX under this object when the player dies; the subscription ends
        // when this object is destroyed.
        MainPlayer.Instance.IsAlive.TakeUntilDestroy(this).Where(is_alive => is_alive == false).Subscribe(_ =>
        {
            InstantiatePlayerDeathFx();
        });

        if (attackIsTriggeredByLevel == false)
        {
            StartWaitAttackTimer();
        }
    }

    public void Attack()
    {
        if (attackIsTriggeredByLevel == true)
        {
            StartCharge();
        }
    }

    protected void OnDestroy()
    {
        sequence.Kill(false);
    }

    private void InstantiatePlayerDeathFx()
    {
        if (playerDeathFxPrefab != null)
        {
            Fx fx = Instantiate(playerDeathFxPrefab);
            fx.transform.SetParent(transform);
        }
    }

    private void StartWaitAttackTimer()
    {
        CanKillPlayer = false;

        // Waits a random time between attackWaitMinTime and attackWaitMaxTime, 5 to 10 s with
        // defaults, before charging.
        sequence = DOTween.Sequence().AppendInterval(Random.Range(attackWaitMinTime, attackWaitMaxTime)).AppendCallback(StartCharge).Play();
    }

    private void StartCharge()
    {
        if (MainPlayer.Instance.IsAlive.Value == false)
        {
            return;
        }

        // Lane following stays off from the charge until EndAttack turns it back on.
        parentPursuer.ToggleCanChangeLane(false);

        animator.SetTrigger("Charge");

        if (attackChargeFxPrefab != null)
        {
            Fx fx = Instantiate(attackChargeFxPrefab);
            fx.transform.SetParent(attackChargeFxTransform, true, true, true);
        }

        sequence = DOTween.Sequence().AppendInterval(attackChargeTime).AppendCallback(StartAttack).Play();
    }

    private void StartAttack()
    {
        if(MainPlayer.Instance.IsAlive.Value == false)
        {
            return;
        }

        CanKillPlayer = true;

        // With defaults the kill window lasts 0.5 s forward plus 0.5 s hold out of the 1.75 s
        // movement.
        sequence = DOTween.Sequence()
        .Append(modelTransform.DOLocalMoveZ(attackPositionOffsetZ, attackMoveForwardTime).SetEase(attackMoveForwardEaseCurve))
        .AppendInterval(attackStayForwardTime).AppendCallback(() => 
        {
            CanKillPlayer = false;
        })
        .Append(modelTransform.DOLocalMoveZ(0.0f, attackMoveBackwardTime).SetEase(attackMoveBackwardEaseCurve))
        .AppendCallback(EndAttack);

        // In timer mode the next wait is chained after EndAttack, so attacks repeat until a charge
        // finds the player dead.
        if (attackIsTriggeredByLevel == false)
        {
            sequence.AppendCallback(StartWaitAttackTimer);
        }

        sequence.Play();
    }

    private void EndAttack()
    {
        parentPursuer.ToggleCanChangeLane(true);
        UpdateMission();
    }

    private void UpdateMission()
    {
        // The dodge mission event counts only if the player survived the lunge.
        if (MainPlayer.Instance.IsAlive.Value == true)
        {
            MissionManager.Instance.TriggerEventMission(MissionEventType.DodgeCroco);
        }
    }
}
