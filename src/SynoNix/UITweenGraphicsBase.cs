/*
 * Passes the Graphic on the same GameObject to a subclass's CreateTween, so graphic tweens get
 * UITweenBase's setup.
 */
using DG.Tweening;
using UnityEngine.UI;

namespace SynoNix
{
    public abstract class UITweenGraphicsBase : UITweenBase
    {
        protected override Tween CreateTween()
        {
            return this.CreateTween(this.GetComponent<Graphic>());
        }

        protected abstract Tween CreateTween(Graphic graphic);
    }
}
