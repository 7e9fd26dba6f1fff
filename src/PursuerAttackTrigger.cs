using SynoNix;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Level marker: when a pursuer's collider enters, it schedules that pursuer's attack after a
/// random delay.
/// </summary>
[RequireComponent(typeof(Collider))]
public class PursuerAttackTrigger : MonoBehaviour
{
    [SerializeField] private float activationTimeRandomMin;
    [SerializeField] private float activationTimeRandomMax = 2.0f;

    public void OnTriggerEnter(Collider collider)
    {
        PursuerCrocoAttack pursuer_croco_attack = collider.gameObject.GetComponentInParent<PursuerCrocoAttack>();

        if (pursuer_croco_attack != null)
        {
            // Random.Range on floats includes both ends; the attack is ignored unless the attacker
            // is level-triggered.
            // A pursuer destroyed during the delay does not attack.
            DOTween.Sequence().AppendInterval(Random.Range(activationTimeRandomMin, activationTimeRandomMax)).AppendCallback(() =>
            {
                if (pursuer_croco_attack != null)
                {
                    pursuer_croco_attack.Attack();
                }
            });
        }
    }
}
