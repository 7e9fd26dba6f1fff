/*
 * Shakes a RectTransform's anchored position for tweenDuration and ends where it started.
 */
using DG.Tweening;
using UnityEngine;

namespace SynoNix
{
    public class UITweenTransformShakeAnchoredPosition : UITweenTransformBase
    {
        [Header("UITweenTransformShakeAnchoredPosition")]
        [SerializeField]
        private float shakeStrength = 1f;
        [SerializeField]
        private int shakeVibrato = 10;
        [SerializeField]
        private float shakeRandomness = 50;

        protected override Tween CreateTween(RectTransform rect_transform)
        {
            // Snapping is off and fadeOut is on, so the shake weakens toward the end.
            return rect_transform.DOShakeAnchorPos(this.tweenDuration, this.shakeStrength, this.shakeVibrato, this.shakeRandomness, false, true);
        }
    }
}
