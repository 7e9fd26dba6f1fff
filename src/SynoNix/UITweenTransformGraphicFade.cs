/*
 * Fades the Graphic on the same GameObject from its current alpha to fully transparent over
 * tweenDuration.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SynoNix
{
    public class UITweenTransformGraphicFade : UITweenTransformBase
    {
        protected override Tween CreateTween(RectTransform rect_transform)
        {
            return rect_transform.GetComponent<Graphic>().DOFade(0, tweenDuration);
        }
    }
}
