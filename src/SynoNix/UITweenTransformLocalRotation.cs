using DG.Tweening;
using UnityEngine;

namespace SynoNix
{
    public class UITweenTransformLocalRotation : UITweenTransformBase
    {
        [Header("UITweenTransformLocalRotation")]
        [SerializeField]
        private bool rotateByInverseAngleAtStart;

        [SerializeField]
        private float rotation = 360f;

        protected override Tween CreateTween(RectTransform rect_transform)
        {
            if (rotateByInverseAngleAtStart)
            {
                // Resets the z angle to -rotation on every run, so each play starts from the same
                // angle.
                rect_transform.localRotation = Quaternion.Euler(0, 0, -rotation);
            }

            // Only the z axis is animated, and the end angle is rotation, reached the whole way
            // round (360 is a full turn, not none).
            return rect_transform.DOLocalRotate(new Vector3(0f, 0f, rotation), this.tweenDuration, RotateMode.FastBeyond360);
        }
    }
}
