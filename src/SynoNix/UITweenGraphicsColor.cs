/*
 * Animates the Graphic's color from its current value to targetColor over tweenDuration, using
 * UITweenBase's ease, delay and loop settings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SynoNix
{
    public class UITweenGraphicsColor : UITweenGraphicsBase
    {
        [Header("UITweenGraphicsColor")]
        [SerializeField]
        private Color targetColor;

        protected override Tween CreateTween(Graphic graphic)
        {
            return graphic.DOColor(this.targetColor, this.tweenDuration);
        }
    }
}
