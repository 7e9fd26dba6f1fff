/*
 * Shows the current pursuer's life count and animates it: a shake and colour tween on each life
 * lost, and a fall tween that hides it when the pursuer becomes inactive. Start follows
 * PursuerManager's CurrentPursuer. For each non-null pursuer it subscribes to IsActive, and on
 * activation it subscribes to Life. The two subscription fields keep at most one of each,
 * disposing the old one before replacing it.
 */
using DG.Tweening;
using SynoNix;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDPursuitElement : MonoBehaviour
{
    [SerializeField]
    private Transform parentTransform;
    [SerializeField]
    private Text lifeCountText;
    [SerializeField]
    private UITweenTransformAnchoredPosition fallTween;
    [SerializeField]
    private UITweenTransformShakeAnchoredPosition shakeTween;
    [SerializeField]
    private UITweenGraphicsColor colorTween;

    private IDisposable pursuerLifePointsSubscription;
    private IDisposable pursuerIsActiveSubscription;

    protected void Start()
    {
        // Nulls are filtered out here, so RegisterToPursuer's null branch is never reached through
        // this subscription.
        PursuerManager.Instance.CurrentPursuer.Where(pursuer => pursuer != null).Subscribe(RegisterToPursuer);
    }

    protected void OnEnable()
    {
        // On re-enable the display is set straight from the pursuer's current state, without any
        // tween.
        parentTransform.gameObject.SetActive(PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value);
    }

    private void RegisterToPursuer(Pursuer pursuer)
    {
        if (pursuer == null)
        {
            if (pursuerIsActiveSubscription != null)
                pursuerIsActiveSubscription.Dispose();
        }
        else
        {
            if (pursuerIsActiveSubscription != null)
                pursuerIsActiveSubscription.Dispose();
            pursuerIsActiveSubscription = pursuer.IsActive.Subscribe(RegisterToActivePursuer);
        }
    }

    private void RegisterToActivePursuer(bool is_active)
    {
        if (is_active)
        {
           
            // An invincible pursuer gets no life display; the element keeps whatever visibility it
            // had.
            if (PursuerManager.Instance.CurrentPursuer.Value.IsInvincible)
                return;

            lifeCountText.text = PursuerManager.Instance.CurrentPursuer.Value.Life.Value.ToString();
            // Puts the falling object back at its rest position, undoing an earlier fall.
            fallTween.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            parentTransform.gameObject.SetActive(true);
           
            if (pursuerLifePointsSubscription != null)
                pursuerLifePointsSubscription.Dispose();

            // Skip(1) drops the first value Life emits on subscribe, so only later changes count
            // as lost lives.
            pursuerLifePointsSubscription = PursuerManager.Instance.CurrentPursuer.Value.Life.Skip(1).Subscribe(OnPursuerLostLife);
        }
        else if (parentTransform.gameObject.activeInHierarchy)
        {
            MakeObjectFall();
        }
    }

   private void OnPursuerLostLife(int life_points)
    {
        shakeTween.StartTween();
        // The number is updated only when the colour tween ends, so the new count appears after
        // the flash.
        colorTween.StartTween(UpdateLifePoints);
    }

    private void UpdateLifePoints()
    {

        if (PursuerManager.Instance.CurrentPursuer.Value != null)
        {
            int currentPursuerLifePoints = PursuerManager.Instance.CurrentPursuer.Value.Life.Value;
            lifeCountText.text = currentPursuerLifePoints.ToString();
        }
    }

    //When the pursuer dies, it falls
    private void MakeObjectFall()
    {
        // Shows 0 whatever Life holds, then hides the whole element once the fall finishes.
        lifeCountText.text = "0";

        fallTween.StartTween(() =>
        {
            parentTransform.gameObject.SetActive(false);
        });
    }
}
