/*
 * Fades a full-screen background image in and out with DOTween on unscaled time, so fades still
 * run while the time scale is zero. It also keeps a wait image spinning. Fading in moves the panel
 * on top, blocks raycasts and reveals the wait image once the background is opaque. Fading out
 * hides the wait image at once and stops blocking raycasts. Each fade comes as a plain call and as
 * a coroutine that yields until the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class UIFadePanel : MonoBehaviour
{
	[SerializeField]
	private Image waitImage;
	public Image WaitImage { get { return waitImage; } }

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private float tweenDuration = 0.5f;

	[SerializeField]
	private Color startColor = Color.white;


	protected void Awake() {
		backgroundImage.color = startColor;

        // Turns the image 180 degrees every two seconds, looping forever; the incremental loop
        // keeps it turning instead of snapping back.
        waitImage.GetComponent<RectTransform>().DOLocalRotate( new Vector3(0, 0, 180), 2.0f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetUpdate(true);
	}


	public void FadeIn( TweenCallback callback = null ) {
		FadeIn(Color.white, callback);
	}


	public void FadeIn( Color color, TweenCallback callback = null ) {
		FadeInInternal(color, callback);
	}


	public IEnumerator FadeInRoutine( TweenCallback callback = null ) {
		return FadeInRoutine(Color.white, callback);
	}


	public IEnumerator FadeInRoutine( Color color, TweenCallback callback = null ) {
		yield return FadeInInternal(color, callback).WaitForCompletion();
	}


	public void FadeOut( TweenCallback callback = null ) {
		FadeOutInternal(callback);
	}


	public IEnumerator FadeOutRoutine( TweenCallback callback = null ) {
        yield return FadeOutInternal(callback).WaitForCompletion();
	}


	private Tweener FadeInInternal( Color color, TweenCallback callback = null ) {

		// Show on top of the other canvases
		transform.SetAsLastSibling();

		// The target alpha comes from the requested color, so a color with alpha 0.5 fades the
		// background to half opacity, starting from that color at alpha zero.
		float final_value = color.a;

		color.a = 0;
		backgroundImage.color = color;

		// Blocking raycasts during and after the fade-in stops clicks from reaching the UI
		// underneath.
		backgroundImage.raycastTarget = true;

		// Tween to full
       return backgroundImage.DOFade(final_value, tweenDuration).SetUpdate(true).OnComplete(delegate() {
			// The wait image appears only after the fade has completed, not while it is running.
			waitImage.color = Color.white;

			if( callback != null ) {
				callback();
			}
		});
	}


	private Tweener FadeOutInternal( TweenCallback callback = null ) {

		// Raycasts are released and the wait image hidden before the tween starts, so input works
		// again while the background is still fading.
		backgroundImage.raycastTarget = false;
		waitImage.color = new Color(0,0,0,0);

		// Tween to 0
		return backgroundImage.DOFade(0, tweenDuration).SetUpdate(true).OnComplete(callback);
	}
}
