/*
 * Passes the RectTransform of the same GameObject to a subclass's CreateTween; it is the transform
 * counterpart of UITweenGraphicsBase.
 */
using DG.Tweening;
using UnityEngine;

namespace SynoNix
{
    public abstract class UITweenTransformBase : UITweenBase
    {
        protected override Tween CreateTween()
        {
            return this.CreateTween(this.GetComponent<RectTransform>());
        }

        protected abstract Tween CreateTween(RectTransform rect_transform);
    }
}
