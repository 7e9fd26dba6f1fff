/*
 * Slides a RectTransform by translation, starting from the anchored position recorded in Awake.
 */
using DG.Tweening;
using UnityEngine;

namespace SynoNix
{
    public class UITweenTransformAnchoredPosition : UITweenTransformBase
    {
        [Header("UITweenTransformAnchoredPosition")]
        [SerializeField]
        private Vector2 translation;

        [SerializeField]
        private bool startsWithInvertedTranslation = true;

        private Vector2 initialPosition;

        public Vector2 Translation { get { return this.translation; } }

        protected void Awake()
        {
            RectTransform rect_transform = (RectTransform)this.transform;

            // With the inverted start, a panel at (0,0) with translation (100,0) is moved to
            // (-100,0) in Awake and the tween brings it back to (0,0); without it, the panel moves
            // from (0,0) to (100,0).
            if (this.startsWithInvertedTranslation)
            {
                rect_transform.anchoredPosition = rect_transform.anchoredPosition - this.translation;
            }

            this.initialPosition = rect_transform.anchoredPosition;
        }

        protected override Tween CreateTween(RectTransform rect_transform)
        {
            return rect_transform.DOAnchorPos(this.initialPosition + this.translation, this.tweenDuration, false);
        }
    }
}
