/*
 * Scales a RectTransform uniformly from startScale to endScale over tweenDuration.
 */
using DG.Tweening;
using UnityEngine;

namespace SynoNix
{
    public class UITweenTransformLocalScale : UITweenTransformBase
    {
        [Header("UITweenTransformLocalScale")]
        [SerializeField]
        private float startScale = 1f;
        [SerializeField]
        private float endScale = 1f;

        /// <summary>
        /// Awake runs before Start, so the start scale is already set when a tweensOnStart
        /// animation begins.
        /// </summary>
        protected void Awake()
        {
            RectTransform rect_transform = (RectTransform)this.transform;
            rect_transform.localScale = Vector3.one * this.startScale;
        }

        protected override Tween CreateTween(RectTransform rect_transform)
        {
            return rect_transform.DOScale(this.endScale, this.tweenDuration);
        }
    }
}
